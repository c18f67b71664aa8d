using System.Collections.Generic;

namespace Sprite
{
    /// <summary>
    /// List of Boxes for a given Frame
    /// </summary>
    public class SpriteFrameDataBoxList
    {
        /// <summary>
        /// Type of Boxes
        /// </summary>
        public SpriteFrameDataType Type;

        /// <summary>
        /// List of Boxes
        /// </summary>
        public List<SpriteFrameDataBox> Boxes = new List<SpriteFrameDataBox>();
    }

    /// <summary>
    /// Meta Data for A Given Frame
    /// </summary>
    public class SpriteFrameMetaData
    {
        /// <summary>
        /// List of Boxes
        /// </summary>
        public List<SpriteFrameDataBoxList> BoxLists = new List<SpriteFrameDataBoxList>();

        /// <summary>
        /// List of Anchors
        /// </summary>
        public List<SpriteFrameDataAnchor> AnchorList = new List<SpriteFrameDataAnchor>();

        /// <summary>
        /// Hash of Sprite Frame
        /// </summary>
        public long FrameHash = 0;

        /// <summary>
        /// Flags for the frame
        /// </summary>
        public byte FrameFlags = 0;
    }
}
