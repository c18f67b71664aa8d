/*
 * Entity-level floater defaults, paired in RegisterAll with FloaterUpdater and FloaterOverrides;
 * the constructor seeds each value and the setters accept any int.
 */
using SpriteEngine;

namespace SpriteGame
{

    /// <summary>
    /// Class for storing properties defined in entity files.
    /// </summary>
    public class FloaterProperties : EntityProperties
    {
        private int move_distance;
        private int default_velocity;
        private int default_max_hold_frames;

        /// <summary>
        /// Seeded values: velocity 400, hold limit 100 frames, move distance 64.
        /// </summary>
        public FloaterProperties()
        {
            DefaultVelocity = 400;
            DefaultMaxHoldFrames = 100;
            DefaultMoveDistance = 64;
        }

        public int DefaultVelocity
        {
            get { return default_velocity; }
            set { default_velocity = value; }
        }
        public int DefaultMaxHoldFrames
        {
            get { return default_max_hold_frames; }
            set { default_max_hold_frames = value; }
        }
        /// <summary>
        /// Reads and writes move_distance, the field without the default_ prefix that the other two
        /// use.
        /// </summary>
        public int DefaultMoveDistance
        {
            get { return move_distance; }
            set { move_distance = value; }
        }
    }
}
