// Stand-in for XNA 4's graphics (Microsoft.Xna.Framework.Graphics): it draws nothing. The device,
// textures, buffers and effect parameters keep what is set on them.
using System;
using System.Collections.Generic;
using System.Text;

namespace Microsoft.Xna.Framework.Graphics
{
    public class GraphicsDevice
    {
        RenderTarget2D m_render_target;
        VertexBuffer m_vertex_buffer;

        public BlendState BlendState;
        public DepthStencilState DepthStencilState;
        public RasterizerState RasterizerState;
        public SamplerState[] SamplerStates = new SamplerState[16];
        public Viewport Viewport;

        internal GraphicsDevice(int width, int height) { Viewport = new Viewport(0, 0, width, height); }

        /// <summary>A device for a control's window: input is then read from that window.</summary>
        public GraphicsDevice(GraphicsAdapter adapter, GraphicsProfile profile, PresentationParameters parameters)
            : this(parameters.BackBufferWidth, parameters.BackBufferHeight)
        {
            System.Windows.Forms.Control window = System.Windows.Forms.Control.FromHandle(parameters.DeviceWindowHandle);
            Microsoft.Xna.Framework.Input.Keyboard.Watch(window);
            Microsoft.Xna.Framework.Input.Mouse.Watch(window);
        }

        public void SetRenderTarget(RenderTarget2D render_target) { m_render_target = render_target; }
        public void SetVertexBuffer(VertexBuffer vertex_buffer) { m_vertex_buffer = vertex_buffer; }
        public void Clear(Color color) { }
        public void DrawPrimitives(PrimitiveType primitive_type, int start_vertex, int primitive_count) { }
        public void Present() { }
    }

    public class PresentationParameters
    {
        public int BackBufferWidth, BackBufferHeight;
        public IntPtr DeviceWindowHandle;
    }

    public enum GraphicsProfile { Reach }

    public interface IGraphicsDeviceService
    {
        GraphicsDevice GraphicsDevice { get; }
    }

    public struct Viewport
    {
        public int X, Y, Width, Height;
        public Viewport(int x, int y, int width, int height) { X = x; Y = y; Width = width; Height = height; }
    }

    public class DisplayMode
    {
        public int Width, Height;
    }

    public class GraphicsAdapter
    {
        public static readonly GraphicsAdapter DefaultAdapter = new GraphicsAdapter();

        /// <summary>One mode: the primary screen's size.</summary>
        public IEnumerable<DisplayMode> SupportedDisplayModes
        {
            get
            {
                System.Drawing.Rectangle bounds = System.Windows.Forms.Screen.PrimaryScreen.Bounds;
                return new DisplayMode[] { new DisplayMode { Width = bounds.Width, Height = bounds.Height } };
            }
        }
    }

    public abstract class Texture : IDisposable
    {
        public void Dispose() { }
    }

    public class Texture2D : Texture
    {
        Array m_data;
        public readonly int Width, Height;

        public Texture2D(GraphicsDevice graphics_device, int width, int height) { Width = width; Height = height; }
        public Texture2D(GraphicsDevice graphics_device, int width, int height, bool mip_map, SurfaceFormat format) : this(graphics_device, width, height) { }

        public void SetData<T>(T[] data) where T : struct { m_data = (T[])data.Clone(); }
        /// <summary>
        /// Before any SetData, m_data is null and this throws, whereas XNA returns the texture's
        /// contents; array sizes are not checked against Width and Height as XNA does.
        /// </summary>
        public void GetData<T>(T[] data) where T : struct { Array.Copy(m_data, data, data.Length); }
    }

    public class RenderTarget2D : Texture2D
    {
        /// <summary>
        /// Nothing draws into a render target here, so GetData gives back only what SetData last
        /// stored.
        /// </summary>
        public RenderTarget2D(GraphicsDevice graphics_device, int width, int height) : base(graphics_device, width, height) { }
    }

    public enum SurfaceFormat { Color }
    public enum BufferUsage { None }
    public enum PrimitiveType { TriangleList, TriangleStrip }
    public enum CompareFunction { Always, Equal, NotEqual }
    public enum SpriteSortMode { Immediate }
    public enum SpriteEffects { None }
    public enum VertexElementFormat { Vector2, Vector3 }
    public enum VertexElementUsage { Position, TextureCoordinate }

    public class VertexBuffer : IDisposable
    {
        Array m_data;

        public VertexBuffer(GraphicsDevice graphics_device, Type vertex_type, int vertex_count, BufferUsage usage) { }
        public VertexBuffer(GraphicsDevice graphics_device, VertexDeclaration declaration, int vertex_count, BufferUsage usage) { }

        public void SetData<T>(T[] data) where T : struct { m_data = (T[])data.Clone(); }
        public void GetData<T>(T[] data) where T : struct { Array.Copy(m_data, data, data.Length); }
        public void Dispose() { }
    }

    public interface IVertexType
    {
        VertexDeclaration VertexDeclaration { get; }
    }

    public struct VertexElement
    {
        public VertexElement(int offset, VertexElementFormat format, VertexElementUsage usage, int usage_index) { }
    }

