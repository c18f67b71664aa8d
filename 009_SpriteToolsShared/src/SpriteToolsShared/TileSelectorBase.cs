/*
 * A scrollable Windows Forms control that cuts each texture of a sprite description into
 * tile-sized frames and shows them as wrapped rows, with mirrored, rotated and animated variants,
 * hover and selection overlays. LoadBitmaps is the entry point: it rebuilds m_frames, sets up file
 * watchers whose change events call it again, and ends by running the size handler, which rebuilds
 * the row layout and the scroll range. Paint and the mouse hit test both read that row layout.
 * Mouse moves record the hovered tile in m_mouseover, and clicks hand it to the virtual
 * SelectTile, which derived classes override together with IsTileSelected. The Load handler
 * creates the pens and brushes Paint uses and starts a 17 ms timer that steps the animations and
 * triggers a new layout.
 */
namespace SpriteToolsShared
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.IO;
    using System.Windows.Forms;
    using Sprite;

    /// <summary>
    /// Identifies one tile for hover and selection: either by frame hash or by animation index,
    /// always together with its render flags.
    /// </summary>
    public struct TileSelectionData
    {
        /// <summary>
        /// Zero means no frame.
        /// </summary>
        public long FrameHash;
        public byte FrameFlags;
        /// <summary>
        /// invalid_anim (-2) means the tile is not an animation.
        /// </summary>
        public int AnimIndex;

        public void Clear()
        {
            FrameHash = 0;
            FrameFlags = 0;
            // A default struct has AnimIndex 0, which would look like animation 0, so the empty
            // state must set -2 explicitly.
            AnimIndex = -2;
        }

        /// <summary>
        /// An overload rather than an override of object.Equals. The check is one-sided: the hash
        /// only counts when this instance's hash is nonzero, and the index only when this
        /// instance's index is 0 or more. For example, a plain tile with hash H matches an
        /// animation tile whose current frame hash is also H, as long as the flags agree.
        /// </summary>
        public bool Equals(TileSelectionData rhs)
        {
            return ((FrameHash != 0 && FrameHash == rhs.FrameHash) || (AnimIndex >= 0 && AnimIndex == rhs.AnimIndex)) && FrameFlags == rhs.FrameFlags;
        }
    }

    public partial class TileSelectorBase : UserControl
    {
        /// <summary>
        /// Selection data uses -2 for "no animation", while FrameData uses -1; Paint and MouseMove
        /// turn -1 into this value before comparing.
        /// </summary>
        protected const int invalid_anim = -2;

        /// <summary>
        /// One wrapped row of the layout. Frames and Positions are parallel lists, and positions
        /// are in unscrolled content coordinates.
        /// </summary>
        private class AnimFrameSelectorLine
        {
            public int YPos;
            public int Height;
            public List<FrameData> Frames = new List<FrameData>();
            public List<Point> Positions = new List<Point>();
        }

        /// <summary>
        /// One drawable cell. FrameX/FrameY and TileWidth/TileHeight give the source rectangle in
        /// Bitmap. FrameWidth/FrameHeight give the on-screen cell, swapped when rotated. AnimIndex
        /// is -1 for plain tiles, otherwise an index into the sprite's Anims, with AnimFrame and
        /// AnimDelay as playback counters.
        /// </summary>
        protected struct FrameData
        {
            public Bitmap Bitmap;
            public long FrameHash;
            public byte FrameFlags;
            public int FrameIndex;
            public int FrameX;
            public int FrameY;
            public int TileWidth;
            public int TileHeight;
            public int FrameWidth;
            public int FrameHeight;
            public int AnimIndex;
            public int AnimFrame;
            public int AnimDelay;
        }

        /// <summary>
        /// One entry is added per texture that loads; a failed load appends null, so consumers must
        /// skip nulls.
        /// </summary>
        private List<Bitmap> m_bitmaps = new List<Bitmap>();
        /// <summary>
        /// Watches the description file, if a path was given, plus every texture that loaded.
        /// </summary>
        private List<FileSystemWatcher> m_watchers = new List<FileSystemWatcher>();
        private Pen m_border_pen;
        private Brush m_mouseover_brush;
        private Brush m_selected_brush;
        private Brush m_mouse_and_selected_brush;
        /// <summary>
        /// Plain and flag-variant frames in texture order, followed by animation copies appended at
        /// the end of LoadBitmaps.
        /// </summary>
        private List<FrameData> m_frames = new List<FrameData>();
        /// <summary>
        /// Replaced as a whole by UpdateContentDimensions; Paint and GetSelectedFrame only read it.
        /// </summary>
        private List<AnimFrameSelectorLine> m_frame_lines = new List<AnimFrameSelectorLine>();
        private SpriteData m_sprite_data;
        private Timer m_timer;
        /// <summary>
        /// These three remember the last LoadBitmaps arguments so AssetFileChanged can repeat the
        /// load.
        /// </summary>
        private bool m_last_load_anims;
        private bool m_last_load_rotations;
        private string m_last_file_name;
        private int m_content_height;
        /// <summary>
        /// True when m_mouseover_rect holds the on-screen rectangle of a hovered frame that must be
        /// repainted when the hover moves.
        /// </summary>
        private bool m_prev_mouseover_rect;
        /// <summary>
        /// In control coordinates, already offset by the scroll value at the time of the hover.
        /// </summary>
        private Rectangle m_mouseover_rect;
        private TileSelectionData m_mouseover;

        //-----------------------------------------------------------------------------
        //  TileSelectorBase()
        //    Constructor
        //-----------------------------------------------------------------------------
        public TileSelectorBase()
        {
            // Creates the scroll bar and connects the paint, mouse, size and load handlers.
            InitializeComponent();
        }

        //-----------------------------------------------------------------------------
        //  ~TileSelectorBase()
        //    Destructor
        //-----------------------------------------------------------------------------
        ~TileSelectorBase()
        {
            // Null-conditional disposal, because these objects only exist once the Load handler
            // has run.
            m_border_pen?.Dispose();
            m_mouseover_brush?.Dispose();
            m_selected_brush?.Dispose();
            m_mouse_and_selected_brush?.Dispose();
            if( m_bitmaps != null )
            {
                foreach( Bitmap bmp in m_bitmaps )
                {
                    if( bmp != null )
                    {
                        bmp.Dispose();
                    }
                }
            }
            m_timer?.Dispose();
        }

        //-----------------------------------------------------------------------------
        //  TileSelectorBase_Load()
        //    Called when the control is loaded, creates the drawing resources and
        //    starts the animation timer.
        //-----------------------------------------------------------------------------
        private void TileSelectorBase_Load(object sender, EventArgs e)
        {
            // The overlays are semi-transparent hatches, so the tile stays visible beneath the
            // hover or selection tint.
            m_border_pen = new Pen(Color.Black);
            m_mouseover_brush = new HatchBrush(HatchStyle.Percent50, Color.FromArgb(192, 50, 0, 100), Color.FromArgb(128, 0, 0, 100));
            m_selected_brush = new HatchBrush(HatchStyle.Percent50, Color.FromArgb(128, 100, 0, 200), Color.FromArgb(64, 0, 200, 0));
            m_mouse_and_selected_brush = new HatchBrush(HatchStyle.Percent50, Color.FromArgb(128, 100, 0, 200), Color.FromArgb(64, 100, 0, 0));
            // The wheel handler is connected here rather than in the designer code.
            this.MouseWheel += new MouseEventHandler(this.TileSelectorBase_MouseWheel);
            // Without this, the default AnimIndex of 0 would make every tile of animation 0 look
            // hovered.
            m_mouseover.Clear();
            m_timer = new Timer();
            // Animation delays are counted in these ticks, roughly 60 per second.
            m_timer.Interval = 17;
            m_timer.Tick += new EventHandler(this.TileSelectorBase_Tick);
            m_timer.Start();
        }

        //-----------------------------------------------------------------------------
        //  TileSelectorBase_Tick()
        //    Called when the tick time is up, update animation frame if necessary.
        //-----------------------------------------------------------------------------
        void TileSelectorBase_Tick(object sender, EventArgs e)
        {
            // Virtual, so derived controls can change or extend the per-tick update.
            UpdateAnimations();
        }

        //-----------------------------------------------------------------------------
        //  TileSelectorBase_Paint()
        //    Called when the control should be painted.
        //-----------------------------------------------------------------------------
        void TileSelectorBase_Paint(object sender, PaintEventArgs e)
        {
            // Avoids smoothing when tiles are drawn through the mirror and rotate transforms.
            e.Graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
            int x = 0;
            // y is the top of the current row in control coordinates; rows start at the scroll
            // offset above the top edge.
            int y = -vScrollBar.Value;
            foreach (AnimFrameSelectorLine line in m_frame_lines)
            {
                // Rows entirely above the view are skipped. The advance of height + 2 matches the
                // 2-pixel row gap used by UpdateContentDimensions.
                if (y < -line.Height)
                {
                    y += line.Height + 2;
                    continue;
                }

                // Rows are ordered top to bottom, so the first row below the view ends painting.
                if (y > this.ClientRectangle.Height)
                {
                    break;
                }

                int num = line.Frames.Count;
                for (int i = 0; i < num; i++)
                {
                    FrameData data = line.Frames[i];
                    if(data.Bitmap == null)
                    {
                        // A frame without a bitmap ends the whole paint pass, not just this tile.
                        return;
                    }
                    // Stored positions are content coordinates, so the scroll value is subtracted
                    // to get screen coordinates.
                    int x2 = line.Positions[i].X;
                    int y2 = line.Positions[i].Y - vScrollBar.Value;
                    // rectangle is the source tile in the bitmap, rectangle2 is the destination in
                    // the transformed space, and rect is the on-screen cell used for the border
                    // and the overlays.
                    Rectangle rectangle = new Rectangle(data.FrameX, data.FrameY, data.TileWidth, data.TileHeight);
                    Rectangle rectangle2 = new Rectangle(0, 0, data.TileWidth, data.TileHeight);
                    Rectangle rect = new Rectangle(x2, y2, data.FrameWidth, data.FrameHeight);

                    float scaleX = 1, scaleY = 1, rotate = 0;

                    // rotation - need to translate first
                    if ( ( data.FrameFlags & (int)SpriteFrameFlags.AllowRotate ) != 0 )
                    {
                        rotate = -90;
                    }

                    // With a negative scale the image extends left of the origin, so the origin
                    // moves to the right edge of the cell to keep the mirrored tile inside it.
                    if ( ( data.FrameFlags & (int)SpriteFrameFlags.MirrorHorz ) != 0 )
                    {
                        scaleX = -1;
                        x2 += data.FrameWidth;
                    }

                    if ( ( data.FrameFlags & (int)SpriteFrameFlags.MirrorVert ) != 0 )
                    {
                        scaleY = -1;
                        y2 += data.FrameHeight;
                    }

                    // The order matters: move to the cell, mirror, move to the cell centre,
                    // rotate, then step back by half the unrotated tile so it ends up centred. For
                    // a 16x32 tile with rotation, the cell is 32x16, the centre is (16,8), and
                    // after the -90 degree turn the 16x32 image drawn from (-8,-16) fills the
                    // 32x16 cell.
                    e.Graphics.TranslateTransform( x2, y2 );
                    e.Graphics.ScaleTransform( scaleX, scaleY );
                    e.Graphics.TranslateTransform( data.FrameWidth / 2, data.FrameHeight / 2 );
                    e.Graphics.RotateTransform( rotate );
                    e.Graphics.TranslateTransform( -data.TileWidth / 2, -data.TileHeight / 2);
                    e.Graphics.DrawImage( data.Bitmap, rectangle2, rectangle, GraphicsUnit.Pixel );
                    // The transforms accumulate on the Graphics object, so they must be reset
                    // before the border and the next tile are drawn.
                    e.Graphics.ResetTransform();

                    e.Graphics.DrawRectangle( m_border_pen, rect );

                    TileSelectionData tileState;
                    // -1 from FrameData becomes invalid_anim so the value compares consistently
                    // with m_mouseover and with what derived classes receive.
                    tileState.AnimIndex = data.AnimIndex >= 0 ? data.AnimIndex : invalid_anim;
                    tileState.FrameHash = data.FrameHash;
                    tileState.FrameFlags = data.FrameFlags;

                    // The hovered tile gets the combined brush if it is also selected, otherwise
                    // the plain hover brush.
                    if ( tileState.Equals(m_mouseover) )
                    {
                        if ( IsTileSelected(ref tileState) )
                        {
                            e.Graphics.FillRectangle(m_mouse_and_selected_brush, rect);
                        }
                        else
                        {
                            e.Graphics.FillRectangle(m_mouseover_brush, rect);
                        }
                    }

                    // Runs whether or not the tile is hovered, so a hovered selected tile is
                    // tinted by both hatches.
                    if ( IsTileSelected( ref tileState ) )
                    {
                        e.Graphics.FillRectangle(m_selected_brush, rect);
                    }
                    x += data.FrameWidth + 2;
                }
                x = 0;
                y += line.Height + 2;
            }
        }

        //-----------------------------------------------------------------------------
        //  TileSelectorBase_MouseClick()
        //    Called when the mouse is clicked - check if a new frame is selected.
        //-----------------------------------------------------------------------------
        void TileSelectorBase_MouseClick(object sender, MouseEventArgs e)
        {
            // Both sentinels set means the mouse is over empty space, so the click selects
            // nothing.
            if (m_mouseover.FrameHash == 0 && m_mouseover.AnimIndex == invalid_anim)
            {
                return;
            }
            // Passed by reference, so an override that writes to the tile changes the hover state
            // itself.
            SelectTile(ref m_mouseover);
            this.Invalidate();
        }

        //-----------------------------------------------------------------------------
        //  TileSelectorBase_MouseLeave()
        //    Called when the mouse has left the control.
        //-----------------------------------------------------------------------------
        void TileSelectorBase_MouseLeave(object sender, EventArgs e)
        {
            // Repaints only when something was hovered, which avoids a needless repaint every time
            // the mouse leaves.
            if( m_mouseover.FrameHash != 0 || m_mouseover.AnimIndex != invalid_anim )
            {
                m_mouseover.Clear();
                this.Invalidate();
            }
        }

        //-----------------------------------------------------------------------------
        //  TileSelectorBase_MouseMove()
        //    Called when the mouse is moving over the control, check if it moved into a frame.
        //-----------------------------------------------------------------------------
        void TileSelectorBase_MouseMove(object sender, MouseEventArgs e)
        {
            int x = e.X;
            // Hit testing works in content coordinates, so the scroll offset is added to the mouse
            // y.
            int y = e.Y + vScrollBar.Value; // offset the "scroll"

            FrameData frame_data = new FrameData();
            // A miss leaves this as "not an animation", so a click on empty space selects nothing.
            frame_data.AnimIndex = -1;
            Rectangle rect = new Rectangle();

            // Taking focus on mouse move lets this control receive mouse wheel messages, which
            // Windows Forms sends to the focused control.
            Focus();
            bool got_frame = GetSelectedFrame(x, y, ref frame_data, ref rect);
            // Only a change of hovered tile, or moving between a tile and empty space, causes a
            // repaint, and then only the old and new rectangles are invalidated.
            if ( frame_data.FrameHash != m_mouseover.FrameHash ||
                 frame_data.FrameFlags != m_mouseover.FrameFlags ||
                 frame_data.AnimIndex  != m_mouseover.AnimIndex  ||
                 m_prev_mouseover_rect != got_frame)
            {
                if ( m_prev_mouseover_rect )
                {
                    this.Invalidate( m_mouseover_rect );
                }

                m_mouseover.FrameHash = frame_data.FrameHash;
                m_mouseover.FrameFlags = frame_data.FrameFlags;
                m_mouseover.AnimIndex = frame_data.AnimIndex;
                // Converts FrameData's -1 into the selection sentinel, so clicks and MouseLeave
                // see "no animation".
                if ( m_mouseover.AnimIndex < 0 )
                {
                    m_mouseover.AnimIndex = invalid_anim;
                }
                m_mouseover_rect = rect;
                m_prev_mouseover_rect = got_frame;

                if ( m_prev_mouseover_rect )
                {
                    this.Invalidate( m_mouseover_rect );
                }
            }
        }

        //-----------------------------------------------------------------------------
        //  TileSelectorBase_MouseWheel()
        //    Called when the mouse wheel is scrolling - handling scrolling manually.
        //-----------------------------------------------------------------------------
        void TileSelectorBase_MouseWheel(object sender, MouseEventArgs e)
        {
            // A wheel notch is usually 120 units, so one notch moves 40 pixels, and scrolling up
            // (positive delta) lowers the value. For example, one notch up from 100 gives 60.
            int val = vScrollBar.Value - e.Delta / 3;
            // Clamps so the bottom of the content stays at the bottom of the view. When the bar is
            // hidden, Maximum is 0, so this becomes negative and the next line clamps it to 0.
            val = Math.Min(val, vScrollBar.Maximum - this.ClientRectangle.Height + 1);
            val = Math.Max(val, vScrollBar.Minimum);
            // Setting Value in code does not raise the Scroll event, so the control invalidates
            // itself.
            vScrollBar.Value = val;
            this.Invalidate();
            // The content has moved under the cursor, so the hovered tile must be worked out
            // again.
            TileSelectorBase_MouseMove(sender, e); // refresh mouse tracking also
        }

        //-----------------------------------------------------------------------------
        //  TileSelectorBase_SizeChanged()
        //    Called when size of the control is changing, updates controls and refreshes.
        //-----------------------------------------------------------------------------
        void TileSelectorBase_SizeChanged(object sender, EventArgs e)
        {
            // The scroll bar is kept against the right edge by hand on every resize.
            vScrollBar.Height = this.ClientRectangle.Height;
            vScrollBar.Left = this.ClientRectangle.Width - vScrollBar.Width;
            // The rows depend on the client width, so the layout is rebuilt before the content
            // height is compared with the view.
            UpdateContentDimensions();

            try
            {
                // When the content fits, the range is zeroed and the bar hidden, which puts
                // painting and hit testing back to offset 0.
                if (m_content_height <= this.ClientRectangle.Height)
                {
                    vScrollBar.Minimum = 0;
                    vScrollBar.Maximum = 0;
                    vScrollBar.Value = 0;
                    vScrollBar.Visible = false;
                }
                else
                {
                    vScrollBar.Minimum = 0;
                    vScrollBar.Maximum = m_content_height;
                    // With LargeChange set to the page height, the largest value a user can reach
                    // is Maximum - LargeChange + 1, which matches the clamp on the next line and
                    // in the wheel handler.
                    vScrollBar.LargeChange = this.ClientRectangle.Height;
                    // Keeps the current position but pulls it back when the content got shorter,
                    // for example after a reload with fewer frames.
                    vScrollBar.Value = Math.Min( vScrollBar.Value, m_content_height - this.ClientRectangle.Height + 1 );
                    vScrollBar.Visible = true;
                }
            }
            catch ( Exception exc )
            {
                // Exceptions from these scroll bar updates are shown in a message box instead of
                // being thrown out of the handler.
                MessageBox.Show( exc.ToString() );
            }
            this.Invalidate();
        }

        //-----------------------------------------------------------------------------
        //  vScrollBar_Scroll()
        //    Called when the scroll bar has changed, refresh the control.
        //-----------------------------------------------------------------------------
        private void vScrollBar_Scroll(object sender, ScrollEventArgs e)
        {
            // Painting reads vScrollBar.Value directly, so a repaint is all that is needed.
            this.Invalidate();
        }

        //-----------------------------------------------------------------------------
        //  AssetFileChanged()
        //    Called when the asset file is changed - updates the tile selector.
        //-----------------------------------------------------------------------------
        public void AssetFileChanged(object sender, FileSystemEventArgs e)
        {
            // FileSystemWatcher raises Changed on a worker thread, so the reload is marshalled to
            // the UI thread. Any change, including a texture change, rereads the sprite
            // description (or reuses the loaded data when there is no description file) and
            // reuses the last load options. A file that fails to read or parse, such as one still
            // being written, is shown and the last load stays.
            this.Invoke((MethodInvoker) delegate()
                        {
                            try
                            {
                                // Without a description path, the reload reuses the sprite data
                                // already in memory.
                                SpriteData sprite_data = m_sprite_data;
                                if ( m_last_file_name != null )
                                {
                                    string file = File.ReadAllText(m_last_file_name);
                                    sprite_data = LitJson.JsonMapper.ToObject<SpriteData>(file);
                                }
                                // A file just emptied for writing reads as no data; the write
                                // that follows raises another change.
                                if ( sprite_data != null )
                                {
                                    // Reuses the flags and path of the last load, so the same
                                    // kinds of frames are rebuilt.
                                    LoadBitmaps(sprite_data, m_last_load_rotations, m_last_load_anims, m_last_file_name);
                                }
                            }
                            catch ( Exception exc )
                            {
                                MessageBox.Show( exc.ToString() );
                            }
                        });
        }

        //-----------------------------------------------------------------------------
        //  LoadBitmaps()
        //    Loads global data and builds up the framedata from loaded bitmaps.
        //-----------------------------------------------------------------------------
        public void LoadBitmaps(SpriteData sprite_data, bool load_rotations, bool load_anims, string sprite_data_path)
        {
            // Old bitmaps and watchers are disposed before the lists are cleared. Frames still
            // referencing them are cleared below.
            foreach (Bitmap bmp in m_bitmaps)
            {
                // Null entries come from textures that failed to load.
                if (bmp != null)
                {
                    bmp.Dispose();
                }
            }
            foreach (FileSystemWatcher watcher in m_watchers)
            {
                // Unsubscribing before disposal stops a late change event from calling back into a
                // reload.
                watcher.Changed -= this.AssetFileChanged;
                watcher.Dispose();
            }
            m_watchers.Clear();

            m_bitmaps.Clear();
            // m_frame_lines still holds the old frames until the layout is rebuilt at the end of
            // this method.
            m_frames.Clear();
            // These values are stored so AssetFileChanged can run the same load again.
            m_sprite_data = sprite_data;
            m_last_load_anims = load_anims;
            m_last_load_rotations = load_rotations;
            m_last_file_name = sprite_data_path;

            if(sprite_data_path != null)
            {
                FileSystemWatcher watcher = new FileSystemWatcher();
                // The path is joined to the current directory with a backslash and split at the
                // last backslash into the directory and the filter name. For example,
                // "sprites\hero.json" under current directory D becomes the path D\sprites with
                // the filter hero.json. After that the separators are converted for the platform.
                string file_full_path = Environment.CurrentDirectory + "\\" + sprite_data_path;
                int i = file_full_path.LastIndexOf( '\\' );
                string asset_path = file_full_path.Substring(0, i);
                string asset_file = file_full_path.Substring(i + 1);
                watcher.Path = asset_path.Replace('\\', Path.DirectorySeparatorChar);
                // Only write-time changes raise events, and the filter limits them to this single
                // file.
                watcher.NotifyFilter = NotifyFilters.LastWrite;
                watcher.Changed += this.AssetFileChanged;
                watcher.Filter = asset_file;
                watcher.EnableRaisingEvents = true;
                m_watchers.Add(watcher);
            }

            foreach (SpriteTextureFile file in m_sprite_data.Textures)
            {
                try
                {
                    // The texture path is taken relative to the current directory, with
                    // backslashes converted for the platform.
                    Bitmap bmp = new Bitmap(file.TextureFile.Replace('\\', Path.DirectorySeparatorChar));
                    m_bitmaps.Add(bmp);

                    // Texture files are watched too; a change to one reloads the whole control
                    // through AssetFileChanged.
                    FileSystemWatcher watcher = new FileSystemWatcher();
                    string file_full_path = Environment.CurrentDirectory + "\\" + file.TextureFile;
                    int slash = file_full_path.LastIndexOf( '\\' );
                    string asset_path = file_full_path.Substring(0, slash);
                    string asset_file = file_full_path.Substring(slash + 1);
                    watcher.Path = asset_path.Replace('\\', Path.DirectorySeparatorChar);
                    watcher.NotifyFilter = NotifyFilters.LastWrite;
                    watcher.Changed += this.AssetFileChanged;
                    watcher.Filter = asset_file;
                    watcher.EnableRaisingEvents = true;
                    m_watchers.Add( watcher );
    
                    // Ceiling division includes a partly filled last column. For example, a
                    // 100-pixel-wide texture with 32-pixel tiles gives (100+31)/32 = 4 columns,
                    // and the last one reads past the bitmap edge.
                    int pitch_x = (bmp.Width + (file.TileWidth - 1)) / file.TileWidth;
                    // A result of zero only comes from an empty bitmap; it is raised to 1 so at
                    // least one frame exists.
                    if (pitch_x == 0)
                    {
                        pitch_x = 1;
                    }

                    int pitch_y = (bmp.Height + (file.TileHeight - 1)) / file.TileHeight;
                    if (pitch_y == 0)
                    {
                        pitch_y = 1;
                    }

                    for (int j = 0; j < pitch_y; j++)
                    {
                        for (int i = 0; i < pitch_x; i++)
                        {
                            // The texture name hash goes in the bits from 32 up, the row in bits
                            // 16 to 31 and the column in the low 16 bits. For example, column 3
                            // and row 2 give (id << 32) | 0x20003. The metadata lookup and the
                            // animation matching below compare against hashes built the same way.
                            long texture_id = SpriteHash.FileNameHash(file.TextureFile);
                            long frame_id = i;
                            long y_id = j;
                            long frame_hash = (texture_id << 32) | (y_id << 16) | frame_id;

                            // The plain frame: unflipped, with the source tile and the on-screen
                            // cell the same size.
                            FrameData base_frame = new FrameData();
                            base_frame.Bitmap = bmp;
                            base_frame.FrameHash = frame_hash;
                            base_frame.FrameFlags = 0;
                            base_frame.FrameX = i * file.TileWidth;
                            base_frame.FrameY = j * file.TileHeight;
                            base_frame.FrameWidth = file.TileWidth;
                            base_frame.FrameHeight = file.TileHeight;
                            base_frame.TileWidth = file.TileWidth;
                            base_frame.TileHeight = file.TileHeight;
                            base_frame.AnimIndex = -1;

                            SpriteFrameMetaData meta_data;
                            // With rotations requested and metadata present, the flag variants
                            // replace the plain frame; otherwise only the plain frame is added.
                            if ( load_rotations && m_sprite_data.FrameMetaData.TryGetValue( frame_hash, out meta_data ) )
                            {
                                // A value passes when, for each of the three flags, it either
                                // lacks the flag or the metadata also has it. Value 0 always
                                // passes, so the unflipped variant is always listed.
                                for(byte render_flags = 0; render_flags < 8; render_flags++ )
                                {
                                    bool flip_x = (
                                        ( render_flags & (int)SpriteFrameFlags.MirrorHorz ) == 0 ||
                                        ( render_flags & (int)SpriteFrameFlags.MirrorHorz ) == ( meta_data.FrameFlags & (int)SpriteFrameFlags.MirrorHorz )
                                    );
                                    bool flip_y = (
                                        ( render_flags & (int)SpriteFrameFlags.MirrorVert ) == 0 ||
                                        ( render_flags & (int)SpriteFrameFlags.MirrorVert ) == ( meta_data.FrameFlags & (int)SpriteFrameFlags.MirrorVert )
                                    );
                                    bool ctcw90 = (
                                        ( render_flags & (int)SpriteFrameFlags.AllowRotate ) == 0 ||
                                        ( render_flags & (int)SpriteFrameFlags.AllowRotate ) == ( meta_data.FrameFlags & (int)SpriteFrameFlags.AllowRotate )
                                    );
                                    if( flip_x && flip_y && ctcw90 )
                                    {
                                        FrameData frame = base_frame;
                                        // A rotated variant swaps the cell size, while
                                        // TileWidth/TileHeight keep the source size Paint needs
                                        // for centring.
                                        if( ( render_flags & (int)SpriteFrameFlags.AllowRotate ) != 0 )
                                        {
                                            int tmp = frame.FrameWidth;
                                            frame.FrameWidth = frame.FrameHeight;
                                            frame.FrameHeight = tmp;
                                        }

                                        frame.FrameFlags = render_flags;
                                        m_frames.Add( frame );
                                    }
                                }
                            }
                            else
                            {
                                m_frames.Add(base_frame);
                            }
                        }
                    }
                }
                catch ( Exception exc )
                {
                    // The error is shown and a null is appended, and the remaining textures still
                    // load.
                    MessageBox.Show( exc.ToString() );
                    m_bitmaps.Add( null );
                }
            }

            // Each animation with frames gets one copy of every frame whose hash equals its first
            // frame's hash. With rotations loaded, that means one animated tile per flag variant
            // of that frame.
            if( load_anims )
            {
                int num_anims = m_sprite_data.Anims.Count;
                // The count is taken before copies are appended, so the copies are not scanned
                // again. Each copy starts with AnimFrame and AnimDelay at 0.
                int num_frames = m_frames.Count;
                for ( int i = 0; i < num_anims; i++ )
                {
                    if ( m_sprite_data.Anims[i].Frames.Count == 0 )
                    {
                        continue;
                    }
                    for ( int j = 0; j < num_frames; j++ )
                    {
                        if ( m_frames[j].FrameHash == m_sprite_data.Anims[i].Frames[0].FrameHash )
                        {
                            FrameData tmp = m_frames[j];
                            tmp.AnimIndex = i;
                            m_frames.Add( tmp );
                        }
                    }
                }
            }

            // Passing null arguments works because the size handler does not read them; it
            // rebuilds the layout and the scroll range.
            TileSelectorBase_SizeChanged(null, null); // recalc content layout
        }

        //-----------------------------------------------------------------------------
        //  UpdateAnimations()
        //    Advance all animations that are currently playing in the control by one frame.
        //-----------------------------------------------------------------------------
        protected virtual void UpdateAnimations()
        {
            // Nothing advances while no sprite is loaded or the control is hidden.
            if ( m_sprite_data == null || !Visible )
            {
                return;
            }

            // update all animations to the next frame
            bool updated = false;
            int num_frames = m_frames.Count;
            for ( int i = 0; i < num_frames; i++ )
            {
                if ( m_frames[i].AnimIndex == -1 )
                {
                    continue;
                }

                FrameData tmp = m_frames[i];
                // AnimDelay counts timer ticks, and the frame changes once it exceeds FrameDelay.
                // So a delay of 3 shows each frame for 4 ticks, about 68 ms.
                tmp.AnimDelay++;
                if ( tmp.AnimDelay > m_sprite_data.Anims[tmp.AnimIndex].Frames[tmp.AnimFrame].FrameDelay )
                {
                    tmp.AnimDelay = 0;
                    tmp.AnimFrame++;
                    // Wraps to the first frame, so animations loop.
                    if ( tmp.AnimFrame >= m_sprite_data.Anims[tmp.AnimIndex].Frames.Count )
                    {
                        tmp.AnimFrame = 0;
                    }

                    if ( tmp.AnimFrame < m_sprite_data.Anims[tmp.AnimIndex].Frames.Count )
                    {
                        tmp.FrameHash = m_sprite_data.Anims[tmp.AnimIndex].Frames[tmp.AnimFrame].FrameHash;
                        // Looks for the plain frame with the new hash and the same flags and
                        // copies its bitmap, source rectangle and cell size, so a mirrored or
                        // rotated animation shows the same variant of each frame. If nothing
                        // matches, the hash changes but the previous picture stays.
                        for ( int j = 0; j < num_frames; j++ )
                        {
                            if ( m_frames[j].FrameHash == tmp.FrameHash &&
                                    m_frames[j].FrameFlags == tmp.FrameFlags &&
                                    m_frames[j].AnimIndex == -1 )
                            {
                                tmp.Bitmap      = m_frames[j].Bitmap;
                                tmp.FrameWidth  = m_frames[j].FrameWidth;
                                tmp.FrameHeight = m_frames[j].FrameHeight;
                                tmp.FrameX      = m_frames[j].FrameX;
                                tmp.FrameY      = m_frames[j].FrameY;
                                tmp.TileWidth   = m_frames[j].TileWidth;
                                tmp.TileHeight  = m_frames[j].TileHeight;
                                tmp.FrameIndex  = i;
                                updated         = true;
                            }
                        }
                    }
                }
                // FrameData is a struct, so the modified copy has to be written back into the
                // list.
                m_frames[i] = tmp;
            }

            if ( updated )
            {
                // Frames of one animation may differ in size, so the rows are laid out again
                // before the repaint.
                UpdateContentDimensions();
                this.Invalidate();
            }
        }

        //-----------------------------------------------------------------------------
        //  UpdateContentDimensions()
        //    Goes through all the frames and updates the dimensions of the scrollable
        //    bar. Also generates a new layout of frames.
        //-----------------------------------------------------------------------------
        private void UpdateContentDimensions()
        {
            // A new list is built instead of clearing the old one.
            m_frame_lines = new List<AnimFrameSelectorLine>();
            m_content_height = 0;
            AnimFrameSelectorLine cur_selector_line = new AnimFrameSelectorLine();
            int frame_height = 0;
            int cur_x_pos = 0;
            int cur_y_pos = 0;

            foreach (FrameData data in m_frames)
            {
                // Rows are filled left to right with 2-pixel gaps; the available width always
                // leaves out the scroll bar, even when it is hidden. For example, a 100-pixel
                // client with a 17-pixel bar leaves 83 pixels, so 32-pixel frames go at x 0 and
                // 34, and the third (68 + 32 = 100) wraps.
                int new_pos_x = cur_x_pos + data.FrameWidth;
                if (new_pos_x > this.ClientRectangle.Width - vScrollBar.Width)
                {
                    // A frame wider than an empty row gets a row of its own at x 0, and that row
                    // is closed at once.
                    if ( cur_selector_line.Frames.Count == 0 )
                    {
                        frame_height = data.FrameHeight;
                        cur_selector_line.Height = data.FrameHeight;
                        cur_selector_line.Frames.Add( data );
                        Point pos = new Point();
                        pos.X = 0;
                        pos.Y = cur_y_pos;
                        cur_selector_line.Positions.Add( pos );
                        m_content_height += data.FrameHeight;

                        m_frame_lines.Add(cur_selector_line);
                        cur_y_pos += frame_height + 2;

                        frame_height = 0;
                        cur_x_pos = 0;
                        cur_selector_line = new AnimFrameSelectorLine();
                        cur_selector_line.YPos = cur_y_pos;
                    }
                    else
                    {
                        // Otherwise the current row is closed and the frame starts a new row.
                        m_content_height += frame_height;
                        m_frame_lines.Add(cur_selector_line);
                        cur_y_pos += frame_height + 2;
                        frame_height = data.FrameHeight;

                        cur_x_pos = data.FrameWidth + 2;
                        cur_selector_line = new AnimFrameSelectorLine();
                        cur_selector_line.Frames.Add(data);
                        cur_selector_line.YPos = cur_y_pos;
                        cur_selector_line.Height = frame_height;
                        Point pos = new Point();
                        pos.X = 0;
                        pos.Y = cur_y_pos;
                        cur_selector_line.Positions.Add(pos);
                    }
                }
                else
                {
                    // The row height is the tallest frame placed in it so far.
                    frame_height = Math.Max( cur_selector_line.Height, data.FrameHeight );
                    cur_selector_line.Height = frame_height;
                    Point pos = new Point();
                    pos.X = cur_x_pos;
                    pos.Y = cur_y_pos;
                    cur_selector_line.Positions.Add(pos);
                    cur_selector_line.Frames.Add(data);

                    cur_x_pos += data.FrameWidth + 2;
                }

                // Tracks the bottom of the row being filled plus the gap, so a row that is still
                // open counts toward the scroll range.
                m_content_height = Math.Max( m_content_height, cur_y_pos + frame_height + 2 );
            }
            // frame_height is 0 when the last row was already closed by the oversized-frame branch
            // or when there are no frames; otherwise the open row is added.
            if ( frame_height != 0 )
            {
                m_frame_lines.Add( cur_selector_line );
            }
        }

        //-----------------------------------------------------------------------------
        //  GetSelectedFrame()
        //    Goes through all the frames to check if the x/y position is within any.
        //
        //    Inputs:
        //      x            - x position, in control space (+ scroll bar value)
        //      y            - y position, in control space (+ scroll bar value)
        //      frame_data   - output structure
        //      rect         - the rectangle where the found frame would appear.
        //-----------------------------------------------------------------------------
        private bool GetSelectedFrame(int x, int y, ref FrameData frame_data, ref Rectangle rect)
        {
            foreach ( AnimFrameSelectorLine line in m_frame_lines )
            {
                // Rows whose bottom is above the point are skipped.
                if ( y > line.YPos + line.Height )
                {
                    continue;
                }

                int num = line.Frames.Count;
                for ( int i = 0; i < num; i++ )
                {
                    Point pos = line.Positions[i];
                    FrameData data = line.Frames[i];
                    // Bounds are inclusive on all sides; the 2-pixel gaps keep neighbouring cells
                    // from both matching.
                    if ( x < pos.X || y < pos.Y || x > pos.X + data.FrameWidth ||
                        y > pos.Y + data.FrameHeight )
                    {
                        continue;
                    }

                    // The rectangle goes back to control coordinates so MouseMove can invalidate
                    // exactly that area.
                    rect = new Rectangle( pos.X, pos.Y - vScrollBar.Value, data.FrameWidth, data.FrameHeight );
                    frame_data = data;
                    return true;
                }
                // Only the first row not above the point is searched; later rows lie lower, so a
                // miss here means no frame is under the point.
                return false;
            }
            return false;
        }

        //-----------------------------------------------------------------------------
        //  GetAnimName()
        //    Returns the name of the animation at the given index.
        //-----------------------------------------------------------------------------
        protected string GetAnimName( int anim_index )
        {
            // Needs a loaded sprite and an index that is valid for its Anims list.
            return m_sprite_data.Anims[anim_index].Name;
        }

        /// <summary>
        /// Hook for derived classes to record a click; the base version keeps no selection.
        /// </summary>
        virtual protected void SelectTile( ref TileSelectionData tile )
        {
        }

        /// <summary>
        /// The base version reports nothing as selected, so no selection overlay appears unless a
        /// derived class overrides it.
        /// </summary>
        virtual protected bool IsTileSelected( ref TileSelectionData tile )
        {
            return false;
        }

        //-----------------------------------------------------------------------------
        //  InvalidateSelection()
        //    Invalidates the control - use when changing selection so the display
        //    can update.
        //-----------------------------------------------------------------------------
        public virtual void InvalidateSelection()
        {
            // Repaints the whole control, because this class does not know which tiles the
            // selection change affected.
            Invalidate();
        }
    }
}
