/*
 * Draws one texture frame at a position. Each flip flag becomes a scale of -1 plus a shift by the
 * frame's width or height, so the mirrored image covers the same area.
 */
namespace SpriteEngine
{
    public static class DrawUtil
    {
        public static void DrawFrame(Platform platform, int x, int y, bool flip_x, bool flip_y, ref TextureFrame frame)
        {
            float scale_x = (flip_x ? -1 : 1);
            float trans_x = (flip_x ? frame.FrameWidth : 0);
            float scale_y = (flip_y ? -1 : 1);
            float trans_y = (flip_y ? frame.FrameHeight : 0);
            platform.DrawFrame(x, y, scale_x, trans_x, scale_y, trans_y, frame.FrameIndex);
        }

    }
}
