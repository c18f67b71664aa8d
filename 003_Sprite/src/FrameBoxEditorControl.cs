/*
 * Edits one typed list of rectangular boxes for one sprite frame, shown as a zoomed, scrollable
 * grid of cells. The boxes are expanded into a byte grid (1 filled, 0 empty) with a margin of
 * m_buffer_size cells round the frame. The pencil, rectangle, select and edge tools change that
 * grid from mouse events, and UpdateBoxes turns it back into boxes, which SaveOut copies into the
 * sprite's frame metadata. Undo and redo keep snapshots of the box list and the floating
 * selection, and switch frames through m_change_frame when a snapshot belongs to another frame.
 * Init must run before the other members.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;

namespace Sprite
{
    /// <summary>
    /// Cell coordinates run from -m_buffer_size to FrameWidth - 1 + m_buffer_size, and the grid
    /// index is the coordinate plus m_buffer_size. On screen a cell starts at coordinate *
    /// magnification minus the scroll value, so at magnification 8 and HScroll 20, cell x 3 starts
    /// at 4 px.
    /// </summary>
    public class FrameBoxEditorControl : FrameEditorBaseControl
    {
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Which box list of the frame's metadata this control loads and saves. LoadFrame, SaveOut
        /// and CopyFromPreviuosFrame match lists by it.
        /// </summary>
        private SpriteFrameDataType m_type;
        /// <summary>
        /// Active tool. Paint and each mouse handler branch on it.
        /// </summary>
        private FrameEditorTool m_tool;

        /// <summary>
        /// Start cell of a rectangle or selection drag. Once a selection is lifted, it is the
        /// top-left cell of the floating selection, which dragging moves.
        /// </summary>
        private int m_select_x = -1;
        private int m_select_y = -1;
        /// <summary>
        /// Set by MouseMove while the pencil hovers over a cell inside the grid and margin. Paint
        /// shows the hover cell only then.
        /// </summary>
        private bool m_valid_draw = false;

        /// <summary>
        /// True from press to release of the rectangle tool, or of a select drag that lifted
        /// nothing yet. MouseMove clamps the cursor cell to the grid only while it is set.
        /// </summary>
        private bool m_selecting = false;
        /// <summary>
        /// True while a lifted or pasted selection floats in m_floating_selection_boxes and has not
        /// been written into the grid.
        /// </summary>
        private bool m_selection_valid = false;
        private bool m_dragging = false;
        private bool m_edge_moving = false;
        /// <summary>
        /// Selection size as the cell span minus one, so a 3 by 3 selection stores 2 and 2. Paint
        /// and the hit test in MouseDown add the one back.
        /// </summary>
        private int m_selection_width = -1;
        private int m_selection_height = -1;

        /// <summary>
        /// The found edge: its first cell, and its length in cells in m_edge_width for top and
        /// bottom edges or in m_edge_height for left and right edges, the other being 0.
        /// </summary>
        private int m_edge_start_x;
        private int m_edge_start_y;
        /// <summary>
        /// Cells between the edge start and the cell grabbed on MouseDown, so the edge moves by the
        /// cursor's change in cell rather than jumping to it.
        /// </summary>
        private int m_edge_drag_offset_x;
        private int m_edge_drag_offset_y;
        private int m_select_drag_offset_x;
        private int m_select_drag_offset_y;
        private int m_edge_height;
        private int m_edge_width;

        /// <summary>
        /// Set by FindValidEdge when a boundary of filled cells lies at the cursor cell. MouseDown
        /// starts an edge move only while it is set.
        /// </summary>
        private bool m_edge_valid = false;
        /// <summary>
        /// Side of the filled cells that the edge bounds: 0 top, 1 bottom, 2 left, 3 right, as
        /// FindValidEdge picks them.
        /// </summary>
        private int m_edge_direction = -1;

        /// <summary>
        /// Editing grid indexed [x + m_buffer_size, y + m_buffer_size], holding 1 for filled cells
        /// and 0 for empty ones. The tools write here, and UpdateBoxes rebuilds the boxes from it.
        /// </summary>
        private byte[,] m_frame_data_byte_array;
        /// <summary>
        /// Committed boxes in frame cells, with inclusive ends. UpdateBoxes, DeleteCurrent and
        /// CopyFromPreviuosFrame replace this list rather than add to it, so a snapshot holding the
        /// old list keeps the old boxes.
        /// </summary>
        private SpriteFrameDataBoxList m_frame_box_list;
        /// <summary>
        /// Boxes of the floating selection, relative to m_select_x and m_select_y. It is null once
        /// the selection is dropped, cut or deleted.
        /// </summary>
        private SpriteFrameDataBoxList m_floating_selection_boxes;
        /// <summary>
        /// Cells the pencil has passed over during the current press, each kept once and written to
        /// the grid on MouseUp.
        /// </summary>
        private List<Point> m_draw_pixels;

        /// <summary>
        /// Snapshots from FillInCheckpointData. Checkpoint pushes onto undo and empties redo. Undo
        /// and redo each move the current state to the other stack before restoring.
        /// </summary>
        private Stack<FrameEditorControlStateMetadata> m_undo_states;
        private Stack<FrameEditorControlStateMetadata> m_redo_states;
        /// <summary>
        /// Set while RestoreCheckpointData runs, so no Checkpoint made meanwhile pushes a state or
        /// clears redo.
        /// </summary>
        private bool m_disable_checkpoint = false;

        /// <summary>
        /// Called after boxes are rebuilt, restored, cleared or copied and saved. May be null.
        /// </summary>
        private FrameDataChangedDelegate m_data_changed_delegate;
        /// <summary>
        /// Called by RestoreCheckpointData with a snapshot's frame hash. The snapshot is applied
        /// only if m_frame_data has that hash afterwards.
        /// </summary>
        private ChangeFrameDelegate m_change_frame;

        public FrameBoxEditorControl()
        {
            InitializeComponent();
            MouseWheel += FrameEditorControl_MouseWheel;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.DoubleBuffered = true;
            this.Name = "FrameBoxEditorControl";
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.FrameEditorControl_Paint);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.FrameEditorControl_MouseDown);
            this.MouseLeave += new System.EventHandler(this.FrameEditorControl_MouseLeave);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.FrameEditorControl_MouseMove);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.FrameEditorControl_MouseUp);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Binds the control to a frame and sprite, creates fresh pixel, undo and redo stores, then
        /// loads the frame's boxes of the given type into the grid. LoadFrame reads m_frame_data,
        /// m_sprite_data and m_type, so these are set first. Calling Init again discards any undo
        /// history.
        /// </summary>
        public void Init(
            FrameData frame_data,
            SpriteDataContainer sprite_data,
            SpriteFrameDataType type,
            FrameEditorTool tool)
        {
            m_frame_data = frame_data;
            m_sprite_data = sprite_data;
            m_type = type;
            m_tool = tool;
            m_draw_pixels = new List<Point>();
            m_undo_states = new Stack<FrameEditorControlStateMetadata>();
            m_redo_states = new Stack<FrameEditorControlStateMetadata>();
            m_frame_box_list = new SpriteFrameDataBoxList();

            LoadFrame();

            // Calls the base resize handler directly once the frame is loaded, passing null for
            // sender and args.
            FrameEditorBaseControl_Resize(null, null);
        }

        public FrameEditorTool Tool
        {
            // Switching tools first commits any floating selection to the grid through
            // DropSelection.
            set
            {
                m_tool = value;
                DropSelection();
            }
        }

        public FrameDataChangedDelegate FrameDataChangedCB
        {
            set
            {
                m_data_changed_delegate = value;
            }
        }

        public SpriteFrameDataType Type
        {
            get { return m_type; }
        }

        public ChangeFrameDelegate ChangeFrameFunc
        {
            set
            {
                m_change_frame = value;
            }
        }

        /// <summary>
        /// Draws in layers. First comes the drag fill or pencil hover cell, then the grid, the
        /// pencil's pending cells and the committed boxes. After those come the select outline, the
        /// floating selection with its tinted frame, and last the edge line.
        /// </summary>
        void FrameEditorControl_Paint(object sender, PaintEventArgs e)
        {
            if (m_frame_data == null)
            {
                return;
            }

            int grid_width = ClientRectangle.Width - (VScroll.Visible ? VScroll.Width : 0);
            int grid_height = ClientRectangle.Height - (HScroll.Visible ? HScroll.Height : 0);
            int scaled_pixel_size = magnification;

            if (m_tool == FrameEditorTool.RectangleTool
                || m_tool == FrameEditorTool.SelectTool)
            {
                // The drag fill spans both corner cells inclusively: from cell (1,2) to (3,0) it
                // covers x 1..3 and y 0..2, 3 by 3 cells.
                if (m_selecting)
                {
                    int sx = Math.Min(m_mouseover_x, m_select_x);
                    int sy = Math.Min(m_mouseover_y, m_select_y);

                    int ex = Math.Max(m_mouseover_x, m_select_x);
                    int ey = Math.Max(m_mouseover_y, m_select_y);

                    e.Graphics.FillRectangle(
                        m_select_brush,
                        -HScroll.Value + sx * scaled_pixel_size,
                        -VScroll.Value + sy * scaled_pixel_size,
                        (ex - sx + 1) * scaled_pixel_size,
                        (ey - sy + 1) * scaled_pixel_size);
                }
            }
            else if (m_tool == FrameEditorTool.PencilTool)
            {
                if (m_valid_draw)
                {
                    e.Graphics.FillRectangle(
                        m_select_brush,
                        -HScroll.Value + m_mouseover_x * scaled_pixel_size,
                        -VScroll.Value + m_mouseover_y * scaled_pixel_size,
                        scaled_pixel_size,
                        scaled_pixel_size);
                }
            }

            FrameEditorBaseControl_PaintGrid(sender, e);

            // draw data
            if (m_draw_pixels.Count > 0)
            {
                // Pending pencil cells are shown before MouseUp writes them into the grid, all in
                // one FillRectangles call.
                Rectangle[] rects = new Rectangle[m_draw_pixels.Count];
                int counter = 0;
                foreach (Point p in m_draw_pixels)
                {
                    int offset_x = -HScroll.Value + p.X * scaled_pixel_size;
                    int offset_y = -VScroll.Value + p.Y * scaled_pixel_size;

                    rects[counter] = new Rectangle(offset_x, offset_y, scaled_pixel_size, scaled_pixel_size);
                    ++counter;
                }
                e.Graphics.FillRectangles(m_draw_brush, rects);
            }

            SpriteFrameDataBoxList current_box_list = m_frame_box_list;

            // Box ends are inclusive, hence the + 1: a box from x 2 to 4 at magnification 8 is 24
            // px wide.
            foreach (SpriteFrameDataBox box in current_box_list.Boxes)
            {
                int offset_x = -HScroll.Value + box.StartX * scaled_pixel_size;
                int offset_y = -VScroll.Value + box.StartY * scaled_pixel_size;

                int width = (box.EndX - box.StartX + 1) * scaled_pixel_size;
                int height = (box.EndY - box.StartY + 1) * scaled_pixel_size;

                Rectangle r = new Rectangle(offset_x,
                                            offset_y,
                                            width,
                                            height);
                e.Graphics.FillRectangle(m_draw_brush, r);
            }

            // The select tool's drag outline goes over the boxes, while its fill was painted under
            // the grid.
            if (m_tool == FrameEditorTool.SelectTool
                && m_selecting == true)
            {
                int sx = Math.Min(m_select_x, m_mouseover_x);
                int sy = Math.Min(m_select_y, m_mouseover_y);

                int ex = Math.Max(m_select_x, m_mouseover_x);
                int ey = Math.Max(m_select_y, m_mouseover_y);
                int offset_x = -HScroll.Value + sx * scaled_pixel_size;
                int offset_y = -VScroll.Value + sy * scaled_pixel_size;

                int width = (ex - sx + 1) * scaled_pixel_size;
                int height = (ey - sy + 1) * scaled_pixel_size;

                Rectangle r = new Rectangle(offset_x,
                                            offset_y,
                                            width,
                                            height);
                e.Graphics.DrawRectangle(m_select_pen, r);
            }

            if (m_selection_valid)
            {
                // Floating boxes are stored relative to the selection, so m_select_x and
                // m_select_y are added back. A drag moves only those two values, and the boxes
                // follow on screen without the grid changing.
                foreach (SpriteFrameDataBox box in m_floating_selection_boxes.Boxes)
                {
                    int offset_x = -HScroll.Value + (box.StartX + m_select_x) * scaled_pixel_size;
                    int offset_y = -VScroll.Value + (box.StartY + m_select_y) * scaled_pixel_size;

                    int width = (box.EndX - box.StartX + 1) * scaled_pixel_size;
                    int height = (box.EndY - box.StartY + 1) * scaled_pixel_size;

                    Rectangle r = new Rectangle(offset_x,
                                                offset_y,
                                                width,
                                                height);
                    e.Graphics.FillRectangle(m_draw_brush, r);
                }

                {
                    // The tint and outline cover the whole selection, m_selection_width + 1 cells
                    // across.
                    int offset_x = -HScroll.Value + m_select_x * scaled_pixel_size;
                    int offset_y = -VScroll.Value + m_select_y * scaled_pixel_size;

                    int width = (m_selection_width + 1) * scaled_pixel_size;
                    int height = (m_selection_height + 1) * scaled_pixel_size;

                    Rectangle r = new Rectangle(offset_x,
                                                offset_y,
                                                width,
                                                height);
                    e.Graphics.FillRectangle(m_select_brush, r);
                    e.Graphics.DrawRectangle(m_select_pen, r);
                }
            }

            // The edge runs along cell boundaries from its start corner for m_edge_width or
            // m_edge_height cells. Bottom (1) and right (3) edges are stored at their filled cell,
            // so they shift one cell down or right to reach that cell's far side. Example:
            // magnification 8, no scroll, a right edge at cell (4,2) with height 3 draws from
            // (40,16) to (40,40).
            if (m_tool == FrameEditorTool.EdgeTool && m_edge_valid == true)
            {
                int offset_x = 0;
                int offset_y = 0;
                if (m_edge_direction == 1)
                {
                    offset_y += scaled_pixel_size;
                }
                if (m_edge_direction == 3)
                {
                    offset_x += scaled_pixel_size;
                }

                int sx = m_edge_start_x * scaled_pixel_size - HScroll.Value + offset_x;
                int sy = m_edge_start_y * scaled_pixel_size - VScroll.Value + offset_y;
                int ex = (m_edge_start_x + m_edge_width) * scaled_pixel_size - HScroll.Value + offset_x;
                int ey = (m_edge_start_y + m_edge_height) * scaled_pixel_size - VScroll.Value + offset_y;

                e.Graphics.DrawLine(
                    m_edge_pen,
                    sx,
                    sy,
                    ex,
                    ey);
            }
        }

        /// <summary>
        /// Treats the wheel as a move, so the hover cell, drag position and redrawn region are
        /// refreshed by the same code.
        /// </summary>
        void FrameEditorControl_MouseWheel(object sender, MouseEventArgs e)
        {
            FrameEditorControl_MouseMove(sender, e);
        }

        /// <summary>
        /// Starts the tool's gesture: a rectangle or selection drag, a move of a floating
        /// selection, or an edge move. It then runs MouseMove once, so the pressed cell is handled
        /// at once (the pencil records it there). It captures the mouse so that moves and the
        /// release outside the control still arrive.
        /// </summary>
        void FrameEditorControl_MouseDown(object sender, MouseEventArgs e)
        {
            int scaled_pixel_size = magnification;

            int mouse_x = (e.X + HScroll.Value);
            int mouse_y = (e.Y + VScroll.Value);

            if (m_tool == FrameEditorTool.SelectTool)
            {
                // With no drag and no floating selection, a press begins a new selection at the
                // cursor cell.
                if (m_selecting == false && m_selection_valid == false)
                {
                    m_select_x = m_mouseover_x;
                    m_select_y = m_mouseover_y;

                    m_selecting = true;
                }
                else
                {
                    // A press inside the floating selection, using its inclusive span, starts
                    // dragging it. The checkpoint keeps the selection's position for undo. Any
                    // other press commits the selection to the grid.
                    if (m_selection_valid == true
                        && m_dragging == false
                        && m_mouseover_x >= m_select_x
                        && m_mouseover_y >= m_select_y
                        && m_mouseover_x <= (m_select_x + m_selection_width)
                        && m_mouseover_y <= (m_select_y + m_selection_height))
                    {
                        Checkpoint();
                        m_dragging = true;
                        // The selection keeps its offset from the cursor cell while dragged.
                        m_select_drag_offset_x = m_mouseover_x - m_select_x;
                        m_select_drag_offset_y = m_mouseover_y - m_select_y;
                    }
                    else
                    {
                        // DropSelection checkpoints through UpdateBoxes while the selection is
                        // still floating, so undo returns it afloat.
                        DropSelection();
                    }
                }
            }
            else if (m_tool == FrameEditorTool.RectangleTool)
            {
                // The start cell is clamped to the margin bounds, as MouseMove clamps the cursor.
                m_select_x = Math.Max(Math.Min(m_mouseover_x, m_frame_data.FrameWidth - 1 + m_buffer_size), 0 - m_buffer_size);
                m_select_y = Math.Max(Math.Min(m_mouseover_y, m_frame_data.FrameHeight - 1 + m_buffer_size), 0 - m_buffer_size);

                m_selecting = true;
            }
            else if (m_tool == FrameEditorTool.EdgeTool)
            {
                if (m_edge_valid == true)
                {
                    // Stores where inside the edge the cursor grabbed it, so the edge moves by the
                    // cursor's change, not to the cursor's cell. The drag is checkpointed before it
                    // moves anything, so undo brings the edge back.
                    Checkpoint();
                    m_edge_drag_offset_x = m_mouseover_x - m_edge_start_x;
                    m_edge_drag_offset_y = m_mouseover_y - m_edge_start_y;
                    m_edge_moving = true;
                }
            }

            FrameEditorControl_MouseMove(sender, e);

            Capture = true;
        }

        /// <summary>
        /// Updates the hover state for the active tool, moves a dragged selection or edge, and
        /// invalidates only part of the control. left, top, right and bottom start as the screen
        /// corners of the old and new cursor cells, and each tool widens them to cover what it
        /// changed.
        /// </summary>
        void FrameEditorControl_MouseMove(object sender, MouseEventArgs e)
        {
            int scaled_pixel_size = magnification;

            int mouse_x = (e.X + HScroll.Value);
            int mouse_y = (e.Y + VScroll.Value);

            int old_over_x = m_mouseover_x;
            int old_over_y = m_mouseover_y;

            // Clamps the cursor cell into the grid and margin. With m_buffer_size 2 and FrameWidth
            // 16, x stays in -2..17.
            if (m_selecting)
            {
                m_mouseover_x = Math.Min(m_mouseover_x, m_frame_data.FrameWidth - 1 + m_buffer_size);
                m_mouseover_x = Math.Max(m_mouseover_x, 0 - m_buffer_size);
                m_mouseover_y = Math.Min(m_mouseover_y, m_frame_data.FrameHeight - 1 + m_buffer_size);
                m_mouseover_y = Math.Max(m_mouseover_y, 0 - m_buffer_size);
            }

            // Screen positions of the old and new cursor cells. Their union is the least area that
            // must be redrawn.
            int old_offset_x = old_over_x * scaled_pixel_size - HScroll.Value;
            int old_offset_y = old_over_y * scaled_pixel_size - VScroll.Value;

            int new_offset_x = m_mouseover_x * scaled_pixel_size - HScroll.Value;
            int new_offset_y = m_mouseover_y * scaled_pixel_size - VScroll.Value;

            int left = Math.Min(old_offset_x, new_offset_x);
            int top = Math.Min(old_offset_y, new_offset_y);
            int right = Math.Max(old_offset_x, new_offset_x);
            int bottom = Math.Max(old_offset_y, new_offset_y);

            if (m_tool == FrameEditorTool.PencilTool)
            {
                // The pencil may draw in the margin as well as in the frame. The upper bounds are
                // exclusive, so with FrameWidth 16 and margin 2, x runs -2..17.
                if (m_mouseover_x >= 0 - m_buffer_size
                    && m_mouseover_y >= 0 - m_buffer_size
                    && m_mouseover_x < m_frame_data.FrameWidth + m_buffer_size
                    && m_mouseover_y < m_frame_data.FrameHeight + m_buffer_size)
                {
                    m_valid_draw = true;
                }
                else
                {
                    m_valid_draw = false;
                }

                // Cells are recorded only while the left or right button is held. MouseUp decides
                // which value they get.
                if (e.Button == MouseButtons.Left
                    || e.Button == MouseButtons.Right)
                {
                    if (m_valid_draw)
                    {
                        Point p = new Point(m_mouseover_x, m_mouseover_y);

                        // IndexOf keeps each cell once, searching the whole list on every move.
                        if (m_draw_pixels.IndexOf(p) == -1)
                        {
                            m_draw_pixels.Add(p);
                        }
                    }
                }
            }
            else if (m_tool == FrameEditorTool.SelectTool
                || m_tool == FrameEditorTool.RectangleTool)
            {
                // The selection start cell is added so the whole drag rectangle or floating
                // selection is redrawn, not just the cursor cell. Each side is widened by one
                // cell.
                if (m_selecting || m_dragging || m_selection_valid)
                {
                    int select_offset_x = m_select_x * scaled_pixel_size - HScroll.Value;
                    int select_offset_y = m_select_y * scaled_pixel_size - VScroll.Value;

                    left = Math.Min(left, select_offset_x) - scaled_pixel_size;
                    top = Math.Min(top, select_offset_y) - scaled_pixel_size;
                    right = Math.Max(right, select_offset_x) + scaled_pixel_size;
                    bottom = Math.Max(bottom, select_offset_y) + scaled_pixel_size;
                }

                // Both corners of the moving selection are added before it moves. Example:
                // m_select_x 2, width 3, magnification 8 and scroll 0 give a far edge at (2+3+1)*8
                // = 48 px. The selection then follows the cursor cell at the offset taken on
                // MouseDown.
                if (m_dragging)
                {
                    int sel_x2 = (m_select_x + m_selection_width + 1) * scaled_pixel_size - HScroll.Value;
                    int sel_y2 = (m_select_y + m_selection_height + 1) * scaled_pixel_size - VScroll.Value;

                    left = Math.Min(left, sel_x2) - scaled_pixel_size;
                    top = Math.Min(top, sel_y2) - scaled_pixel_size;
                    right = Math.Max(right, sel_x2) + scaled_pixel_size;
                    bottom = Math.Max(bottom, sel_y2) + scaled_pixel_size;

                    m_select_x = m_mouseover_x - m_select_drag_offset_x;
                    m_select_y = m_mouseover_y - m_select_drag_offset_y;
                }
            }
            else if (m_tool == FrameEditorTool.EdgeTool)
            {
                // While no edge is being moved, the boundary nearest the cursor inside its cell is
                // looked up again on every move.
                if (m_edge_moving == false)
                {
                    // The cursor's position inside its cell, in screen pixels. It uses the
                    // scrolled mouse position, so it matches the cell grid.
                    // Kept positive in the margin left of and above the frame.
                    int edge_begin_offset_x = (mouse_x % scaled_pixel_size + scaled_pixel_size) % scaled_pixel_size;
                    int edge_begin_offset_y = (mouse_y % scaled_pixel_size + scaled_pixel_size) % scaled_pixel_size;

                    bool old_edge_valid = m_edge_valid;

                    FindValidEdge(edge_begin_offset_x, edge_begin_offset_y);

                    // The whole control is redrawn when an edge is shown or lost, since the edge
                    // line can run far from the cursor.
                    if (old_edge_valid != m_edge_valid || m_edge_valid)
                    {
                        Invalidate();
                    }
                }
                else
                {
                    // The edge's bounds are added before MoveEdge changes it and again after, with
                    // 4 px spare round each end, so both the old and the new line are redrawn.
                    int sx = m_edge_start_x * scaled_pixel_size - HScroll.Value;
                    int sy = m_edge_start_y * scaled_pixel_size - VScroll.Value;
                    left = Math.Min(left, sx - 4) - scaled_pixel_size;
                    top = Math.Min(top, sy - 4) - scaled_pixel_size;
                    right = Math.Max(right, sx + 4) + scaled_pixel_size;
                    bottom = Math.Max(bottom, sy + 4) + scaled_pixel_size;

                    int ex = (m_edge_start_x + m_edge_width + 1) * scaled_pixel_size - HScroll.Value;
                    int ey = (m_edge_start_y + m_edge_height + 1) * scaled_pixel_size - VScroll.Value;
                    left = Math.Min(left, ex - 4) - scaled_pixel_size;
                    top = Math.Min(top, ey - 4) - scaled_pixel_size;
                    right = Math.Max(right, ex + 4) + scaled_pixel_size;
                    bottom = Math.Max(bottom, ey + 4) + scaled_pixel_size;

                    // Cells between the grabbed cell's current place and the cursor. MoveEdge also
                    // moves m_edge_start, so the next move measures from there. Example: grabbed
                    // at start y 5 with drag offset 0, a cursor at y 3 gives -2, so a top edge
                    // grows two rows.
                    int offset_x = m_mouseover_x - (m_edge_start_x + m_edge_drag_offset_x);
                    int offset_y = m_mouseover_y - (m_edge_start_y + m_edge_drag_offset_y);

                    if (MoveEdge(offset_x, offset_y))
                    {
                        // Boxes are rebuilt on each step without a checkpoint; MouseDown took one
                        // when the drag began.
                        UpdateBoxes(false);
                    }

                    sx = m_edge_start_x * scaled_pixel_size - HScroll.Value;
                    sy = m_edge_start_y * scaled_pixel_size - VScroll.Value;
                    left = Math.Min(left, sx - 4) - scaled_pixel_size;
                    top = Math.Min(top, sy - 4) - scaled_pixel_size;
                    right = Math.Max(right, sx + 4) + scaled_pixel_size;
                    bottom = Math.Max(bottom, sy + 4) + scaled_pixel_size;

                    ex = (m_edge_start_x + m_edge_width + 1) * scaled_pixel_size - HScroll.Value;
                    ey = (m_edge_start_y + m_edge_height + 1) * scaled_pixel_size - VScroll.Value;
                    left = Math.Min(left, ex - 4) - scaled_pixel_size;
                    top = Math.Min(top, ey - 4) - scaled_pixel_size;
                    right = Math.Max(right, ex + 4) + scaled_pixel_size;
                    bottom = Math.Max(bottom, ey + 4) + scaled_pixel_size;
                }
            }

            // One more cell is added because right and bottom are the left and top corners of the
            // last cells.
            int width = right - left + scaled_pixel_size;
            int height = bottom - top + scaled_pixel_size;

            Rectangle r = new Rectangle(left,
                                        top,
                                        width,
                                        height);
            Invalidate(r);

            Focus();
        }

        /// <summary>
        /// Ends the gesture and applies it to the grid. For the rectangle and the pencil, the left
        /// button writes 1 and any other button writes 0, and UpdateBoxes then rebuilds with a
        /// checkpoint. Capture is released and the whole control redrawn.
        /// </summary>
        void FrameEditorControl_MouseUp(object sender, MouseEventArgs e)
        {
            byte value = (byte)(e.Button == MouseButtons.Left ? 1 : 0);

            if (m_tool == FrameEditorTool.RectangleTool)
            {
                // Corners are sorted, so dragging in any direction fills the same inclusive block.
                int start_x = Math.Min(m_select_x, m_mouseover_x);
                int start_y = Math.Min(m_select_y, m_mouseover_y);
                if (m_selecting)
                {
                    int end_x = Math.Max(m_select_x, m_mouseover_x);
                    int end_y = Math.Max(m_select_y, m_mouseover_y);

                    // Indexes the grid directly. The ends stay in range only because MouseDown
                    // clamps the start cell and MouseMove the cursor to the margin while
                    // m_selecting is set.
                    for (int i = start_x; i <= end_x; ++i)
                    {
                        for (int j = start_y; j <= end_y; ++j)
                        {
                            m_frame_data_byte_array[i + m_buffer_size, j + m_buffer_size] = value;
                        }
                    }
                    UpdateBoxes();
                }
                m_selecting = false;
            }
            else if (m_tool == FrameEditorTool.PencilTool)
            {
                // Every recorded cell gets the button's value, then the list is emptied for the
                // next press. UpdateBoxes runs even when no cell was recorded.
                foreach (Point p in m_draw_pixels)
                {
                    m_frame_data_byte_array[p.X + m_buffer_size, p.Y + m_buffer_size] = value;
                }
                UpdateBoxes();
                m_draw_pixels.Clear();
            }
            else if (m_tool == FrameEditorTool.SelectTool)
            {
                if (m_selecting)
                {
                    // Only a drag that moved off its start cell lifts a selection.
                    if (m_select_x != m_mouseover_x || m_select_y != m_mouseover_y)
                    {
                        // Corners are sorted and clamped to the grid and margin. Example: dragging
                        // from (4,1) to (2,3) gives top-left (2,1), far corner (4,3), and width
                        // and height 2, a 3 by 3 selection.
                        int final_x = Math.Min(m_select_x, m_mouseover_x);
                        int final_y = Math.Min(m_select_y, m_mouseover_y);

                        final_x = Math.Max(final_x, 0 - m_buffer_size);
                        final_y = Math.Max(final_y, 0 - m_buffer_size);

                        int end_x = Math.Max(m_select_x, m_mouseover_x);
                        int end_y = Math.Max(m_select_y, m_mouseover_y);

                        end_x = Math.Min(end_x, m_frame_data.FrameWidth + m_buffer_size - 1);
                        end_y = Math.Min(end_y, m_frame_data.FrameHeight + m_buffer_size - 1);

                        m_select_x = final_x;
                        m_select_y = final_y;

                        m_selection_width = end_x - m_select_x;
                        m_selection_height = end_y - m_select_y;

                        // FrameUtil.ClampBoxToFrame cuts each frame box to the selection. Each box
                        // that overlaps is stored relative to the selection's top-left.
                        m_floating_selection_boxes = new SpriteFrameDataBoxList();
                        foreach (SpriteFrameDataBox box in m_frame_box_list.Boxes)
                        {
                            SpriteFrameDataBox result;
                            if (FrameUtil.ClampBoxToFrame(box, out result, m_select_x, m_select_y, m_selection_width, m_selection_height))
                            {
                                result.StartX = result.StartX - m_select_x;
                                result.StartY = result.StartY - m_select_y;
                                result.EndX = result.EndX - m_select_x;
                                result.EndY = result.EndY - m_select_y;

                                m_floating_selection_boxes.Boxes.Add(result);
                            }
                        }

                        // The lifted cells are cleared from the grid, so until dropped they exist
                        // only in the floating list.
                        for (int i = 0; i <= m_selection_width; ++i)
                        {
                            for (int j = 0; j <= m_selection_height; ++j)
                            {
                                m_frame_data_byte_array[i + m_select_x + m_buffer_size,
                                                        j + m_select_y + m_buffer_size] = 0;
                            }
                        }

                        m_sprite_data.SetDataChanged();

                        // UpdateBoxes checkpoints while m_selection_valid is still false and
                        // m_frame_box_list still holds the uncut boxes, so undo puts the cells
                        // back with no floating selection.
                        UpdateBoxes();

                        m_selection_valid = true;
                        m_selecting = false;
                    }
                }

                if (m_dragging)
                {
                    m_dragging = false;
                }
            }
            else if (m_tool == FrameEditorTool.EdgeTool)
            {
                // An edge drag was checkpointed once, when it began.
                if (m_edge_moving == true)
                {
                    m_edge_moving = false;
                }
            }
            Capture = false;
            Invalidate();
        }

        /// <summary>
        /// Hides the pencil hover cell once the cursor leaves.
        /// </summary>
        void FrameEditorControl_MouseLeave(object sender, EventArgs e)
        {
            if (m_tool == FrameEditorTool.PencilTool)
            {
                m_valid_draw = false;
            }
            Invalidate();
        }

        /// <summary>
        /// Rebuilds m_frame_box_list from the grid, saves it and notifies. The checkpoint comes
        /// first because a snapshot stores the box list, not the grid. At that point the list still
        /// holds the boxes from before the edit, although the grid has already changed. Passing
        /// false skips the checkpoint.
        /// </summary>
        void UpdateBoxes(bool create_checkpoint = true)
        {
            if (create_checkpoint)
            {
                Checkpoint();
            }

            SpriteFrameDataBoxList list = new SpriteFrameDataBoxList();
            // The grid origin is -m_buffer_size, so the boxes come out in frame cells and may
            // reach into the margin.
            FrameUtil.ConvertByteArrayToBoxList(
                m_frame_data.FrameWidth + m_buffer_size * 2,
                m_frame_data.FrameHeight + m_buffer_size * 2,
                -m_buffer_size,
                -m_buffer_size,
                m_frame_data_byte_array,
                list);

            m_frame_box_list = list;
            SaveOut();

            if (m_data_changed_delegate != null)
            {
                m_data_changed_delegate();
            }
        }

        /// <summary>
        /// Reads a cell by frame coordinate. Anything outside the grid and margin reads as 0, so
        /// the edge search and MoveEdge treat the border as empty.
        /// </summary>
        byte GetFrameDataValue(int offset_x, int offset_y)
        {
            int data_x = offset_x + m_buffer_size;
            int data_y = offset_y + m_buffer_size;
            if (data_x < 0 || data_x >= m_frame_data.FrameWidth + m_buffer_size * 2)
            {
                return 0;
            }
            if (data_y < 0 || data_y >= m_frame_data.FrameHeight + m_buffer_size * 2)
            {
                return 0;
            }
            return m_frame_data_byte_array[data_x, data_y];
        }

        /// <summary>
        /// Same bounds as GetFrameDataValue: true only for cells inside the grid and margin.
        /// </summary>
        bool IsValidFramePosition(int offset_x, int offset_y)
        {
            int data_x = offset_x + m_buffer_size;
            int data_y = offset_y + m_buffer_size;
            if (data_x < 0 || data_x >= m_frame_data.FrameWidth + m_buffer_size * 2)
            {
                return false;
            }
            if (data_y < 0 || data_y >= m_frame_data.FrameHeight + m_buffer_size * 2)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Picks the boundary of filled cells nearest the cursor, then stretches it along its row
        /// or column. Each of eight tests looks at the cursor cell and one neighbour. A filled
        /// cursor cell gives its own side; an empty one gives the side of the filled neighbour that
        /// faces it. Distances are pixels from the cursor to that boundary within the cell, from
        /// the offsets MouseMove passes in.
        /// </summary>
        void FindValidEdge(int pixel_offset_x, int pixel_offset_y)
        {
            m_edge_valid = false;
            int best_distance = 1000;
            int best_direction = -1;
            int start_x = 0;
            int start_y = 0;

            if (GetFrameDataValue(m_mouseover_x, m_mouseover_y) == 1
                && GetFrameDataValue(m_mouseover_x, m_mouseover_y - 1) == 0)
            {
                best_distance = pixel_offset_y;
                best_direction = 0;

                start_x = m_mouseover_x;
                start_y = m_mouseover_y;
            }
            // This second top test replaces the first without comparing distances. The two cannot
            // both hold, as the cursor cell is either 1 or 0.
            if (GetFrameDataValue(m_mouseover_x, m_mouseover_y) == 0
                && GetFrameDataValue(m_mouseover_x, m_mouseover_y + 1) == 1)
            {
                best_distance = magnification - pixel_offset_y;
                best_direction = 0;

                start_x = m_mouseover_x;
                start_y = m_mouseover_y + 1;
            }

            // Later tests win only with a strictly smaller distance, so ties keep the earlier side
            // in the order top, bottom, left, right. Example: at magnification 8, a cursor 1 px
            // from the left and 6 px down, in a filled cell with empty cells above and to the
            // left, gives top 6 and left 1. The left edge is chosen.
            if (GetFrameDataValue(m_mouseover_x, m_mouseover_y) == 1
                && GetFrameDataValue(m_mouseover_x, m_mouseover_y + 1) == 0)
            {
                int north_distance = magnification - pixel_offset_y;
                if (north_distance < best_distance)
                {
                    best_direction = 1;
                    best_distance = north_distance;
                    start_x = m_mouseover_x;
                    start_y = m_mouseover_y;
                }
            }
            if (GetFrameDataValue(m_mouseover_x, m_mouseover_y) == 0
                && GetFrameDataValue(m_mouseover_x, m_mouseover_y - 1) == 1)
            {
                int south_distance = pixel_offset_y;
                if (south_distance < best_distance)
                {
                    best_direction = 1;
                    best_distance = south_distance;
                    start_x = m_mouseover_x;
                    start_y = m_mouseover_y - 1;
                }
            }

            if (GetFrameDataValue(m_mouseover_x, m_mouseover_y) == 1
                && GetFrameDataValue(m_mouseover_x - 1, m_mouseover_y) == 0)
            {
                int west_distance = pixel_offset_x;
                if (west_distance < best_distance)
                {
                    best_direction = 2;
                    best_distance = west_distance;
                    start_x = m_mouseover_x;
                    start_y = m_mouseover_y;
                }
            }
            if (GetFrameDataValue(m_mouseover_x, m_mouseover_y) == 0
                && GetFrameDataValue(m_mouseover_x + 1, m_mouseover_y) == 1)
            {
                int east_distance = magnification - pixel_offset_x;
                if (east_distance < best_distance)
                {
                    best_direction = 2;
                    best_distance = east_distance;
                    start_x = m_mouseover_x + 1;
                    start_y = m_mouseover_y;
                }
            }

            if (GetFrameDataValue(m_mouseover_x, m_mouseover_y) == 1
                && GetFrameDataValue(m_mouseover_x + 1, m_mouseover_y) == 0)
            {
                int east_distance = magnification - pixel_offset_x;
                if (east_distance < best_distance)
                {
                    best_direction = 3;
                    best_distance = east_distance;
                    start_x = m_mouseover_x;
                    start_y = m_mouseover_y;
                }
            }
            if (GetFrameDataValue(m_mouseover_x, m_mouseover_y) == 0
                && GetFrameDataValue(m_mouseover_x - 1, m_mouseover_y) == 1)
            {
                int west_distance = pixel_offset_x;
                if (west_distance < best_distance)
                {
                    best_direction = 3;
                    best_distance = west_distance;
                    start_x = m_mouseover_x - 1;
                    start_y = m_mouseover_y;
                }
            }

            // The edge grows from the chosen cell both ways while the next cell is filled and its
            // neighbour across the edge is empty. Example: a top edge found at (5,3), in a filled
            // row x 3..7 with row 2 empty, starts at x 3 with width 5.
            if (best_direction != -1)
            {
                m_edge_valid = true;
                m_edge_direction = best_direction;

                m_edge_start_x = start_x;
                m_edge_start_y = start_y;

                m_edge_width = 0;
                m_edge_height = 0;

                if (best_direction == 0)
                {
                    m_edge_width++;
                    while (GetFrameDataValue(m_edge_start_x - 1, m_edge_start_y) == 1
                        && GetFrameDataValue(m_edge_start_x - 1, m_edge_start_y - 1) == 0)
                    {
                        m_edge_start_x--;
                        m_edge_width++;
                    }

                    while (GetFrameDataValue(m_edge_start_x + m_edge_width, m_edge_start_y) == 1
                        && GetFrameDataValue(m_edge_start_x + m_edge_width, m_edge_start_y - 1) == 0)
                    {
                        m_edge_width++;
                    }
                }
                else if (best_direction == 1)
                {
                    m_edge_width++;
                    while (GetFrameDataValue(m_edge_start_x - 1, m_edge_start_y) == 1
                        && GetFrameDataValue(m_edge_start_x - 1, m_edge_start_y + 1) == 0)
                    {
                        m_edge_start_x--;
                        m_edge_width++;
                    }

                    while (GetFrameDataValue(m_edge_start_x + m_edge_width, m_edge_start_y) == 1
                        && GetFrameDataValue(m_edge_start_x + m_edge_width, m_edge_start_y + 1) == 0)
                    {
                        m_edge_width++;
                    }
                }
                else if (best_direction == 2)
                {
                    m_edge_height++;
                    while (GetFrameDataValue(m_edge_start_x, m_edge_start_y - 1) == 1
                        && GetFrameDataValue(m_edge_start_x - 1, m_edge_start_y - 1) == 0)
                    {
                        m_edge_start_y--;
                        m_edge_height++;
                    }
                    while (GetFrameDataValue(m_edge_start_x, m_edge_start_y + m_edge_height) == 1
                        && GetFrameDataValue(m_edge_start_x - 1, m_edge_start_y + m_edge_height) == 0)
                    {
                        m_edge_height++;
                    }
                }
                else if (best_direction == 3)
                {
                    m_edge_height++;
                    while (GetFrameDataValue(m_edge_start_x, m_edge_start_y - 1) == 1
                        && GetFrameDataValue(m_edge_start_x + 1, m_edge_start_y - 1) == 0)
                    {
                        m_edge_start_y--;
                        m_edge_height++;
                    }
                    while (GetFrameDataValue(m_edge_start_x, m_edge_start_y + m_edge_height) == 1
                        && GetFrameDataValue(m_edge_start_x + 1, m_edge_start_y + m_edge_height) == 0)
                    {
                        m_edge_height++;
                    }
                }
            }
        }

        /// <summary>
        /// Moves the found edge by offset cells along its normal, one row or column per step.
        /// Growing fills the next row or column outward; shrinking clears the edge's own row or
        /// column. Growth needs the next row or column inside the grid and empty along the edge.
        /// Shrinking needs the one behind filled, so the edge never passes through the shape. It
        /// stops at the first blocked step, updates m_edge_start as it goes, and returns whether
        /// any step was made.
        /// </summary>
        bool MoveEdge(int offset_x, int offset_y)
        {
            // Marks the sprite changed on every call, moved or not.
            m_sprite_data.SetDataChanged();

            bool value = false;
            if (m_edge_direction == 0)
            {
                // For a top edge, a negative offset grows upward and any other offset shrinks
                // downward. Zero runs no steps.
                if (offset_y < 0)
                {
                    while (offset_y != 0)
                    {
                        // The row above must be in range. Checking the first cell is enough, since
                        // only the row changes.
                        if (IsValidFramePosition(
                            m_edge_start_x, m_edge_start_y - 1) == false)
                        {
                            return value;
                        }
                        for (int i = 0; i < m_edge_width; ++i)
                        {
                            if (GetFrameDataValue(m_edge_start_x + i, m_edge_start_y - 1) != 0)
                            {
                                return value;
                            }
                        }
                        for (int i = 0; i < m_edge_width; ++i)
                        {
                            m_frame_data_byte_array[
                                m_edge_start_x + i + m_buffer_size,
                                m_edge_start_y + m_buffer_size - 1] = 1;
                        }
                        offset_y++;
                        m_edge_start_y--;
                        value = true;
                    }
                }
                else
                {
                    while (offset_y != 0)
                    {
                        // Shrinking needs the row below filled. Out-of-range cells read as 0, so
                        // this also stops at the grid border.
                        for (int i = 0; i < m_edge_width; ++i)
                        {
                            if (GetFrameDataValue(m_edge_start_x + i, m_edge_start_y + 1) != 1)
                            {
                                return value;
                            }
                        }
                        for (int i = 0; i < m_edge_width; ++i)
                        {
                            m_frame_data_byte_array[
                                m_edge_start_x + i + m_buffer_size,
                                m_edge_start_y + m_buffer_size] = 0;
                        }
                        offset_y--;
                        m_edge_start_y++;
                        value = true;
                    }
                }
            }
            // Bottom edge: a negative offset clears the edge row and moves up, a positive one
            // fills the row below.
            if (m_edge_direction == 1)
            {
                if (offset_y < 0)
                {
                    while (offset_y != 0)
                    {
                        for (int i = 0; i < m_edge_width; ++i)
                        {
                            if (GetFrameDataValue(m_edge_start_x + i, m_edge_start_y - 1) != 1)
                            {
                                return value;
                            }
                        }
                        for (int i = 0; i < m_edge_width; ++i)
                        {
                            m_frame_data_byte_array[
                                m_edge_start_x + i + m_buffer_size,
                                m_edge_start_y + m_buffer_size] = 0;
                        }
                        offset_y++;
                        m_edge_start_y--;
                        value = true;
                    }
                }
                else
                {
                    while (offset_y != 0)
                    {
                        if (IsValidFramePosition(
                            m_edge_start_x, m_edge_start_y + 1) == false)
                        {
                            return value;
                        }
                        for (int i = 0; i < m_edge_width; ++i)
                        {
                            if (GetFrameDataValue(m_edge_start_x + i, m_edge_start_y + 1) != 0)
                            {
                                return value;
                            }
                        }
                        for (int i = 0; i < m_edge_width; ++i)
                        {
                            m_frame_data_byte_array[
                                m_edge_start_x + i + m_buffer_size,
                                m_edge_start_y + m_buffer_size + 1] = 1;
                        }
                        offset_y--;
                        m_edge_start_y++;
                        value = true;
                    }
                }
            }
            // Left edge: a negative offset grows left, a positive one clears the edge column and
            // moves right.
            if (m_edge_direction == 2)
            {
                if (offset_x < 0)
                {
                    while (offset_x != 0)
                    {
                        if (IsValidFramePosition(
                            m_edge_start_x - 1, m_edge_start_y) == false)
                        {
                            return value;
                        }
                        for (int i = 0; i < m_edge_height; ++i)
                        {
                            if (GetFrameDataValue(m_edge_start_x - 1, m_edge_start_y + i) != 0)
                            {
                                return value;
                            }
                        }
                        for (int i = 0; i < m_edge_height; ++i)
                        {
                            m_frame_data_byte_array[
                                m_edge_start_x + m_buffer_size - 1,
                                m_edge_start_y + i + m_buffer_size] = 1;
                        }
                        offset_x++;
                        m_edge_start_x--;
                        value = true;
                    }
                }
                else
                {
                    while (offset_x != 0)
                    {
                        for (int i = 0; i < m_edge_height; ++i)
                        {
                            if (GetFrameDataValue(m_edge_start_x + 1, m_edge_start_y + i) != 1)
                            {
                                return value;
                            }
                        }
                        for (int i = 0; i < m_edge_height; ++i)
                        {
                            m_frame_data_byte_array[
                                m_edge_start_x + m_buffer_size,
                                m_edge_start_y + i + m_buffer_size] = 0;
                        }
                        offset_x--;
                        m_edge_start_x++;
                        value = true;
                    }
                }
            }
            // Right edge: a negative offset clears the edge column and moves left, a positive one
            // grows right.
            if (m_edge_direction == 3)
            {
                if (offset_x < 0)
                {
                    while (offset_x != 0)
                    {
                        for (int i = 0; i < m_edge_height; ++i)
                        {
                            if (GetFrameDataValue(m_edge_start_x - 1, m_edge_start_y + i) != 1)
                            {
                                return value;
                            }
                        }
                        for (int i = 0; i < m_edge_height; ++i)
                        {
                            m_frame_data_byte_array[
                                m_edge_start_x + m_buffer_size,
                                m_edge_start_y + i + m_buffer_size] = 0;
                        }
                        offset_x++;
                        m_edge_start_x--;
                        value = true;
                    }
                }
                else
                {
                    while (offset_x != 0)
                    {
                        if (IsValidFramePosition(
                            m_edge_start_x + 1, m_edge_start_y) == false)
                        {
                            return value;
                        }
                        for (int i = 0; i < m_edge_height; ++i)
                        {
                            if (GetFrameDataValue(m_edge_start_x + 1, m_edge_start_y + i) != 0)
                            {
                                return value;
                            }
                        }
                        for (int i = 0; i < m_edge_height; ++i)
                        {
                            m_frame_data_byte_array[
                                m_edge_start_x + m_buffer_size + 1,
                                m_edge_start_y + i + m_buffer_size] = 1;
                        }
                        offset_x--;
                        m_edge_start_x++;
                        value = true;
                    }
                }
            }
            return value;
        }

        /// <summary>
        /// Puts the floating selection on the clipboard as JSON text, tagged with the Type string
        /// that PasteSelection checks. Width and Height go out as the span minus one. Any failure
        /// is shown in a message box, not thrown.
        /// </summary>
        public void CopySelection()
        {
            if (m_selection_valid == false)
            {
                return;
            }

            FrameEditorControlSelectionMetadata metadata = new FrameEditorControlSelectionMetadata();

            metadata.Type = "FrameEditorMetadata";
            metadata.Width = m_selection_width;
            metadata.Height = m_selection_height;
            metadata.BoxList.Boxes = m_floating_selection_boxes.Boxes;
            try
            {
                LitJson.JsonWriter writer = new LitJson.JsonWriter();
                LitJson.JsonMapper.ToJson(metadata, writer);
                string output = writer.ToString();
                System.Windows.Forms.Clipboard.SetDataObject(output);
            }
            catch (Exception e)
            {
                MessageBox.Show("Error during copy: " + e.ToString());
            }
        }

        /// <summary>
        /// Copies, then drops the floating selection without writing it back. Its cells were
        /// cleared from the grid when it was lifted, so they are gone. No checkpoint is taken here.
        /// </summary>
        public void CutSelection()
        {
            CopySelection();
            m_selection_valid = false;
            m_floating_selection_boxes = null;
            Invalidate();
        }

        /// <summary>
        /// Reads clipboard text and parses it as selection metadata. If the tag matches and both
        /// sizes are positive, it becomes the floating selection. An existing floating selection is
        /// committed first. Parse failures are shown in a message box.
        /// </summary>
        public void PasteSelection()
        {
            System.Windows.Forms.IDataObject data = System.Windows.Forms.Clipboard.GetDataObject();
            if (data.GetDataPresent(DataFormats.Text))
            {
                string input = (string)data.GetData(DataFormats.Text);
                try
                {
                    FrameEditorControlSelectionMetadata metadata =
                        LitJson.JsonMapper.ToObject<FrameEditorControlSelectionMetadata>(input);

                    if (metadata.Type == "FrameEditorMetadata" && metadata.Width > 0
                        && metadata.Height > 0
                        && metadata.BoxList != null)
                    {
                        if (m_selection_valid == true)
                        {
                            DropSelection();
                        }

                        // Centres the selection on the frame by integer division: FrameWidth 32
                        // and Width 9 give 16 - 4 = 12.
                        m_select_x = m_frame_data.FrameWidth / 2 - metadata.Width / 2;
                        m_select_y = m_frame_data.FrameHeight / 2 - metadata.Height / 2;
                        m_selection_width = metadata.Width;
                        m_selection_height = metadata.Height;

                        m_floating_selection_boxes = metadata.BoxList;

                        m_selection_valid = true;
                        Invalidate();
                    }
                }
                catch (Exception e)
                {
                    MessageBox.Show("Error during copy: " + e.ToString());
                }
            }
        }

        /// <summary>
        /// Writes the floating boxes into the grid at the selection's offset and rebuilds. Cells
        /// outside the frame proper, 0..FrameWidth-1 and 0..FrameHeight-1, are skipped, so nothing
        /// lands in the margin. UpdateBoxes checkpoints while the selection still floats, so undo
        /// brings it back afloat.
        /// </summary>
        void DropSelection()
        {
            if (m_selection_valid == true)
            {
                foreach (SpriteFrameDataBox box in m_floating_selection_boxes.Boxes)
                {
                    for (int x = box.StartX; x <= box.EndX; ++x)
                    {
                        for (int y = box.StartY; y <= box.EndY; ++y)
                        {
                            int dest_x = x + m_select_x;
                            int dest_y = y + m_select_y;

                            if (dest_x < 0 || dest_y < 0)
                            {
                                continue;
                            }

                            if (dest_x >= m_frame_data.FrameWidth || dest_y >= m_frame_data.FrameHeight)
                            {
                                continue;
                            }

                            m_frame_data_byte_array[m_buffer_size + dest_x, m_buffer_size + dest_y] = 1;
                        }
                    }
                }
                m_sprite_data.SetDataChanged();
                UpdateBoxes();

                m_floating_selection_boxes = null;
                m_selection_valid = false;
            }
            // Redraws even when there was nothing to drop.
            Invalidate();
        }

        /// <summary>
        /// Discards the selection and any drag without touching the grid or taking a checkpoint. A
        /// lifted selection's cells were already cleared.
        /// </summary>
        public void DeleteSelection()
        {
            m_floating_selection_boxes = null;
            m_selection_valid = false;
            m_dragging = false;
            m_selecting = false;

            Invalidate();
        }

        /// <summary>
        /// Copies every box from each metadata list of m_type for the current frame, then fills a
        /// fresh grid from them. The copies keep edits here out of the saved data until SaveOut. A
        /// frame without metadata gets an empty list and grid.
        /// </summary>
        private void LoadFrame()
        {
            m_frame_box_list = new SpriteFrameDataBoxList();

            SpriteFrameMetaData frame_meta_data;
            if (m_sprite_data.SpriteSave.FrameMetaData.TryGetValue(m_frame_data.FrameHash, out frame_meta_data))
            {
                foreach (SpriteFrameDataBoxList box_list in frame_meta_data.BoxLists)
                {
                    if (box_list.Type == m_type)
                    {
                        foreach (SpriteFrameDataBox box in box_list.Boxes)
                        {
                            SpriteFrameDataBox copy = new SpriteFrameDataBox();

                            copy.StartX = box.StartX;
                            copy.StartY = box.StartY;
                            copy.EndX = box.EndX;
                            copy.EndY = box.EndY;

                            m_frame_box_list.Boxes.Add(copy);
                        }
                    }
                }
            }

            // The grid is the frame plus m_buffer_size cells on each side: FrameWidth 16 and
            // margin 2 give 20 columns.
            m_frame_data_byte_array = new byte[
                m_frame_data.FrameWidth + m_buffer_size * 2,
                m_frame_data.FrameHeight + m_buffer_size * 2];

            FrameUtil.ConvertBoxListToByteAttray(
                m_frame_data.FrameWidth + m_buffer_size * 2,
                m_frame_data.FrameHeight + m_buffer_size * 2,
                -m_buffer_size,
                -m_buffer_size,
                m_frame_data_byte_array,
                m_frame_box_list);
        }

        /// <summary>
        /// Switches to another frame. A floating selection is dropped into the old frame, which
        /// checkpoints through UpdateBoxes and saves before m_frame_data changes; otherwise a
        /// checkpoint is taken directly. Either way the snapshot carries the old frame hash, so
        /// undo can return to it. Does nothing before Init.
        /// </summary>
        public void ChangeFrame(FrameData frame_data)
        {
            if (m_frame_data == null)
            {
                return;
            }

            if (m_selection_valid == true)
            {
                DropSelection();
            }
            else
            {
                Checkpoint();
            }

            m_frame_data = frame_data;

            LoadFrame();
            Invalidate();
        }

        /// <summary>
        /// Snapshot of the frame hash, box list, floating selection and its geometry. It holds the
        /// box list, not the grid, so restoring rebuilds the grid.
        /// </summary>
        FrameEditorControlStateMetadata FillInCheckpointData()
        {
            FrameEditorControlStateMetadata metadata = new FrameEditorControlStateMetadata();

            metadata.FrameHash = m_frame_data.FrameHash;
            metadata.BoxList = m_frame_box_list;
            metadata.SelectionBoxList = m_floating_selection_boxes;
            metadata.SelectionValid = m_selection_valid;
            metadata.SelectionX = m_select_x;
            metadata.SelectionY = m_select_y;
            metadata.SelectionWidth = m_selection_width;
            metadata.SelectionHeight = m_selection_height;

            return metadata;
        }

        /// <summary>
        /// Applies a snapshot. If the snapshot belongs to another frame, m_change_frame is asked to
        /// switch, and the state is applied only when the hash then matches. m_disable_checkpoint
        /// makes any Checkpoint reached meanwhile, including through the switch, return at once.
        /// </summary>
        void RestoreCheckpointData(FrameEditorControlStateMetadata state)
        {
            m_disable_checkpoint = true;
            if (m_frame_data.FrameHash != state.FrameHash)
            {
                if (m_change_frame != null)
                {
                    m_change_frame(state.FrameHash);
                }
            }

            if (m_frame_data.FrameHash == state.FrameHash)
            {
                m_frame_box_list = state.BoxList;
                m_floating_selection_boxes = state.SelectionBoxList;
                m_selection_valid = state.SelectionValid;
                m_select_x = state.SelectionX;
                m_select_y = state.SelectionY;
                m_selection_width = state.SelectionWidth;
                m_selection_height = state.SelectionHeight;

                // The grid is rebuilt from the restored box list, then saved and reported as for
                // any edit.
                m_frame_data_byte_array = new byte[
                    m_frame_data.FrameWidth + m_buffer_size * 2,
                    m_frame_data.FrameHeight + m_buffer_size * 2];

                FrameUtil.ConvertBoxListToByteAttray(
                    m_frame_data.FrameWidth + m_buffer_size * 2,
                    m_frame_data.FrameHeight + m_buffer_size * 2,
                    -m_buffer_size,
                    -m_buffer_size,
                    m_frame_data_byte_array,
                    m_frame_box_list);

                SaveOut();

                if (m_data_changed_delegate != null)
                {
                    m_data_changed_delegate();
                }

                Invalidate();
            }
            m_disable_checkpoint = false;
        }

        /// <summary>
        /// Records the current state for undo and empties redo, since a new edit ends the redo
        /// path. Returns at once while a snapshot is being restored.
        /// </summary>
        public void Checkpoint()
        {
            if (m_disable_checkpoint)
            {
                return;
            }

            FillInCheckpointData();

            FrameEditorControlStateMetadata metadata = FillInCheckpointData();
            m_undo_states.Push(metadata);
            m_redo_states.Clear();
        }

        /// <summary>
        /// Saves the current state to redo, then restores the newest undo snapshot. Does nothing
        /// when undo is empty.
        /// </summary>
        public void UndoCheckpoint()
        {
            if (m_undo_states.Count == 0)
            {
                return;
            }

            FrameEditorControlStateMetadata redo_state = FillInCheckpointData();
            m_redo_states.Push(redo_state);

            FrameEditorControlStateMetadata undo_state = m_undo_states.Pop();
            RestoreCheckpointData(undo_state);
        }

        /// <summary>
        /// Mirror of UndoCheckpoint: the current state goes to undo, and the newest redo snapshot
        /// is restored.
        /// </summary>
        public void RedoCheckpoint()
        {
            if (m_redo_states.Count == 0)
            {
                return;
            }

            FrameEditorControlStateMetadata undo_state = FillInCheckpointData();
            m_undo_states.Push(undo_state);

            FrameEditorControlStateMetadata redo_state = m_redo_states.Pop();
            RestoreCheckpointData(redo_state);
        }

        /// <summary>
        /// Clears every box and any floating selection for this frame and saves the empty list. The
        /// checkpoint comes first, so undo restores both. Rebuilding the grid from the empty list
        /// leaves every cell 0.
        /// </summary>
        public void DeleteCurrent()
        {
            Checkpoint();

            m_frame_box_list = new Sprite.SpriteFrameDataBoxList();
            m_floating_selection_boxes = null;
            m_selection_valid = false;

            m_frame_data_byte_array = new byte[
                    m_frame_data.FrameWidth + m_buffer_size * 2,
                    m_frame_data.FrameHeight + m_buffer_size * 2];

            FrameUtil.ConvertBoxListToByteAttray(
                m_frame_data.FrameWidth + m_buffer_size * 2,
                m_frame_data.FrameHeight + m_buffer_size * 2,
                -m_buffer_size,
                -m_buffer_size,
                m_frame_data_byte_array,
                m_frame_box_list);

            m_sprite_data.SetDataChanged();

            SaveOut();

            if (m_data_changed_delegate != null)
            {
                m_data_changed_delegate();
            }

            Invalidate();
        }

        /// <summary>
        /// Replaces this frame's boxes with copies from the previous frame's first box list of the
        /// same type. A PrevFrameHash of 0 is taken as no previous frame. The checkpoint comes only
        /// after the checks pass, so a refused copy leaves undo as it was. If the previous frame
        /// has no metadata, nothing happens and no message is shown.
        /// </summary>
        public void CopyFromPreviuosFrame()
        {
            if (m_frame_data.PrevFrameHash == 0)
            {
                MessageBox.Show("There is no previous frame");
                return;
            }

            SpriteFrameMetaData prev_frame_data;
            if (m_sprite_data.SpriteSave.FrameMetaData.TryGetValue(m_frame_data.PrevFrameHash, out prev_frame_data))
            {
                SpriteFrameDataBoxList prev_frame_box_list = null;
                foreach (SpriteFrameDataBoxList box_list in prev_frame_data.BoxLists)
                {
                    if (box_list.Type == m_type)
                    {
                        prev_frame_box_list = box_list;
                        break;
                    }
                }

                if (prev_frame_box_list == null || prev_frame_box_list.Boxes.Count == 0)
                {
                    MessageBox.Show("There is no previous frame data");
                    return;
                }

                Checkpoint();

                SpriteFrameDataBoxList box_list_copy = new SpriteFrameDataBoxList();
                box_list_copy.Type = m_type;
                foreach (SpriteFrameDataBox box in prev_frame_box_list.Boxes)
                {
                    SpriteFrameDataBox copy = new SpriteFrameDataBox();

                    copy.StartX = box.StartX;
                    copy.StartY = box.StartY;
                    copy.EndX = box.EndX;
                    copy.EndY = box.EndY;

                    box_list_copy.Boxes.Add(copy);
                }

                m_frame_box_list = box_list_copy;

                m_frame_data_byte_array = new byte[
                    m_frame_data.FrameWidth + m_buffer_size * 2,
                    m_frame_data.FrameHeight + m_buffer_size * 2];

                FrameUtil.ConvertBoxListToByteAttray(
                    m_frame_data.FrameWidth + m_buffer_size * 2,
                    m_frame_data.FrameHeight + m_buffer_size * 2,
                    -m_buffer_size,
                    -m_buffer_size,
                    m_frame_data_byte_array,
                    m_frame_box_list);

                m_sprite_data.SetDataChanged();

                SaveOut();

                if (m_data_changed_delegate != null)
                {
                    m_data_changed_delegate();
                }

                Invalidate();
            }
        }

        /// <summary>
        /// Writes copies of the current boxes into the sprite's metadata for this frame. They
        /// replace the Boxes of the first list of m_type, or go in as a new list, or go into a new
        /// frame entry. Copies keep the saved boxes apart from m_frame_box_list, which snapshots
        /// may hold. SetDataChanged is called here only when a new frame entry is made.
        /// </summary>
        public void SaveOut()
        {
            SpriteFrameDataBoxList save_out_collision_list = new SpriteFrameDataBoxList();
            save_out_collision_list.Type = m_type;
            foreach (SpriteFrameDataBox box in m_frame_box_list.Boxes)
            {
                SpriteFrameDataBox copy = new SpriteFrameDataBox();

                copy.StartX = box.StartX;
                copy.StartY = box.StartY;
                copy.EndX = box.EndX;
                copy.EndY = box.EndY;

                save_out_collision_list.Boxes.Add(copy);
            }

            SpriteFrameMetaData frame_meta_data;
            if (m_sprite_data.SpriteSave.FrameMetaData.TryGetValue(m_frame_data.FrameHash, out frame_meta_data))
            {
                foreach (SpriteFrameDataBoxList box_list in frame_meta_data.BoxLists)
                {
                    if (box_list.Type == m_type)
                    {
                        // Only the first list of m_type is updated.
                        box_list.Boxes = save_out_collision_list.Boxes;
                        return;
                    }
                }
                frame_meta_data.BoxLists.Add(save_out_collision_list);
            }
            else
            {
                frame_meta_data = new SpriteFrameMetaData();
                frame_meta_data.BoxLists.Add(save_out_collision_list);
                m_sprite_data.SpriteSave.FrameMetaData.Add(m_frame_data.FrameHash, frame_meta_data);

                m_sprite_data.SetDataChanged();
            }
        }
    }
}
