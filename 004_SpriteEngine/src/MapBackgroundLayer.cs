/*
 * Background image index, its vertex buffer object and its LayerOrder.
 */
namespace SpriteEngine
{
    public struct MapBackgroundLayer
    {
        public int ImageIndex;
        public object VertexBuffer;
        public int LayerOrder;
    }
}
