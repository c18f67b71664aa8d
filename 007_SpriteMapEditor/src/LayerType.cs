/*
 * Layer kinds: map properties, image, tile, entity and effect.
 */
namespace SpriteMapEditor
{
    enum LayerType
    {
        MapProperties,
        Image,
        Tile,
        Entity,
        Effect,
    }
}
