/*
 * Fonts for Platform.DrawText and GetTextDimensions; Goal implicitly equals 1.
 */
namespace SpriteEngine
{
    public enum FontType
    {
        Dialog = 0,
        Goal
    }
}
