using System.Collections.Generic;

namespace Sprite
{
    /// <summary>
    /// Sprite Anchor Data
    /// </summary>
    public class SpriteAnchor
    {
        /// <summary>
        /// Name of Anchor
        /// </summary>
        public string Name;

        /// <summary>
        /// Default X value of Anchor (from DB)
        /// </summary>
        public int DefaultX;

        /// <summary>
        /// Default Y value of Anchor (from DB)
        /// </summary>
        public int DefaultY;
    }
    
    /// <summary>
    /// Sprite Data
    /// </summary>
    public class SpriteData
    {
        /// <summary>
        /// Current Box using Move Hot Key (Annoying and not great way to store this here)
        /// </summary>
        public SpriteFrameDataBox MoveBox;

        /// <summary>
        /// Auto-Animate the Sprite
        /// </summary>
        public bool PreviewAnimate = false;

        /// <summary>
        /// Auto-Show Meta Data
        /// </summary>
        public bool ShowMetaData = true;

        /// <summary>
        /// Auto-Show Grid
        /// </summary>
        public bool DrawFrameGrid = true;
        
        /// <summary>
        /// List of Texture Files used by Sprite
        /// </summary>
        public List<SpriteTextureFile> Textures = new List<SpriteTextureFile>();

        /// <summary>
        /// List of Animations Registered in Sprite File
        /// </summary>
        public List<SpriteAnimation> Anims = new List<SpriteAnimation>();

        /// <summary>
        /// List of Anchors Registered in Sprite File
        /// </summary>
        public List<SpriteAnchor> Anchors = new List<SpriteAnchor>();

        /// <summary>
        /// List of Meta-Data For Each Frame
        /// </summary>
        public Dictionary<long, SpriteFrameMetaData> FrameMetaData = new Dictionary<long, SpriteFrameMetaData>();
    }
}
