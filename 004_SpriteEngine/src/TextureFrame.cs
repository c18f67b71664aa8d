/*
 * Animation frame data; DefaultDrawEntity gets its bucket and draws it through DrawUtil.
 */
namespace SpriteEngine
{
    public struct TextureFrame
    {
        public int TextureIndex;
        public int FrameIndex;
        public long FrameHash;
        public int FrameDelay;
        public int FrameWidth;
        public int FrameHeight;
    }
}
