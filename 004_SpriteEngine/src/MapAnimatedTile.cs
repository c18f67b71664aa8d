/*
 * One animated tile: sheet, position, frame hash and animation index, frame and delay.
 */
namespace SpriteEngine
{
    public struct MapAnimatedTile
    {
        public int TileSheetIndex;
        public int X;
        public int Y;
        public long FrameHash;
        public int AnimIndex;
        public int AnimFrame;
        public int AnimDelay;
    }
}
