/*
 * Shows a bitmap cut into tiles, each drawn at double size in a grid that fits the control's
 * width, with a 2-pixel gap and a vertical scroll bar. UpdateContentDimensions finds the frame
 * count, the number of columns and the content height, and SizeChanged uses these to set the
 * scroll bar. The bitmap, TileWidth and TileHeight setters redo this layout and repaint. Paint
 * walks the frames in bitmap order, moving right and then down, and places them row by row; it can
 * overlay the sprite's metadata boxes plus hover and selection shading. Mouse movement maps the
 * pointer to a frame index. Clicks, and moves with a button held, then call the callback or change
 * the sorted selection list.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace Sprite
{
  public class ImportFrameViewControl : UserControl
  {
    /// <summary>
    /// Only used to draw metadata boxes; when null, no overlay is drawn.
    /// </summary>
    SpriteDataContainer m_sprite_data = null;
    int m_tile_width = 32;
    int m_tile_height = 32;
    Bitmap m_bitmap = null;
    /// <summary>
    /// Computed by UpdateContentDimensions; all three stay 1 when there is no bitmap or a tile size
    /// is zero.
    /// </summary>
    int m_content_width_in_frames = 1;
    int m_content_height = 1;
    int m_total_frames = 1;

    Pen m_border_pen;
    Brush m_mouseover_brush;
    Brush m_selected_brush;
    Brush m_mouse_and_selected_brush;
    Brush m_box_brush;

    bool m_allow_selection = false;
    FrameSelectDelegate m_frame_select_delgate = null;

    /// <summary>
    /// The frame under the pointer, or -1 when there is none or selection is off.
    /// </summary>
    int m_mouseover_frame = -1;
    /// <summary>
    /// Kept sorted ascending with no repeats, because additions are checked with IsFrameSelected
    /// and followed by Sort.
    /// </summary>
    public List<int> m_selected_frames;

    public SpriteDataContainer Sprite { set { m_sprite_data = value; } }

    public Bitmap Bmp
    {
      set
      {
        m_bitmap = value;
        UpdateContentDimensions();
        // SizeChanged is called directly with null arguments; it uses neither.
        ImportFrameViewControl_SizeChanged(null, null);
        Invalidate();
      }
    }

    public List<int> SelectedFrames { get { return m_selected_frames; } }

    public bool AllowSelection { set { m_allow_selection = value; } }

    public FrameSelectDelegate SelectCallback 
    { 
      set 
      { 
        m_frame_select_delgate = value;
        // Setting a callback turns selection on, and setting null turns it off, overriding
        // AllowSelection.
        m_allow_selection = value != null;
      } 
    }

    public int TileWidth
    {
      set
      {
        m_tile_width = value;
        UpdateContentDimensions();
        ImportFrameViewControl_SizeChanged(null, null);
        Invalidate();
      }
    }

    public int TileHeight
    {
      set
      {
        m_tile_height = value;
        UpdateContentDimensions();
        ImportFrameViewControl_SizeChanged(null, null);
        Invalidate();
      }
    }

    #region Initialization

    public ImportFrameViewControl()
    {
      InitializeComponent();

      m_border_pen = new Pen(Color.Black);
      m_mouseover_brush = new HatchBrush(HatchStyle.Percent50, Color.FromArgb(128, 100, 0, 200), Color.FromArgb(64, 0, 200, 0));
      m_selected_brush = new HatchBrush(HatchStyle.Percent50, Color.FromArgb(128, 100, 0, 200), Color.FromArgb(64, 100, 0, 0));
      m_mouse_and_selected_brush = new HatchBrush(HatchStyle.Percent50, Color.FromArgb(192, 50, 0, 100), Color.FromArgb(128, 0, 0, 100));
      m_box_brush = new HatchBrush(HatchStyle.Percent30, Color.FromArgb(192, 100, 200, 0), Color.FromArgb(128, 0, 0, 0));
      m_selected_frames = new List<int>();

      MouseWheel += new MouseEventHandler(ImportFrameViewControl_MouseWheel);
    }

    #endregion
    
    #region Callbacks

    /// <summary>
    /// Clamps the scroll value the same way as the mouse wheel, so the largest value is Maximum -
    /// LargeChange + 1. Example: content 500 and client 200 gives a maximum value of 301, which
    /// shows the last 200 pixels.
    /// </summary>
    public void ImportFrameViewControl_SizeChanged(object sender, EventArgs e)
    {
      if (m_bitmap == null)
      {
        vScrollBar.Visible = false;
      }
      else if (m_tile_width == 0 || m_tile_height == 0)
      {
        vScrollBar.Visible = false;
      }
      else
      {
        // The bar is placed and sized before the layout is recomputed, but its width is taken off
        // whether or not it is shown.
        vScrollBar.Height = ClientRectangle.Height;
        vScrollBar.Left = ClientRectangle.Width - vScrollBar.Width;

        UpdateContentDimensions();

        if (m_content_height > ClientRectangle.Height)
        {
          vScrollBar.Visible = true;
          vScrollBar.Minimum = 0;
          vScrollBar.Maximum = m_content_height;
          vScrollBar.LargeChange = ClientRectangle.Height;
          vScrollBar.Value = Math.Min(vScrollBar.Value, (m_content_height - ClientRectangle.Height) + 1);
        }
        else
        {
          vScrollBar.Visible = false;
          vScrollBar.Minimum = 0;
          vScrollBar.Maximum = 0;
          vScrollBar.Value = 0;
        }
      }
    }

    private void ImportFrameViewControl_Paint(object sender, PaintEventArgs e)
    {
      if (m_bitmap == null)
      {
        return;
      }

      if (m_tile_width == 0 || m_tile_height == 0)
      {
        return;
      }

      // Nearest-neighbour scaling keeps the 2x tiles pixel-sharp instead of blurred.
      e.Graphics.InterpolationMode = InterpolationMode.NearestNeighbor;

      int source_x = 0;
      int source_y = 0;
      int dest_x = 0;
      int dest_y = -vScrollBar.Value;
      int frames_in_row = 0;

      int frame = 0;

      while(frame < m_total_frames)
      {
        // Rows start lower each time, so once one starts below the client area no later frame can
        // show.
        if (dest_y > ClientRectangle.Height)
        {
          return;
        }

        // A frame whose cell ends at or above the top edge is skipped, but the loop still moves
        // past it.
        if(dest_y + (m_tile_height * 2) > 0)
        {
          Rectangle source = new Rectangle(source_x, source_y, m_tile_width, m_tile_height);
          Rectangle dest = new Rectangle(dest_x, dest_y, m_tile_width * 2, m_tile_height * 2);
          e.Graphics.DrawImage(m_bitmap, dest, source, GraphicsUnit.Pixel);
          e.Graphics.DrawRectangle(m_border_pen, dest);

          if (m_sprite_data != null && m_sprite_data.SpriteSave.ShowMetaData)
          {
            // The metadata for this bitmap is found by its position in Bitmaps, which is also used
            // as its index into Textures; a bitmap not found there gets no overlay.
            int bitmap_index = m_sprite_data.Bitmaps.IndexOf(m_bitmap);
            if (bitmap_index != -1)
            {
              SpriteTextureFile textureFile = m_sprite_data.SpriteSave.Textures[bitmap_index];

              long this_frame_hash = FrameUtil.GetFrameHashForFrameIndex(textureFile, m_bitmap, frame);

              SpriteFrameMetaData frame_meta_data;
              if (m_sprite_data.SpriteSave.FrameMetaData.TryGetValue(this_frame_hash, out frame_meta_data))
              {
                foreach (SpriteFrameDataBoxList meta_data_bl in frame_meta_data.BoxLists)
                {
                  foreach (SpriteFrameDataBox meta_data in meta_data_bl.Boxes)
                  {
                    int x = meta_data.StartX * 2;
                    int y = meta_data.StartY * 2;
                    // The end coordinates are inclusive. Example: StartX 3, EndX 5 gives x 6 and
                    // width 6, which covers three source pixels at 2x.
                    int w = (meta_data.EndX * 2 - x) + 2;
                    int h = (meta_data.EndY * 2 - y) + 2;

                    Rectangle box = new Rectangle(x + dest_x, y + dest_y, w, h);
                    e.Graphics.FillRectangle(m_box_brush, box);
                  }
                }
              }
            }
          }

          if (frame == m_mouseover_frame)
          {
            // A hovered frame that is also selected gets the darker combined brush, so both states
            // show.
            if (IsFrameSelected(frame))
            {
              e.Graphics.FillRectangle(m_mouse_and_selected_brush, dest);
            }
            else
            {
              e.Graphics.FillRectangle(m_mouseover_brush, dest);
            }
          }
          else
          {
            if (IsFrameSelected(frame))
            {
              e.Graphics.FillRectangle(m_selected_brush, dest);
            }
          }
        }

        // The source moves one tile right and wraps to the next tile row once it reaches the
        // bitmap's width; the view wraps on its own column count, so the two grids can differ.
        source_x += m_tile_width;
        if (source_x >= m_bitmap.Width)
        {
          source_x = 0;
          source_y += m_tile_height;
        }

        dest_x += (m_tile_width * 2) + 2;
        ++frames_in_row;
        if(frames_in_row >= m_content_width_in_frames)
        {
          dest_x = 0;
          frames_in_row = 0;
          dest_y += (m_tile_height * 2) + 2;
        }

        ++frame;
      }
    }

    void ImportFrameViewControl_MouseWheel(object sender, MouseEventArgs e)
    {
      // A positive wheel delta (rolling away from the user) lowers the value and scrolls up; it is
      // clamped to the range the scroll bar can reach.
      int value = vScrollBar.Value - e.Delta;
      value = Math.Min(value, (vScrollBar.Maximum - ClientRectangle.Height) + 1);
      value = Math.Max(value, vScrollBar.Minimum);
      vScrollBar.Value = value;
      Invalidate();

      // The mouse move handler runs again so the hover frame follows the content that scrolled
      // under the pointer.
      ImportFrameViewControl_MouseMove(sender, e);
    }

    private void ImportFrameViewControl_MouseMove(object sender, MouseEventArgs e)
    {
      int x = e.X;
      // The scroll offset is added so the hit test works in content coordinates.
      int y = e.Y + vScrollBar.Value;
      int frame = GetSelectedFrame(x, y);

      // Taking focus lets this control receive wheel events while the pointer is over it.
      Focus();

      if (frame != m_mouseover_frame)
      {
        m_mouseover_frame = frame;
        Invalidate();
      }

      // Passing the move event to the click handler means that moving with the left button held
      // adds every frame crossed, and with the right button removes them; with a callback set,
      // left drags call it for each move.
      ImportFrameViewControl_MouseClick(sender, e);
    }

    private void ImportFrameViewControl_MouseLeave(object sender, EventArgs e)
    {
      if (m_mouseover_frame != -1)
      {
        m_mouseover_frame = -1;
        Invalidate();
      }
    }

    private void ImportFrameViewControl_MouseClick(object sender, MouseEventArgs e)
    {
      if (m_mouseover_frame == -1)
      {
        return;
      }

      // With a callback set, left clicks go only to the callback and do not change the list; right
      // clicks still remove frames from the list.
      if (m_frame_select_delgate != null && e.Button == MouseButtons.Left)
      {
        m_frame_select_delgate(m_mouseover_frame);
      }
      else
      {
        if (e.Button == MouseButtons.Left && !IsFrameSelected(m_mouseover_frame))
        {
          m_selected_frames.Add(m_mouseover_frame);
          m_selected_frames.Sort();
        }
        else if (e.Button == MouseButtons.Right && IsFrameSelected(m_mouseover_frame))
        {
          m_selected_frames.Remove(m_mouseover_frame);
        }

        Invalidate();
      }
    }

    private void vScrollBar_Scroll(object sender, ScrollEventArgs e)
    {
      Invalidate();
    }

    #endregion

    #region Private Methods

    void UpdateContentDimensions()
    {
      if (m_tile_width == 0 || m_tile_height == 0 || m_bitmap == null)
      {
        m_content_height = 1;
        m_content_width_in_frames = 1;
        m_total_frames = 1;
      }
      else
      {
        int width_in_frames;
        int height_in_frames;

        FrameUtil.GetBitmapDimensions(m_bitmap, m_tile_width, m_tile_height, out width_in_frames, out height_in_frames);
        m_total_frames = width_in_frames * height_in_frames;

        // Columns = available width / (2 x tile + 2), at least 1. Example: width 579, bar 17, tile
        // 32 gives 562 / 66 = 8.
        int available_width = ClientRectangle.Width - vScrollBar.Width;
        m_content_width_in_frames = available_width / ((m_tile_width * 2) + 2);

        if (m_content_width_in_frames == 0)
        {
          m_content_width_in_frames = 1;
        }

        // This is the row count, found by ceiling division: 20 frames in 8 columns gives 3 rows,
        // and 3 x 66 = 198 pixels of content.
        int height_used_by_last_row_of_frames = (m_total_frames + (m_content_width_in_frames - 1)) / m_content_width_in_frames;
        m_content_height = height_used_by_last_row_of_frames * ((m_tile_height * 2) + 2);
      }
    }

    bool IsFrameSelected(int frame)
    {
      return m_selected_frames.IndexOf(frame) != -1;
    }

    int GetSelectedFrame(int x, int y)
    {
      if (m_bitmap == null)
      {
        return -1;
      }

      if (m_tile_width == 0 || m_tile_height == 0)
      {
        return -1;
      }

      if (!m_allow_selection)
      {
        return -1;
      }

      // The 2-pixel gap to the right of a cell counts as part of that cell, e.g. x = 65 with a 66
      // pitch is column 0.
      int frame_x = x / ((m_tile_width * 2) + 2);
      int frame_y = y / ((m_tile_height * 2) + 2);

      if (frame_x >= m_content_width_in_frames)
      {
        return -1;
      }

      if (y > m_content_height)
      {
        return -1;
      }

      int frame = frame_x + (frame_y * m_content_width_in_frames);

      // Catches the empty cells at the end of a partly filled last row.
      if (frame >= m_total_frames)
      {
        return -1;
      }

      return frame;
    }

    #endregion

    #region Component Designer generated code

    private System.ComponentModel.IContainer components = null;

    private System.Windows.Forms.VScrollBar vScrollBar;

    protected override void Dispose(bool disposing)
    {
      if(disposing && (components != null))
      {
        components.Dispose();
      }
      if(disposing)
      {
        // These pens and brushes were made in the constructor and are owned by this control.
        m_border_pen.Dispose();
        m_mouseover_brush.Dispose();
        m_selected_brush.Dispose();
        m_mouse_and_selected_brush.Dispose();
        m_box_brush.Dispose();
      }
      base.Dispose( disposing );
    }

    private void InitializeComponent()
    {
      this.vScrollBar = new System.Windows.Forms.VScrollBar();
      this.SuspendLayout();
      // 
      // vScrollBar
      // 
      this.vScrollBar.Location = new System.Drawing.Point(133, 0);
      this.vScrollBar.Name = "vScrollBar";
      this.vScrollBar.Size = new System.Drawing.Size(17, 150);
      this.vScrollBar.TabIndex = 0;
      this.vScrollBar.Scroll += new System.Windows.Forms.ScrollEventHandler(this.vScrollBar_Scroll);
      // 
      // ImportFrameViewControl
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.vScrollBar);
      this.DoubleBuffered = true;
      this.Name = "ImportFrameViewControl";
      this.SizeChanged += new System.EventHandler(this.ImportFrameViewControl_SizeChanged);
      this.Paint += new System.Windows.Forms.PaintEventHandler(this.ImportFrameViewControl_Paint);
      this.MouseClick += new System.Windows.Forms.MouseEventHandler(this.ImportFrameViewControl_MouseClick);
      this.MouseLeave += new System.EventHandler(this.ImportFrameViewControl_MouseLeave);
      this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ImportFrameViewControl_MouseMove);
      this.ResumeLayout(false);

    }

    #endregion
  }
}
