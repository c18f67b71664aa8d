/*
 * Kinds of map layer, with fixed integer values so casts to and from int stay stable.
 */
namespace SpriteMapEditor
{
    public enum MapBuilderLayerType
    {
        ImageLayer = 0,
        TileLayer = 1,
        EntityLayer = 2,
        EffectLayer = 3,
        HeroLayer = 4
    }
}