    public class VertexDeclaration
    {
        public VertexDeclaration(params VertexElement[] elements) { }
    }

    public struct VertexPositionTexture : IVertexType
    {
        public Vector3 Position;
        public Vector2 TextureCoordinate;

        public static readonly VertexDeclaration VertexDeclaration = new VertexDeclaration(
            new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0),
            new VertexElement(12, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 0));

        VertexDeclaration IVertexType.VertexDeclaration { get { return VertexDeclaration; } }
    }

    public class BlendState
    {
        public static readonly BlendState Opaque = new BlendState();
        public static readonly BlendState AlphaBlend = new BlendState();
        public static readonly BlendState NonPremultiplied = new BlendState();
    }

    public class DepthStencilState
    {
        /// <summary>
        /// XNA's None turns off depth testing and depth writes, but here it keeps both flags true,
        /// as any new DepthStencilState does.
        /// </summary>
        public static readonly DepthStencilState None = new DepthStencilState();

        public bool DepthBufferEnable = true;
        public bool DepthBufferWriteEnable = true;
        /// <summary>
        /// Defaults to Always, the enum's first value, whereas XNA defaults to LessEqual, which
        /// this enum lacks.
        /// </summary>
        public CompareFunction DepthBufferFunction;
    }

    public class RasterizerState
    {
        public static readonly RasterizerState CullNone = new RasterizerState();
    }

    public class SamplerState
    {
        public static readonly SamplerState LinearClamp = new SamplerState();
    }

    /// <summary>
    /// A compiled effect can't be had here: any parameter name gives a parameter that keeps its
    /// value, and every pass applies nothing.
    /// </summary>
    public class Effect : IDisposable
    {
        public readonly EffectParameterCollection Parameters = new EffectParameterCollection();
        public readonly EffectTechnique[] Techniques = { new EffectTechnique() };
        public void Dispose() { }
    }

    public class EffectParameterCollection
    {
        Dictionary<string, EffectParameter> m_parameters = new Dictionary<string, EffectParameter>();

        public EffectParameter this[string name]
        {
            get
            {
                EffectParameter parameter;
                // Unlike XNA, which gives null for a name the effect lacks, an unknown name adds a
                // new parameter, so a later lookup of that name sees the same value.
                if (!m_parameters.TryGetValue(name, out parameter))
                {
                    parameter = m_parameters[name] = new EffectParameter();
                }
                return parameter;
            }
        }
    }

    public class EffectParameter
    {
        object m_value;

        public void SetValue(Vector2 value) { m_value = value; }
        public void SetValue(Vector4 value) { m_value = value; }
        public void SetValue(Matrix value) { m_value = value; }
        public void SetValue(Texture value) { m_value = value; }
        public Vector2 GetValueVector2() { return (Vector2)m_value; }
        public Vector4 GetValueVector4() { return (Vector4)m_value; }
        public Matrix GetValueMatrix() { return (Matrix)m_value; }
        public Texture2D GetValueTexture2D() { return m_value as Texture2D; }
    }

    public class EffectTechnique
    {
        public readonly EffectPassCollection Passes = new EffectPassCollection();
    }

    public class EffectPassCollection
    {
        EffectPass m_pass = new EffectPass();
        /// <summary>
        /// Every index, even one out of range, gives the same single pass.
        /// </summary>
        public EffectPass this[int index] { get { return m_pass; } }
    }

    public class EffectPass
    {
        public void Apply() { }
    }

    public class SpriteBatch
    {
        public SpriteBatch(GraphicsDevice graphics_device) { }
        public void Begin(SpriteSortMode sort_mode, BlendState blend_state, SamplerState sampler_state, DepthStencilState depth_stencil_state, RasterizerState rasterizer_state) { }
        public void DrawString(SpriteFont font, string text, Vector2 position, Color color, float rotation, Vector2 origin, float scale, SpriteEffects effects, float layer_depth) { }
        public void End() { }
    }

    /// <summary>
    /// Measures text with a System.Drawing font at the game's upsampled size (4 times a 10 pixel
    /// font), trailing spaces included.
    /// </summary>
    public class SpriteFont
    {
        static readonly System.Drawing.Font s_font = new System.Drawing.Font(System.Drawing.FontFamily.GenericSansSerif, 40.0f, System.Drawing.GraphicsUnit.Pixel);
        static readonly System.Drawing.Graphics s_graphics = System.Drawing.Graphics.FromImage(new System.Drawing.Bitmap(1, 1));

        internal SpriteFont() { }

        public Vector2 MeasureString(StringBuilder text)
        {
            System.Drawing.StringFormat format = new System.Drawing.StringFormat(System.Drawing.StringFormat.GenericTypographic);
            format.FormatFlags |= System.Drawing.StringFormatFlags.MeasureTrailingSpaces;
            lock (s_graphics)
            {
                System.Drawing.SizeF size = s_graphics.MeasureString(text.ToString(), s_font, System.Drawing.PointF.Empty, format);
                return new Vector2(size.Width, size.Height);
            }
        }
    }
}
