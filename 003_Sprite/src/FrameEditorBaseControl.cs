/*
 * Shows one sprite frame magnified, each source pixel drawn as a square cell magnification pixels
 * wide, inside a margin of m_buffer_size pixels on every side that the scroll bars pan across.
 * Scroll values are screen-pixel offsets with Minimum at minus the margin, so value zero puts the
 * frame's top-left corner at the control's top-left. Resize recomputes scroll ranges from frame
 * size and zoom, Paint draws the bitmap, PaintGrid draws grid and outline, and MouseMove turns the
 * cursor into a frame cell. The frame and sprite sit in protected fields, and painting does
 * nothing until both are set.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Sprite
{
    /// <summary>
    /// FrameX, FrameY, FrameWidth and FrameHeight are this frame's rectangle inside Bitmap, used as
    /// the source rectangle in Paint.
    /// </summary>
    public class FrameData
    {
        public Bitmap Bitmap;
        public long FrameHash;
        public long PrevFrameHash;
        public long NextFrameHash;
        public int FrameX;
        public int FrameY;
        public int FrameWidth;
        public int FrameHeight;
    }

    public class FrameEditorControlSelectionMetadata
    {
        public string Type = "";
        public int Width = 0;
        public int Height = 0;
        public SpriteFrameDataBoxList BoxList = new SpriteFrameDataBoxList();
    }

    public class FrameEditorControlStateMetadata
    {
        public bool SelectionValid = false;
        public long FrameHash = 0;
        public int SelectionX = 0;
        public int SelectionY = 0;
        public int SelectionWidth = 0;
        public int SelectionHeight = 0;
        public SpriteFrameDataBoxList SelectionBoxList = new SpriteFrameDataBoxList();
        public SpriteFrameDataBoxList BoxList = new SpriteFrameDataBoxList();
    }

    public class FrameEditorBaseControl : UserControl
    {
        protected FrameData m_frame_data;
        protected SpriteDataContainer m_sprite_data;


        protected Brush m_select_brush;
        protected Brush m_draw_brush;
        protected Brush m_box_brush;
        protected Pen m_border_pen;
        protected Pen m_frame_border_pen;
        protected Pen m_select_pen;
        protected Pen m_edge_pen;

        private HScrollBar hScrollBar;
        private VScrollBar vScrollBar;

        /// <summary>
        /// Margin in source pixels around each side of the frame; scroll ranges and the grid both
        /// cover the frame plus this margin.
        /// </summary>
        protected int m_buffer_size = 100;
        protected int magnification = 4;
        /// <summary>
        /// Grid lines are drawn only while this is above 0, which the zoom methods tie to
        /// magnification above 3.
        /// </summary>
        protected int border_size = 1;

        /// <summary>
        /// Frame cell under the cursor, negative in the left and top margin; -1 until the mouse
        /// first moves.
        /// </summary>
        protected int m_mouseover_x = -1;
        protected int m_mouseover_y = -1;

        private System.ComponentModel.IContainer components = null;

        public HScrollBar HScroll { get { return hScrollBar; } }
        public VScrollBar VScroll { get { return vScrollBar; } }

        public FrameEditorBaseControl()
        {
            InitializeComponent();

            m_select_brush = new HatchBrush(HatchStyle.Percent50, Color.FromArgb(192, 50, 0, 100), Color.FromArgb(128, 0, 0, 100));
            m_draw_brush = new HatchBrush(HatchStyle.Percent70, Color.FromArgb(192, 0, 0, 0), Color.FromArgb(128, 0, 0, 0));
            m_box_brush = new HatchBrush(HatchStyle.Percent30, Color.FromArgb(192, 100, 200, 0), Color.FromArgb(128, 0, 0, 0));
            m_border_pen = new Pen(Color.FromArgb(128, 0, 0, 0), border_size);
            // A pen keeps its own copy of the brush it is made with, so these brushes go at once.
            using (Brush select_pen_brush = new HatchBrush(HatchStyle.SmallCheckerBoard, Color.FromArgb(192, 200, 200, 200), Color.Black))
            {
                m_select_pen = new Pen(select_pen_brush, 2);
            }
            using (Brush edge_pen_brush = new HatchBrush(HatchStyle.Weave, Color.White, Color.Black))
            {
                m_edge_pen = new Pen(edge_pen_brush, 4);
            }
            m_frame_border_pen = new Pen(Color.Black, 2);

            this.MouseWheel += FrameEditorBaseControl_MouseWheel;
        }

        protected void FrameEditorBaseControl_Resize(object sender, EventArgs e)
        {
            int wid = ClientRectangle.Width - vScrollBar.Width;
            int hei = ClientRectangle.Height - hScrollBar.Height;

            vScrollBar.Top = ClientRectangle.Top;
            vScrollBar.Left = ClientRectangle.Right - vScrollBar.Width;
            vScrollBar.Height = hei;

            hScrollBar.Left = ClientRectangle.Left;
            hScrollBar.Top = ClientRectangle.Bottom - hScrollBar.Height;
            hScrollBar.Width = wid;

            if (m_frame_data == null)
            {
                hScrollBar.Visible = false;
                vScrollBar.Visible = false;
            }
            else
            {
                // Example with margin 100, magnification 4 and a frame 32 wide: min is -400, width
                // is (32 + 200) * 4 = 928, so Maximum is 528. With 300 pixels of room the bar
                // shows, LargeChange is 300 and Value is clamped to at most 528 - 300 + 1 = 229,
                // the highest value the bar lets the user reach.
                int min = -m_buffer_size * magnification;
                int width = (m_frame_data.FrameWidth + m_buffer_size * 2) * magnification;
                int height = (m_frame_data.FrameHeight + m_buffer_size * 2) * magnification;
                if (width <= wid)
                {
                    hScrollBar.Visible = false;
                    hScrollBar.Minimum = min;
                    hScrollBar.Maximum = min;
                    hScrollBar.Value = min;
                }
                else
                {
                    hScrollBar.Visible = true;
                    hScrollBar.Minimum = min;
                    hScrollBar.Maximum = min + width;
                    hScrollBar.LargeChange = wid;
                    hScrollBar.Value = Math.Min(hScrollBar.Value, hScrollBar.Maximum - wid + 1);
                }

                if (height <= hei)
                {
                    vScrollBar.Visible = false;
                    vScrollBar.Minimum = min;
                    vScrollBar.Maximum = min;
                    vScrollBar.Value = min;
                }
                else
                {
                    vScrollBar.Visible = true;
                    vScrollBar.Minimum = min;
                    vScrollBar.Maximum = min + height;
                    vScrollBar.LargeChange = hei;
                    vScrollBar.Value = Math.Min(vScrollBar.Value, vScrollBar.Maximum - hei + 1);
                }
            }
        }

        protected void FrameEditorBaseControl_Paint(object sender, PaintEventArgs e)
        {
            if (m_frame_data == null
             || m_sprite_data == null)
            {
                return;
            }

            int cell_size = magnification;

            Rectangle source = new Rectangle(m_frame_data.FrameX, m_frame_data.FrameY, m_frame_data.FrameWidth, m_frame_data.FrameHeight);
            // The image is placed at minus the scroll value, shifted right and down by half a
            // cell, 2 pixels at magnification 4.
            Rectangle dest = new Rectangle(-hScrollBar.Value + cell_size/2, -vScrollBar.Value + cell_size/2, m_frame_data.FrameWidth * cell_size, m_frame_data.FrameHeight * cell_size);

            // Nearest-neighbour keeps each source pixel a sharp solid block instead of blending it
            // with its neighbours.
            e.Graphics.InterpolationMode = InterpolationMode.NearestNeighbor;
            e.Graphics.DrawImage(m_frame_data.Bitmap, dest, source, GraphicsUnit.Pixel);
        }

        protected void FrameEditorBaseControl_PaintGrid(object sender, PaintEventArgs e)
        {
            if (m_frame_data == null
             || m_sprite_data == null)
            {
                return;
            }
            // Only the area not covered by visible scroll bars counts, so rows and columns past it
            // are not drawn.
            int wid = ClientRectangle.Width - (VScroll.Visible ? VScroll.Width : 0);
            int hei = ClientRectangle.Height - (HScroll.Visible ? HScroll.Height : 0);

            int cell_size = magnification;

            if (m_sprite_data.SpriteSave.DrawFrameGrid
             && border_size > 0)
            {
                int start_x = -HScroll.Value - m_buffer_size * cell_size;
                int start_y = -VScroll.Value - m_buffer_size * cell_size;

                int this_width = (m_frame_data.FrameWidth + m_buffer_size*2) * cell_size;
                int this_height = (m_frame_data.FrameHeight + m_buffer_size*2) * cell_size;

                int fw = m_frame_data.FrameWidth + m_buffer_size * 2;
                int fh = m_frame_data.FrameHeight + m_buffer_size * 2;

                // Each row is a full-width rectangle one cell tall, and stacked edges form the
                // horizontal lines; columns below do the same across. Rows wholly above the view
                // are skipped and the loop stops at the first row below it. Example: magnification
                // 4, margin 100, scroll -400 gives row 0 py = 4 * (0 - 100) + 400 = 0.
                for (int y = 0; y < fh; ++y)
                {
                    int py = cell_size * (y - m_buffer_size) - VScroll.Value;
                    if (py + cell_size < 0)
                    {
                        continue;
                    }
                    if (py >= hei)
                    {
                        break;
                    }

                    e.Graphics.DrawRectangle(m_border_pen, start_x, py, this_width, cell_size);
                }

                for (int x = 0; x < fw; ++x)
                {
                    int px = cell_size * (x - m_buffer_size) - HScroll.Value;
                    if (px + cell_size < 0)
                    {
                        continue;
                    }
                    if (px >= wid)
                    {
                        break;
                    }

                    e.Graphics.DrawRectangle(m_border_pen, px, start_y, cell_size, this_height);
                }
            }
            else
            {
                // Without the grid, only a thin outline of the frame itself is drawn.
                e.Graphics.DrawRectangle(m_border_pen, -HScroll.Value, -VScroll.Value, m_frame_data.FrameWidth * cell_size, m_frame_data.FrameHeight * cell_size);
            }

            // The thick black frame outline is drawn last so it lies on top of the grid.
            e.Graphics.DrawRectangle(m_frame_border_pen, -HScroll.Value, -VScroll.Value, m_frame_data.FrameWidth * cell_size, m_frame_data.FrameHeight * cell_size);
        }

        private void FrameEditorBaseControl_MouseMove(object sender, MouseEventArgs e)
        {
            // The cursor plus the scroll value is a screen-pixel offset from the frame's corner.
            // Example at magnification 4 with scroll -400: e.X = 10 gives px = -390, and -97.5
            // floors to cell -98.
            int px = e.X + HScroll.Value;
            int py = e.Y + VScroll.Value;

            // Rounded down, so the margin left of and above the frame gives negative cells.
            m_mouseover_x = (int)Math.Floor((double)px / magnification);
            m_mouseover_y = (int)Math.Floor((double)py / magnification);
        }

        void FrameEditorBaseControl_MouseWheel(object sender, MouseEventArgs e)
        {
            // A positive Delta lowers Value and moves the view up. The upper limit is Maximum
            // minus the visible height plus 1; when the bar is hidden that limit falls below
            // Minimum, so the Max step pins Value at Minimum.
            int value = VScroll.Value - e.Delta;
            value = Math.Min(value, VScroll.Maximum - ClientRectangle.Height + 1 + (HScroll.Visible ? HScroll.Height : 0));
            value = Math.Max(value, VScroll.Minimum);
            VScroll.Value = value;
            Invalidate();
        }

        private void vScrollBar_Scroll(object sender, ScrollEventArgs e)
        {
            Invalidate();
        }

        private void hScrollBar_Scroll(object sender, ScrollEventArgs e)
        {
            Invalidate();
        }

        public void IncreaseZoom()
        {
            ++magnification;
            if (magnification > 3)
            {
                border_size = 1;
            }
            // Resize is called directly so the scroll ranges follow the new magnification; it
            // ignores its arguments, so null is fine.
            FrameEditorBaseControl_Resize(null, null);
            this.Invalidate();
        }

        public void DecreaseZoom()
        {
            --magnification;
            if (magnification < 1)
            {
                magnification = 1;
            }
            // At magnification 3 or less the grid is turned off, and IncreaseZoom turns it back on
            // above 3.
            if (magnification <= 3)
            {
                border_size = 0;
            }
            FrameEditorBaseControl_Resize(null, null);
            this.Invalidate();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            // The brushes and pens are created in the constructor and owned by this control, so
            // they are released here when disposing.
            if (disposing)
            {
                m_select_brush.Dispose();
                m_draw_brush.Dispose();
                m_box_brush.Dispose();
                m_border_pen.Dispose();
                m_select_pen.Dispose();
                m_edge_pen.Dispose();
                m_frame_border_pen.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            hScrollBar = new HScrollBar();
            vScrollBar = new VScrollBar();
            SuspendLayout();

            hScrollBar.Location = new Point(0, 132);
            hScrollBar.Name = "hScrollBar";
            hScrollBar.Size = new Size(133, 18);
            hScrollBar.TabIndex = 3;
            hScrollBar.Scroll += new ScrollEventHandler(hScrollBar_Scroll);

            vScrollBar.Location = new Point(133, 1);
            vScrollBar.Name = "vScrollBar";
            vScrollBar.Size = new Size(17, 131);
            vScrollBar.TabIndex = 2;
            vScrollBar.Scroll += new ScrollEventHandler(vScrollBar_Scroll);

            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(hScrollBar);
            Controls.Add(vScrollBar);
            Name = "FrameEditorBaseControl";
            Paint += new PaintEventHandler(FrameEditorBaseControl_Paint);
            MouseMove += new MouseEventHandler(FrameEditorBaseControl_MouseMove);
            Resize += new EventHandler(FrameEditorBaseControl_Resize);
            ResumeLayout(false);
        }
    }
}
