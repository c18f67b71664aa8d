namespace SpriteToolsShared
{
    using System;
    using System.ComponentModel.Design;
    using System.Windows.Forms;
    using Microsoft.Xna.Framework.Graphics;

    /// <summary>
    /// A control that draws through an XNA GraphicsDevice made for its own window. Initialize runs
    /// once the device exists and Draw on every paint, after which the device presents.
    /// </summary>
    public abstract class GraphicsDeviceControl : UserControl, IGraphicsDeviceService
    {
        private GraphicsDevice m_graphics_device;
        private ServiceContainer m_services = new ServiceContainer();

        public GraphicsDevice GraphicsDevice
        {
            get { return m_graphics_device; }
        }

        /// <summary>
        /// Holds this control as the IGraphicsDeviceService, for new ContentManager(Services, dir).
        /// </summary>
        public ServiceContainer Services
        {
            get { return m_services; }
        }

        protected abstract void Initialize();

        protected abstract void Draw();

        protected override void OnCreateControl()
        {
            // The designer creates the control too; only a running program gets a device.
            if (!DesignMode)
            {
                PresentationParameters parameters = new PresentationParameters();
                parameters.BackBufferWidth = Math.Max(ClientSize.Width, 1);
                parameters.BackBufferHeight = Math.Max(ClientSize.Height, 1);
                parameters.DeviceWindowHandle = Handle;

                m_graphics_device = new GraphicsDevice(GraphicsAdapter.DefaultAdapter, GraphicsProfile.Reach, parameters);
                m_services.AddService(typeof(IGraphicsDeviceService), this);

                Initialize();
            }

            base.OnCreateControl();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (m_graphics_device == null)
            {
                e.Graphics.Clear(BackColor);
                return;
            }

            Draw();
            m_graphics_device.Present();
        }

        /// <summary>
        /// The device paints the whole window, so the background is left alone to avoid flicker.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }
    }
}
