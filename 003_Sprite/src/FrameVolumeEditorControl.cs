/*
 * Lets the user resize the sprite's move box by dragging its edges over the magnified, scrolled
 * grid. Init stores the sprite data and picks frame 0, and Paint then draws the grid, the filled
 * box and the highlighted edge. While no button is held, MouseMove picks the box edge nearest the
 * pointer. MouseDown records where the press happened and the box at that moment, and later moves
 * shift the chosen edge by the pointer's offset from that point until MouseUp ends the drag.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Sprite.Properties;

namespace Sprite
{
    public partial class FrameVolumeEditorControl : FrameEditorBaseControl
    {
        /// <summary>
        /// Edge under the pointer: 0 top (StartY), 1 left (StartX), 2 right (EndX), 3 bottom
        /// (EndY), -1 none.
        /// </summary>
        private int m_highlighted_side = -1;
        private int m_drag_x;
        private int m_drag_y;
        /// <summary>
        /// Box taken at MouseDown; each drag step adds the total pointer offset to it, so steps do
        /// not build on one another.
        /// </summary>
        private SpriteFrameDataBox m_start_drag_box;
        private bool m_dragging;


        public FrameVolumeEditorControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Hides the base Init; the frame must be chosen here because Paint draws nothing while
        /// m_frame_data is null.
        /// </summary>
        public new void Init(SpriteDataContainer sprite_data)
        {
            m_sprite_data = sprite_data;
            UpdateFrame();
        }

        public void UpdateFrame()
        {
            // Only frame 0 is used; with no frames, m_frame_data becomes null and painting stops
            // after its first check.
            if (m_sprite_data.GetFrameCount() > 0)
            {
                m_frame_data = m_sprite_data.GetFrameData(0);
            }
            else
            {
                m_frame_data = null;
            }
        }

        private void FrameVolumeEditorControl_Paint(object sender, PaintEventArgs e)
        { 
            if (m_frame_data == null || m_sprite_data == null)
            {
                return;
            }

            FrameEditorBaseControl_PaintGrid(sender, e);

            int magnification = this.magnification;

            // first paint the move box
            if (m_sprite_data.SpriteSave.MoveBox.StartX == m_sprite_data.SpriteSave.MoveBox.EndX
                && m_sprite_data.SpriteSave.MoveBox.StartY == m_sprite_data.SpriteSave.MoveBox.EndY)
            { 
                // no valid box to paint
                return;
            }

            Rectangle rect = new Rectangle();
            // Box units become pixels: StartX 2, EndX 4, magnification 8 and scroll 0 give X 16
            // and Width (4-2+1)*8 = 24, because End is inclusive.
            rect.X = m_sprite_data.SpriteSave.MoveBox.StartX * magnification - HScroll.Value;
            rect.Y = m_sprite_data.SpriteSave.MoveBox.StartY * magnification - VScroll.Value;
            rect.Width = (m_sprite_data.SpriteSave.MoveBox.EndX - m_sprite_data.SpriteSave.MoveBox.StartX+1) * magnification;
            rect.Height = (m_sprite_data.SpriteSave.MoveBox.EndY - m_sprite_data.SpriteSave.MoveBox.StartY+1) * magnification;

            e.Graphics.FillRectangle(m_box_brush, rect);

            // The edge pen retraces one side of the filled rectangle to show which edge a drag
            // will move.
            switch (m_highlighted_side)
            {
                case 0:
                    e.Graphics.DrawLine(m_edge_pen, rect.X, rect.Y, rect.X + rect.Width, rect.Y);
                    break;
                case 1:
                    e.Graphics.DrawLine(m_edge_pen, rect.X, rect.Y, rect.X, rect.Y + rect.Height);
                    break;
                case 2:
                    e.Graphics.DrawLine(m_edge_pen, rect.X + rect.Width, rect.Y, rect.X + rect.Width, rect.Y + rect.Height);
                    break;
                case 3:
                    e.Graphics.DrawLine(m_edge_pen, rect.X, rect.Y + rect.Height, rect.X + rect.Width, rect.Y + rect.Height);
                    break;
                default:
                    break;
            }


        }

        private void FrameVolumeEditorControl_MouseMove(object sender, MouseEventArgs e)
        {
            int magnification = this.magnification;
            
            // first identify the box
            Rectangle rect = new Rectangle();
            // Padded by 5 pixels on every side so the invalidated area covers the edge lines,
            // which lie on the rectangle's border.
            rect.X = m_sprite_data.SpriteSave.MoveBox.StartX * magnification - HScroll.Value - 5;
            rect.Y = m_sprite_data.SpriteSave.MoveBox.StartY * magnification - VScroll.Value - 5;
            rect.Width = (m_sprite_data.SpriteSave.MoveBox.EndX - m_sprite_data.SpriteSave.MoveBox.StartX + 1) * magnification + 10;
            rect.Height = (m_sprite_data.SpriteSave.MoveBox.EndY - m_sprite_data.SpriteSave.MoveBox.StartY + 1) * magnification + 10;

            if (!m_dragging)
            {
                // find new highlighted side
                int distance_to_startx = Math.Abs(m_sprite_data.SpriteSave.MoveBox.StartX - m_mouseover_x);
                int distance_to_starty = Math.Abs(m_sprite_data.SpriteSave.MoveBox.StartY - m_mouseover_y);
                int distance_to_endx = Math.Abs(m_sprite_data.SpriteSave.MoveBox.EndX - m_mouseover_x);
                int distance_to_endy = Math.Abs(m_sprite_data.SpriteSave.MoveBox.EndY - m_mouseover_y);

                int new_highlighted_side = -1;

                // An edge wins if it is within 3 units and no farther than the others; ties go to
                // top, then left, right, bottom. With box (2,2)-(8,9) and pointer (5,3): distances
                // are startx 3, starty 1, endx 3, endy 6, so the top edge is chosen.
                if (distance_to_starty <= 3 && distance_to_starty <= distance_to_startx && distance_to_starty <= distance_to_endx && distance_to_starty <= distance_to_endy)
                {
                    new_highlighted_side = 0;
                }
                else if (distance_to_startx <= 3 && distance_to_startx <= distance_to_starty && distance_to_startx <= distance_to_endx && distance_to_startx <= distance_to_endy)
                {
                    new_highlighted_side = 1;
                }
                else if (distance_to_endx <= 3 && distance_to_endx <= distance_to_startx && distance_to_endx <= distance_to_starty && distance_to_endx <= distance_to_endy)
                {
                    new_highlighted_side = 2;
                }
                else if (distance_to_endy <= 3 && distance_to_endy <= distance_to_startx && distance_to_endy <= distance_to_starty && distance_to_endy <= distance_to_endx)
                {
                    new_highlighted_side = 3;
                }

                // Redraws only when the highlight changes, to avoid repainting on every move.
                if (new_highlighted_side != m_highlighted_side)
                {
                    m_highlighted_side = new_highlighted_side;
                    this.Invalidate(rect);
                }
            }
            else
            {
                // handle move
                switch (m_highlighted_side)
                {
                    case 0:
                        // Both axis distances are measured against the start and end values alone,
                        // so the pointer need not lie along the edge for it to be chosen.
                        m_sprite_data.SpriteSave.MoveBox.StartY = m_start_drag_box.StartY + (m_mouseover_y - m_drag_y);
                        // Keeps the start from passing the end: StartY 2 and EndY 9 dragged down
                        // by 10 gives 12, which is clamped to 9.
                        m_sprite_data.SpriteSave.MoveBox.StartY = Math.Min(m_sprite_data.SpriteSave.MoveBox.StartY, m_sprite_data.SpriteSave.MoveBox.EndY);
                        break;
                    case 1:
                        m_sprite_data.SpriteSave.MoveBox.StartX = m_start_drag_box.StartX + (m_mouseover_x - m_drag_x);
                        m_sprite_data.SpriteSave.MoveBox.StartX = Math.Min(m_sprite_data.SpriteSave.MoveBox.StartX, m_sprite_data.SpriteSave.MoveBox.EndX);
                        break;
                    case 2:
                        m_sprite_data.SpriteSave.MoveBox.EndX = m_start_drag_box.EndX + (m_mouseover_x - m_drag_x);
                        m_sprite_data.SpriteSave.MoveBox.EndX = Math.Max(m_sprite_data.SpriteSave.MoveBox.StartX, m_sprite_data.SpriteSave.MoveBox.EndX);
                        break;
                    case 3:
                        m_sprite_data.SpriteSave.MoveBox.EndY = m_start_drag_box.EndY + (m_mouseover_y - m_drag_y);
                        m_sprite_data.SpriteSave.MoveBox.EndY = Math.Max(m_sprite_data.SpriteSave.MoveBox.StartY, m_sprite_data.SpriteSave.MoveBox.EndY);
                        break;
                    default:
                        break;

                }
                // The whole control is invalidated because the box may have moved anywhere within
                // it.
                this.Invalidate();
                // Marks the sprite data as modified after each drag step.
                m_sprite_data.SetDataChanged(); 
            }
        }

        private void FrameVolumeEditorControl_MouseDown(object sender, MouseEventArgs e)
        {
            // A press starts a drag only when an edge is highlighted; elsewhere it does nothing.
            if (m_highlighted_side != -1)
            {
                m_drag_x = m_mouseover_x;
                m_drag_y = m_mouseover_y;
                m_dragging = true;
                m_start_drag_box = m_sprite_data.SpriteSave.MoveBox;
                // Capture keeps mouse moves and the release coming to this control when the
                // pointer leaves it mid-drag.
                Capture = true;
            }
        }

        private void FrameVolumeEditorControl_MouseUp(object sender, MouseEventArgs e)
        {
            // The highlight is kept, so the next MouseMove recomputes it from the pointer.
            m_dragging = false;
            Capture = false;
        }

    }
}
