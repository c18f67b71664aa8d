/// <summary>
/// Specifies the type of box
/// </summary>
public enum SpriteFrameDataType
{
    /// <summary>
    /// Values are implicit, 0 to 4 in order, so reordering or inserting members changes stored
    /// types. HitBox is 0, the default for a new SpriteFrameDataBoxList.
    /// </summary>
    HitBox,
    Collision,
    GroundCollision,
    Damage1,
    Damage2
}

namespace Sprite
{
    /// <summary>
    /// Box (Rectangle)
    /// </summary>
    public struct SpriteFrameDataBox
    {
        /// <summary>
        /// X Min
        /// </summary>
        public int StartX;

        /// <summary>
        /// Y Min
        /// </summary>
        public int StartY;

        /// <summary>
        /// X Max
        /// </summary>
        public int EndX;

        /// <summary>
        /// Y Max
        /// </summary>
        public int EndY;
    }
}
