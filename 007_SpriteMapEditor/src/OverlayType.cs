/*
 * Overlay choices: none, collision or move boxes.
 */
namespace SpriteMapEditor
{
    public enum OverlayType
    {
        NoOverlay,
        ShowCollision,
        ShowMoveBoxes,
    }
}
