/*
 * Shader choices for Platform.SetShader; DrawEntityMoveBox switches to Quad, then back to Default.
 */
namespace SpriteEngine
{
    public enum Shader
    {
        Default = 0,
        DefaultAlpha = 1,
        Background = 2,
        Letterbox = 3,
        Line = 4,
        Quad = 5,
        Glow = 6
    }
}
