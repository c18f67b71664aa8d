/*
 * Tile sheet animation: vertex buffer, hash, per-frame texture indices and largest frame size.
 */
namespace SpriteEngine
{
    public struct TileSheetAnimInfo
    {
        public object VertexBuffer;
        public long AnimHash;
        public int[] FrameTextureIndex;
        public int MaxWidth;
        public int MaxHeight;
    }
}
