/*
 * A TestBox tagged with integer Id and Type values.
 */
using System;
namespace SpriteEngine
{
    public struct SpatialDBBox
    {
        public TestBox Box;
        public int Id;
        public int Type;
    }
}
