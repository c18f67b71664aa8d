/*
 * A WinForms graphics control that shows the map being edited and can play-test it in place. Mouse
 * and key events become MapBuilder calls, with mouse positions turned from control pixels into map
 * units through the camera and magnification. A 16 ms timer repaints the control. Each Draw runs
 * fixed 17 ms update steps, then renders either the running game or the editor map with a grid.
 * Play builds a map asset from the editor's data, Draw creates the level and hero once assets have
 * loaded, and Stop moves the camera to the hero and tears the game down.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using SpritePlatformWin;
using SpriteEngine;
using SpriteGame;
using Sprite;
using LitJson;


namespace SpriteMapEditor
{
    public class MapViewControl : SpriteToolsShared.GraphicsDeviceControl
    {
        // game variables
        Stopwatch m_timer;
        /// <summary>
        /// Taken from the map builder in SetMapBuilder and set up with this control's graphics
        /// device; all input, update and drawing calls go through it.
        /// </summary>
        WinPlatform m_platform;
        MapBuilder m_map_builder;
        DataSelector m_data_selector;
        /// <summary>
        /// Follows the hero during play; Draw re-acquires it when it is gone, and Stop reads its
        /// position to place the camera.
        /// </summary>
        EntityReference m_hero_reference;
        /// <summary>
        /// Holds the map asset that Play builds from the editor's data; Stop destroys the
        /// reference.
        /// </summary>
        AssetGameplayReference<MapAsset> m_map_reference;

        /// <summary>
        /// False until Draw has created the level and hero for the current play session; Play and
        /// SetMapBuilder reset it so the level is built again.
        /// </summary>
        bool m_loaded;
        bool m_playing;
        bool m_paused;
        /// <summary>
        /// Milliseconds elapsed but not yet consumed by 17 ms update steps; the next field holds
        /// the TickCount of the last Draw.
        /// </summary>
        int m_update_ms;
        int m_update_ticks;
        /// <summary>
        /// Whole second of TickCount at which the scrollbars were last refreshed.
        /// </summary>
        int m_extents_update;

        /// <summary>
        /// View centre in map units, written by SaveViewCenter and read by RestoreViewCenter.
        /// </summary>
        int m_saved_cx;
        int m_saved_cy;

        [DllImport("user32.dll", CharSet = CharSet.Auto, ExactSpelling = true)]
        static extern IntPtr GetForegroundWindow();
        [DllImport("user32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        static extern Int32 GetWindowThreadProcessId(IntPtr handle, out Int32 processId);

        public MapViewControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Camera values are in magnified pixels; dividing by Magnification gives map units, e.g.
        /// CameraX 200 at magnification 2 is map x 100.
        /// </summary>
        int m_camera_x;
        public int CameraX
        {
            get { return m_camera_x; }
            set { m_camera_x = value; }
        }
        int m_camera_y;
        public int CameraY
        {
            get { return m_camera_y; }
            set { m_camera_y = value; }
        }
        /// <summary>
        /// The render size in map units is the control size times 2 divided by this value, e.g. an
        /// 800-pixel-wide control shows 800 units at 2 and 400 at 4.
        /// </summary>
        int m_zoom;
        public int Magnification
        {
            get { return m_zoom; }
            set { m_zoom = value; }
        }
        /// <summary>
        /// When true, play spawns the hero through GameMain.SpawnHero; when false, the hero is
        /// created near the centre of the current view.
        /// </summary>
        bool m_spawn_at_start;
        public bool SpawnAtStart
        {
            get { return m_spawn_at_start; }
            set { m_spawn_at_start = value; }
        }
        /// <summary>
        /// During play, renders at the fixed Resolution size and stretches it into the control
        /// instead of using the zoom-derived size.
        /// </summary>
        bool m_letterbox;
        public bool Letterbox
        {
            get { return m_letterbox; }
            set { m_letterbox = value; }
        }

        /// <summary>
        /// F2 switches between NoOverlay and ShowCollision; during play ShowCollision draws
        /// collision, and ShowMoveBoxes draws collision and entity move boxes.
        /// </summary>
        OverlayType m_overlay;
        public OverlayType Overlay
        {
            get { return m_overlay; }
            set { m_overlay = value; }
        }

        protected override void Initialize()
        {
            m_timer = Stopwatch.StartNew();
            Magnification = 2;

            // A timer rather than Application.Idle repaints the view: on Mono, invalidating on
            // every idle leaves the other windows unpainted. The timer is one of the components
            // disposed with the control, which stops it.
            components = new System.ComponentModel.Container();
            Timer timer = new Timer(components);
            // The timer only schedules repaints; Draw works out from elapsed ticks how many update
            // steps to run.
            timer.Interval = 16;
            timer.Tick += new EventHandler(delegate(object sender, EventArgs e) {
                Invalidate();
            });
            timer.Start();
        }

        public void MapViewControl_MouseMove(object sender, MouseEventArgs e)
        {
            // Each term is divided separately in integers, e.g. e.X 50, CameraX 200, magnification
            // 2 gives 50 + 100 = map x 150.
            m_map_builder.SetMousePos((e.X * 2 / Magnification) + CameraX / Magnification, (e.Y * 2 / Magnification) + CameraY / Magnification);
        }

        private void MapViewControl_MouseLeave(object sender, EventArgs e)
        {
            m_map_builder.SetMouseLeft();
        }

        private void MapViewControl_MouseDown(object sender, MouseEventArgs e)
        {
            // The keys below need the focus, which Mono's UserControl doesn't take on a click.
            Focus();
            if (e.Button == MouseButtons.Left)
            {
                m_map_builder.LeftClick();
                // Capture keeps mouse events coming here while dragging outside the control, until
                // the left button is released in MouseUp.
                Capture = true;
            }
            else if (e.Button == MouseButtons.Right)
            {
                m_map_builder.RightClick();
            }
        }

        private void MapViewControl_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                m_map_builder.LeftMouseUp();
                Capture = false;
            }
        }

        private void MapViewControl_KeyDown(object sender, KeyEventArgs e)
        {
            // The checks are separate ifs, not else-ifs, so each key is tested on its own.
            if (e.KeyCode == Keys.Delete)
            {
                m_map_builder.Delete();
            }
            if (e.KeyCode == Keys.C && e.Control)
            {
                m_map_builder.Copy();
            }
            if (e.KeyCode == Keys.X && e.Control)
            {
                m_map_builder.Cut();
            }
            if (e.KeyCode == Keys.V && e.Control)
            {
                m_map_builder.Paste();
            }
            if (e.KeyCode == Keys.F2)
            {
                // Any overlay other than NoOverlay, ShowMoveBoxes included, goes back to
                // NoOverlay.
                if (Overlay == OverlayType.NoOverlay)
                {
                    Overlay = OverlayType.ShowCollision;
                }
                else
                {
                    Overlay = OverlayType.NoOverlay;
                }
                // Keeps the parent's overlay menu in step with the key toggle.
                MapView map_view = Parent as MapView;
                if (map_view != null)
                {
                    map_view.UpdateOverlayMenu();
                }
            }
        }

        public void SetMapBuilder(MapBuilder map_builder, DataSelector data_selector)
        {
            try
            {
                m_map_builder = map_builder;
                m_data_selector = data_selector;

                // If the builder's platform is not a WinPlatform this is null, Setup throws, and
                // the catch below reports it.
                m_platform = m_map_builder.Platform as WinPlatform;
                string directory = System.IO.Directory.GetCurrentDirectory();
                // Content paths resolve against the process's current working directory.
                ContentManager cm = new ContentManager(Services, directory);
                m_platform.Setup(GraphicsDevice, cm);

                AssetLoader.LoadAsset(m_platform, "Entities\\Hero.entity");

                GameMain.Init(m_platform);

                // Restarts the update clock so the first Draw does not count time spent before
                // setup.
                m_update_ticks = Environment.TickCount;
                m_update_ms = 0;
                m_loaded = false;
            }
            catch (Exception e)
            {
                // A failure is only reported, leaving the control partly set up.
                MessageBox.Show(e.ToString());
            }
        }

        protected override void Draw()
        {
            try
            {
                // Asset loading advances every frame, whether or not the game is playing.
                GameMain.UpdateAssets(m_platform);

                GraphicsDevice.Clear(Color.CornflowerBlue);

                m_update_ms += Environment.TickCount - m_update_ticks;
                m_update_ticks = Environment.TickCount;
                // Fixed-step loop: e.g. 40 ms accumulated runs two steps and keeps 6 ms for the
                // next frame; with a 16 ms timer, some frames run no step at all.
                while (!(m_update_ms < 17))
                {
                    m_platform.UpdateInput();

                    if (m_playing && !m_paused)
                    {
                        GameMain.UpdateGame(m_platform);
                    }

                    // Tile animations advance on every step, while editing and while paused too.
                    m_map_builder.UpdateTileLayerAnims();
                    m_update_ms -= 17;
                }

                // Scrollbars and extents refresh at most once per whole second of TickCount, not
                // every frame, and not during play, so the bars keep the view from before play
                // for stop's return-after-play.
                if (!m_playing && m_extents_update != (Environment.TickCount / 1000))
                {
                    m_extents_update = Environment.TickCount / 1000;
                    UpdateScrolls();
                }

                // resolution we're going to use
                int width = m_playing && Letterbox ? Resolution.ScreenResWidth : Width * 2 / Magnification;
                int height = m_playing && Letterbox ? Resolution.ScreenResHeight : Height * 2 / Magnification;

                if (m_playing)
                {
                    // can't play until assets are loaded
                    if (!AssetLoader.AllAssetsLoaded)
                    {
                        // Returns before any game or map rendering; the next timer tick tries
                        // again.
                        return;
                    }

                    // create level only once
                    if (!m_loaded)
                    {
                        // Runs once per play session, because Play clears m_loaded.
                        int map_index = m_map_reference.GetAssetIndex();
                        MapManager.CreateMap(map_index, m_platform);

                        if (SpawnAtStart)
                        {
                            m_hero_reference.CreateReference(GameMain.SpawnHero(m_platform));
                        }
                        else
                        {
                            // E.g. an 800 by 600 control, magnification 2, camera (200, 100):
                            // centre (500, 350), hero at (490, 320); the 10 and 30 offsets match
                            // the camera-follow offsets below.
                            int cx = Width * 2 / Magnification;
                            int cy = Height * 2 / Magnification;
                            int view_center_x = CameraX / Magnification + cx / 2;
                            int view_center_y = CameraY / Magnification + cy / 2;
                            int x = view_center_x - 10;
                            int y = view_center_y - 30;
                            m_hero_reference.CreateEntity("Hero", x, y, 0, null, m_platform);
                        }

                        m_loaded = true;
                    }
                    else
                    {
                        // A lost hero is found again by name, or spawned anew; the camera waits
                        // until the next frame.
                        EntityState hero = m_hero_reference.GetEntityState();
                        if (hero == null)
                        {
                            hero = EntityManager.FindEntity("Hero");
                            if (hero == null)
                            {
                                m_hero_reference.CreateReference(GameMain.SpawnHero(m_platform));
                            }
                            else
                            {
                                m_hero_reference.CreateReference(hero);
                            }
                        }
                        else
                        {
                            // Centres the view on the hero plus offset, e.g. hero (490, 320), 800
                            // by 600 units, magnification 2 gives camera (200, 100).
                            CameraX = ((hero.XPos + 10) - width / 2) * Magnification;
                            CameraY = ((hero.YPos + 30) - height / 2) * Magnification;
                        }
                    }
                }

                GraphicsDevice.RasterizerState = RasterizerState.CullNone;
                FrameworkDispatcher.Update();

                m_platform.SetupRenderTargets(width, height);

                // The output covers the whole control unless letterbox mode changes it below.
                ResolutionInfo resolution = new ResolutionInfo();
                resolution.Width = Width;
                resolution.Height = Height;
                resolution.VpX = 0;
                resolution.VpY = 0;
                resolution.VpWidth = Width;
                resolution.VpHeight = Height;

                // draw what would be always on screen if this was the main window
                int screen_x = CameraX / Magnification;
                int screen_y = CameraY / Magnification;
                int view_center_x2 = screen_x + width / 2;
                int view_center_y2 = screen_y + height / 2;

                // Maps map units to clip space: x = screen_x gives -1 and x = screen_x + width
                // gives +1; y is flipped so screen_y gives +1 at the top.
                Matrix screen_transform = Matrix.Identity;
                screen_transform.M11 = 1.0f / (((float)width) / 2.0f);
                screen_transform.M22 = -1.0f / (((float)height) / 2.0f);
                screen_transform.M41 = -1.0f - (float)(screen_x * 2) / (float)width;
                screen_transform.M42 = 1.0f + (float)(screen_y * 2) / (float)height;
                m_platform.DefaultShader.Parameters["ScreenTransform"].SetValue(screen_transform);
                m_platform.LineShader.Parameters["ScreenTransform"].SetValue(screen_transform);
                // E.g. magnification 2 draws text at scale 1.0.
                m_platform.FontScaleX = 0.5f * Magnification;
                m_platform.FontScaleY = 0.5f * Magnification;

                if (m_playing)
                {
                    if (Letterbox)
                    {
                        resolution.Width = Width;
                        resolution.Height = Height;
                        // Fits the fixed game resolution into the control's size before the game
                        // draws into it.
                        Resolution.FindOverlapForResolution(ref resolution);
                        Resolution.CreateStretchResolution(m_platform, ref resolution);
                    }
                    GameMain.Draw(screen_x, screen_y, width, height, m_platform);
                    if (Overlay == OverlayType.ShowCollision || Overlay == OverlayType.ShowMoveBoxes)
                    {
                        Collision.DrawCollision(m_platform);
                    }
                    if (Overlay == OverlayType.ShowMoveBoxes)
                    {
                        GameUtil.DrawEntityMoveBoxes(m_platform);
                    }
                }
                else
                {
                    m_platform.SetShader(Shader.Default);
                    m_map_builder.Draw(width, height, screen_x, screen_y);

                    // The grid has 16-unit cells, starts one cell before the aligned edge and is
                    // 32 units larger, so partial cells at both edges are covered, e.g. screen_x
                    // 37 starts at 16.
                    if (Magnification != 1)
                    {
                        m_platform.SetShader(Shader.Line);
                        m_platform.SetShaderColor(1.0f, 0, 0, 0);
                        width += 32;
                        height += 32;
                        int grid_x = screen_x - screen_x % 16 - 16;
                        int grid_y = screen_y - screen_y % 16 - 16;
                        for (int i = 0; i < width; i += 16)
                        {
                            m_platform.DrawLine(i + grid_x, grid_y, i + grid_x, grid_y + height, 0.5f);
                        }
                        for (int j = 0; j < height; j += 16)
                        {
                            m_platform.DrawLine(grid_x, j + grid_y, grid_x + width, j + grid_y, 0.5f);
                        }

                        // Only updated while the grid is drawn, that is when magnification is not
                        // 1.
                        m_map_builder.ClipboardRelativeX = screen_x;
                        m_map_builder.ClipboardRelativeY = screen_y;
                    }
                }

                // Composites the frame into the control using the resolution built above.
                m_platform.TransferToMainRenderTarget(ref resolution);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.ToString());
            }
        }

        public void Play()
        {
            m_playing = true;
            m_map_builder.Playing = true;
            m_paused = false;
            // Clearing m_loaded makes Draw build the level and hero again for this session.
            m_loaded = false;

            // run
            UIManager.FadeIn(0.1f);

            // CreateReference runs before DecRef on the same asset, so the reference's count is in
            // place before the load's count is released.
            int mapasset = AssetLoader.FakeLoadMap(m_map_builder.CreateMapData());
            m_map_reference.CreateReference(mapasset);
            AssetManager.MapAssets[mapasset].DecRef();

            SoundManager.LoadLevels(m_platform);
        }

        public void Stop()
        {
            // update camera position to current hero position
            int width = Width * 2 / Magnification;
            int height = Height * 2 / Magnification;
            EntityState hero_state = m_hero_reference.GetEntityState();
            if (hero_state != null)
            {
                CameraX = ((hero_state.XPos + 10) - width / 2) * Magnification;
                CameraY = ((hero_state.YPos + 30) - height / 2) * Magnification;
            }

            m_playing = false;
            m_map_builder.Playing = false;

            // Entities are destroyed and their deletes finalized before the maps go, then the game
            // is deinitialised and the map reference released.
            EntityManager.DestroyAllEntities(m_platform);
            EntityManager.FinalizeEntityDeletes(m_platform);
            MapManager.DestroyAllMaps(m_platform);
            DialogManager.Clear();
            MusicManager.PlaySongNow(m_platform, null);
            GameMain.Deinit(m_platform);
            m_map_reference.DestroyReference();

            m_platform.SetSongVolume(0.0f);
        }

        public void Pause()
        {
            // While paused, Draw still polls input and animates tiles but skips game updates.
            m_paused = !m_paused;
        }

        public void SaveViewCenter()
        {
            // Centre in map units is CameraX / Magnification + Width / Magnification, e.g. CameraX
            // 200, Width 800, magnification 2 gives 500.
            m_saved_cx = (CameraX + Width) / Magnification;
            m_saved_cy = (CameraY + Height) / Magnification;
        }

        public void RestoreViewCenter()
        {
            // Inverse of SaveViewCenter, so the centre survives a zoom change: centre 500 at
            // magnification 4 gives CameraX 1200, view left 300, 400 units wide.
            CameraX = m_saved_cx * Magnification - Width;
            CameraY = m_saved_cy * Magnification - Height;
            UpdateScrolls();
        }

        public void UpdateScrolls()
        {
            // Does nothing unless the parent is a MapView; extents are updated before the
            // scrollbars are placed.
            MapView map_view = Parent as MapView;
            if (map_view != null)
            {
                map_view.UpdateExtents();
                map_view.UpdateScrolls(CameraX, CameraY);
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                // Disposing the container disposes the repaint timer created in Initialize.
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // MapViewControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "MapViewControl";
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.MapViewControl_KeyDown);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MapViewControl_MouseDown);
            this.MouseLeave += new System.EventHandler(this.MapViewControl_MouseLeave);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.MapViewControl_MouseMove);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.MapViewControl_MouseUp);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
