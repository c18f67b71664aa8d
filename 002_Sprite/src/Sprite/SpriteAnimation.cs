using System.Collections.Generic;

namespace Sprite
{
    /// <summary>
    /// Sprite Animation
    /// </summary>
    public class SpriteAnimation
    {
        /// <summary>
        /// Name of Animation
        /// </summary>
        public string Name = "";

        /// <summary>
        /// Whether to show animation frames in list (UI)
        /// </summary>
        public bool Expanded = false;

        /// <summary>
        /// List of Animation Frames
        /// </summary>
        public List<SpriteAnimationFrame> Frames = new List<SpriteAnimationFrame>();
    }

    /// <summary>
    /// Sprite Animation Frame
    /// </summary>
    public struct SpriteAnimationFrame
    {
        /// <summary>
        /// Hashcode for Frame
        /// </summary>
        public long FrameHash;

        /// <summary>
        /// Amount of time to use this frame
        /// </summary>
        public int FrameDelay;

        /// <summary>
        /// Whether to Jump back to First Frame on Next Frame
        /// </summary>
        public bool LoopFrame;

        /// <summary>
        /// Whether to hold this frame forever
        /// </summary>
        public bool HoldFrame;
    }
}
