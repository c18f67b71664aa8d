/*
 * Kind of data the DataSelector lists; None hides all its controls.
 */
namespace SpriteMapEditor
{
    public enum DataSelectorType
    {
        None,
        Tiles,
        Images,
        Entities
    }
}
