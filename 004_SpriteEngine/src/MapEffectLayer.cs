/*
 * Couples a MapEffect instance with the LayerOrder it occupies.
 */
namespace SpriteEngine
{
    public struct MapEffectLayer
    {
        public MapEffect Effect;
        public int LayerOrder;
    }
}
