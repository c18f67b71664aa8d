/*
 * Integer box corners, offset by entity position when a move box is drawn.
 */
namespace SpriteEngine
{
    public struct TestBox
    {
        public int StartX;
        public int StartY;
        public int EndX;
        public int EndY;
    }
}
