// Stand-in for XNA 4's game host and content manager (Microsoft.Xna.Framework and its Content
// namespace): a plain WinForms window that draws nothing, and content that gives stand-ins.
using System;
using System.Diagnostics;
using System.Windows.Forms;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Microsoft.Xna.Framework
{
    public class GameTime
    {
        public readonly TimeSpan TotalGameTime, ElapsedGameTime;
        public GameTime(TimeSpan total_game_time, TimeSpan elapsed_game_time) { TotalGameTime = total_game_time; ElapsedGameTime = elapsed_game_time; }
    }

    public class GraphicsDeviceManager
    {
        public int PreferredBackBufferWidth = 800;
        public int PreferredBackBufferHeight = 480;
        public bool IsFullScreen;
        /// <summary>Never raised: nothing is drawn, so no device is ever lost.</summary>
        public event EventHandler<EventArgs> DeviceReset;

        public GraphicsDeviceManager(Game game) { game.m_graphics = this; }
    }

    /// <summary>
    /// Run opens a window of the preferred back buffer size, calls Initialize and LoadContent,
    /// then Update and Draw about 60 times a second with the real elapsed time until Exit or the
    /// window closes.
    /// </summary>
    public class Game : IDisposable
    {
        internal GraphicsDeviceManager m_graphics;
        Form m_form;

        public GraphicsDevice GraphicsDevice { get; private set; }
        public ContentManager Content { get; private set; }

        public Game() { Content = new ContentManager(null, ""); }

        public void Run()
        {
            m_form = new Form();
            m_form.ClientSize = new System.Drawing.Size(m_graphics.PreferredBackBufferWidth, m_graphics.PreferredBackBufferHeight);
            Keyboard.Watch(m_form);
            Mouse.Watch(m_form);
            GraphicsDevice = new GraphicsDevice(m_graphics.PreferredBackBufferWidth, m_graphics.PreferredBackBufferHeight);
            Initialize();
            LoadContent();

            Stopwatch watch = Stopwatch.StartNew();
            TimeSpan last = TimeSpan.Zero;
            Timer timer = new Timer();
            // Timers tick at their platform's granularity: 10 ms gives about 60 ticks a second on
            // Windows and under Mono.
            timer.Interval = 10;
            timer.Tick += delegate
            {
                TimeSpan now = watch.Elapsed;
                GameTime game_time = new GameTime(now, now - last);
                last = now;
                Update(game_time);
                if (!m_form.IsDisposed)
                {
                    Draw(game_time);
                }
            };
            timer.Start();
            Application.Run(m_form);
            timer.Dispose();
            UnloadContent();
        }

        public void Exit()
        {
            m_form.Close();
        }

        protected virtual void Initialize() { }
        protected virtual void LoadContent() { }
        protected virtual void UnloadContent() { }
        protected virtual void Update(GameTime game_time) { }
        protected virtual void Draw(GameTime game_time) { }

        public void Dispose() { }
    }
}

namespace Microsoft.Xna.Framework.Content
{
    /// <summary>
    /// Compiled .xnb content can't be made here: Load gives a stand-in Effect or SpriteFont for
    /// any name.
    /// </summary>
    public class ContentManager
    {
        public string RootDirectory;

        public ContentManager(IServiceProvider service_provider, string root_directory) { RootDirectory = root_directory; }

        public T Load<T>(string asset_name)
        {
            if (typeof(T) == typeof(Effect))
            {
                return (T)(object)new Effect();
            }
            return (T)(object)new SpriteFont();
        }
    }
}
