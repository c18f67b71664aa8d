// Stand-in for XNA 4's math and data types (Microsoft.Xna.Framework), which only keep their
// values. Nothing here draws or plays anything.
namespace Microsoft.Xna.Framework
{
    public struct Vector2
    {
        public float X, Y;
        public Vector2(float x, float y) { X = x; Y = y; }
    }

    public struct Vector3
    {
        public float X, Y, Z;
        public Vector3(float x, float y, float z) { X = x; Y = y; Z = z; }
    }

    public struct Vector4
    {
        public float X, Y, Z, W;
        public Vector4(float x, float y, float z, float w) { X = x; Y = y; Z = z; W = w; }
    }

    /// <summary>
    /// Fields and Identity only; XNA's Matrix also multiplies and builds transforms.
    /// </summary>
    public struct Matrix
    {
        public float M11, M12, M13, M14, M21, M22, M23, M24, M31, M32, M33, M34, M41, M42, M43, M44;
        public static Matrix Identity
        {
            get { Matrix m = new Matrix(); m.M11 = m.M22 = m.M33 = m.M44 = 1.0f; return m; }
        }
    }

    public struct Color
    {
        public byte R, G, B, A;
        public Color(float r, float g, float b, float a)
        {
            R = ToByte(r); G = ToByte(g); B = ToByte(b); A = ToByte(a);
        }
        Color(byte r, byte g, byte b) { R = r; G = g; B = b; A = 255; }
        static byte ToByte(float v) { return (byte)(System.Math.Max(0.0f, System.Math.Min(1.0f, v)) * 255.0f + 0.5f); }

        public static Color Black { get { return new Color(0, 0, 0); } }
        public static Color CornflowerBlue { get { return new Color(100, 149, 237); } }
    }

    public struct Rectangle
    {
        public int X, Y, Width, Height;
    }

    public struct BoundingBox
    {
        public Vector3 Min, Max;
    }

    public enum PlayerIndex { One }
}
