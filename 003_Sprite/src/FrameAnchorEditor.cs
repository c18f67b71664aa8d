/*
 * Lets the user see and drag one anchor point of the current frame, drawing it over the grid that
 * the base control paints. Paint maps the anchor's frame position to the screen by scaling with
 * the magnification and subtracting the scroll offsets, then draws a 10x10 box and a crosshair
 * there. A 300 ms timer toggles the box's blink state and repaints only the area around the
 * anchor. A mouse press near the anchor starts a drag, and each move writes the new position into
 * the frame's metadata, keyed by the frame hash. GetAnchorPosition reads a per-frame override and
 * falls back to the sprite's default. Nothing is drawn or dragged until the sprite and frame are
 * set and the index is zero or more.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Sprite
{
  public class FrameAnchorEditor : FrameEditorBaseControl
  {
    /// <summary>
    /// Negative means no anchor is chosen, and paint, blink and mouse-down do nothing then; a
    /// non-negative value is used directly as an index into the sprite's Anchors.
    /// </summary>
    int m_anchor_index = -1;
    Timer m_blink_timer;
    /// <summary>
    /// Flipped by each timer tick; when true the box is filled and outlined with the border pen,
    /// when false it is only outlined with the edge pen.
    /// </summary>
    bool m_blink;

    /// <summary>
    /// A drag keeps the anchor and mouse positions from the press; each move sets anchor = start +
    /// (mouse - press), e.g. anchor (10,12), press (11,12), mouse now (15,10) gives (14,10).
    /// </summary>
    bool m_dragging = false;
    int m_drag_start_x;
    int m_drag_start_y;
    int m_anchor_start_x;
    int m_anchor_start_y;

    /// <summary>
    /// These properties can only be set, and each one repaints so the change shows at once.
    /// </summary>
    public SpriteDataContainer Sprite { set { m_sprite_data = value; UpdateFrame(); } }
    public FrameData Frame  { set { m_frame_data = value; UpdateFrame(); } }
    public int SelectedIndex { set { m_anchor_index = value; UpdateFrame(); } }

    public FrameAnchorEditor()
    {
      InitializeComponent();

      // This is the Windows Forms timer, so Tick runs on the UI thread; it starts here and keeps
      // ticking until Dispose.
      m_blink_timer = new Timer();
      m_blink_timer.Interval = 300;
      m_blink_timer.Tick += new EventHandler(FrameAnchorEditor_BlinkUpdate);
      m_blink_timer.Start();
    }

    public void UpdateFrame()
    {
      Invalidate();
    }

    private void FrameAnchorEditor_Paint(object sender, PaintEventArgs e)
    {
      if (m_frame_data == null || m_sprite_data == null)
      {
        return;
      }

      FrameEditorBaseControl_PaintGrid(sender, e);

      if (m_anchor_index < 0)
      {
        return;
      }

      int x;
      int y;
      GetAnchorPosition(out x, out y);

      int magnification = this.magnification;
      // Example: x = 7, magnification 4, horizontal scroll 10 gives draw_x = 18.
      int draw_x = -HScroll.Value + (x * magnification);
      int draw_y = -VScroll.Value + (y * magnification);

      // The box is centred on the anchor, 5 pixels each way.
      Rectangle area = new Rectangle(draw_x - 5, draw_y - 5, 10, 10);
      if (m_blink)
      {
        e.Graphics.FillRectangle(m_box_brush, area);
      }
      e.Graphics.DrawRectangle(m_blink ? m_border_pen : m_edge_pen, area);

      // The crosshair arms are a fixed 30 pixels on the screen and do not grow with magnification.
      e.Graphics.DrawLine(m_frame_border_pen, draw_x - 30, draw_y, draw_x + 30, draw_y);
      e.Graphics.DrawLine(m_frame_border_pen, draw_x, draw_y - 30, draw_x, draw_y + 30);
    }

    private void FrameAnchorEditor_MouseDown(object sender, MouseEventArgs e)
    {
      if (m_frame_data == null || m_sprite_data == null)
      {
        return;
      }

      if (m_anchor_index < 0)
      {
        return;
      }

      GetAnchorPosition(out m_anchor_start_x, out m_anchor_start_y);
      // The press must be within 10 units of the anchor on both axes, a square hit area;
      // m_mouseover_x/y are compared directly with frame coordinates.
      if (Math.Abs(m_anchor_start_x - m_mouseover_x) > 10 || Math.Abs(m_anchor_start_y - m_mouseover_y) > 10)
      {
        return;
      }

      m_dragging = true;
      m_drag_start_x = m_mouseover_x;
      m_drag_start_y = m_mouseover_y;
      // Capturing the mouse keeps move and release events coming here even when the pointer leaves
      // the control, so the drag always ends on MouseUp.
      Capture = true;
    }

    private void FrameAnchorEditor_MouseUp(object sender, MouseEventArgs e)
    {
      m_dragging = false;
      Capture = false;
    }

    private void FrameAnchorEditor_MouseMove(object sender, MouseEventArgs e)
    {
      if (!m_dragging)
      {
        return;
      }

      // The struct is rebuilt in full on each move, from the saved start values rather than the
      // previous move, so rounding or missed events do not add up.
      SpriteFrameDataAnchor anchor;
      anchor.AnchorIndex = m_anchor_index;
      anchor.X = m_anchor_start_x + (m_mouseover_x - m_drag_start_x);
      anchor.Y = m_anchor_start_y + (m_mouseover_y - m_drag_start_y);

      SpriteFrameMetaData meta_data;
      // A frame with no metadata gets a new entry on its first drag, so the override has a place
      // to be stored.
      if (!m_sprite_data.SpriteSave.FrameMetaData.TryGetValue(m_frame_data.FrameHash, out meta_data))
      {
        meta_data = new SpriteFrameMetaData();
        m_sprite_data.SpriteSave.FrameMetaData.Add(m_frame_data.FrameHash, meta_data);
      }

      // Linear search for this anchor's override; it is replaced if found and appended if not, so
      // dragging adds at most one entry per anchor index.
      int index = -1;
      for(int i = 0; i < meta_data.AnchorList.Count; ++i)
      {
        if (meta_data.AnchorList[i].AnchorIndex == m_anchor_index)
        {
          index = i;
          break;
        }
      }

      if (index == -1)
      {
        meta_data.AnchorList.Add(anchor);
      }
      else
      {
        meta_data.AnchorList[index] = anchor;
      }

      Invalidate();
    }

    private void FrameAnchorEditor_BlinkUpdate(object sender, EventArgs e)
    {
      if (m_frame_data == null || m_sprite_data == null)
      {
        return;
      }

      if (m_anchor_index < 0)
      {
        return;
      }

      m_blink = !m_blink;

      int x;
      int y;
      GetAnchorPosition(out x, out y);

      int magnification = this.magnification;
      int draw_x = -HScroll.Value + (x * magnification);
      int draw_y = -VScroll.Value + (y * magnification);

      // Repaints a 50x50 area reaching from 20 pixels before the anchor to 30 after it; this
      // covers the blinking box, and the crosshair does not change with blink.
      Rectangle area = new Rectangle(draw_x - 20, draw_y - 20, 50, 50);
      Invalidate(area);
    }

    /// <summary>
    /// Starts from the sprite's default position, and the first matching entry in this frame's
    /// AnchorList overrides it; the sprite and frame must be set and the index must be valid, which
    /// callers check first.
    /// </summary>
    public void GetAnchorPosition(out int x, out int y)
    {
      x = m_sprite_data.SpriteSave.Anchors[m_anchor_index].DefaultX;
      y = m_sprite_data.SpriteSave.Anchors[m_anchor_index].DefaultY;

      SpriteFrameMetaData meta_data;
      if (m_sprite_data.SpriteSave.FrameMetaData.TryGetValue(m_frame_data.FrameHash, out meta_data))
      {
        int count = meta_data.AnchorList.Count;
        for (int i = 0; i < count; ++i)
        {
          if (meta_data.AnchorList[i].AnchorIndex == m_anchor_index)
          {
            x = meta_data.AnchorList[i].X;
            y = meta_data.AnchorList[i].Y;
            return;
          }
        }
      }
    }

    #region Windows Form Designer generated code

    private System.ComponentModel.IContainer components = null;

    protected override void Dispose(bool disposing)
    {
      if(disposing && (components != null))
      {
        components.Dispose();
      }
      if(disposing)
      {
        // Disposing the timer stops its ticks once the control is gone.
        m_blink_timer.Dispose();
      }
      base.Dispose( disposing );
    }

    private void InitializeComponent()
    {
      this.SuspendLayout();
      // 
      // FrameAnchorEditor
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.DoubleBuffered = true;
      this.Name = "FrameAnchorEditor";
      this.Paint += new System.Windows.Forms.PaintEventHandler(this.FrameAnchorEditor_Paint);
      this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.FrameAnchorEditor_MouseDown);
      this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.FrameAnchorEditor_MouseMove);
      this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.FrameAnchorEditor_MouseUp);
      this.ResumeLayout(false);

    }

    #endregion
  }
}
