namespace Sprite
{
    /// <summary>
    /// Sprite Anchor Data for A Frame
    /// </summary>
    public struct SpriteFrameDataAnchor
    {
        /// <summary>
        /// Index of Anchor in SpriteData.Anchors
        /// </summary>
        public int AnchorIndex;

        /// <summary>
        /// X Value of Frame Anchor
        /// </summary>
        public int X;

        /// <summary>
        /// Y Value of Frame Anchor
        /// </summary>
        public int Y;
    }
}
