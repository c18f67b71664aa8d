/*
 * Integer box corners plus an integer SourceEntity field.
 */
namespace SpriteEngine
{
    public struct CollisionBox
    {
        public int StartX;
        public int StartY;
        public int EndX;
        public int EndY;

        public int SourceEntity;
    }
}
