/*
 * Locates a map layer by type and indices, with an order value.
 */
namespace SpriteEngine
{
    public struct MapLayerOrder
    {
        public MapLayerType Type;
        public int Index;
        public int MapIndex;
        public int Order;
    }
}
