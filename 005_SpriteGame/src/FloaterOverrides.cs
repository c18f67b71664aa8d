/*
 * Holds three per-placement integers for floaters, each a plain get/set over its own field with no
 * validation; RegisterAll pairs this type with FloaterUpdater and FloaterProperties.
 */
using SpriteEngine;

namespace SpriteGame
{

    /// <summary>
    /// Class for storing properties defined in level files.
    /// </summary>
    public class FloaterOverrides : EntityOverrides
    {
        /// <summary>
        /// Values that are never set stay at the int default of 0.
        /// </summary>
        private int move_distance;
        private int max_hold_frames;
        private int velocity;
    
        public int MoveDistance
        {
            get { return move_distance; }
            set { move_distance = value; }
        }
        public int MaxHoldFrames
        {
            get { return max_hold_frames; }
            set { max_hold_frames = value; }
        }
        public int Velocity
        {
            get { return velocity; }
            set { velocity = value; }
        }
    }
}
