/*
 * Per-instance runtime floater state on top of EntityState: a FloaterStateIndex phase, sub-pixel X
 * and Y, a velocity, a hold limit and three frame counters for holding, moving and moving back.
 * Every member is a plain get/set pair with no checks, so any int, including negatives, is stored
 * as given.
 */
using SpriteEngine;

namespace SpriteGame
{
    /// <summary>
    /// Class for storing this NPC's normal state in memory.
    /// </summary>
    public class FloaterState : EntityState
    {
        /// <summary>
        /// Holds the default value of FloaterStateIndex until something assigns it.
        /// </summary>
        private FloaterStateIndex state_index;
        private int sub_pixel_x;
        private int sub_pixel_y;
        private int velocity;
        private int max_hold_frames;
        private int hold_frames;
        private int move_frames;
        private int move_back_frames;

        public FloaterStateIndex StateIndex
        {
            get { return state_index; }
            set { state_index = value; }
        }

        public int SubPixelX
        {
            get { return sub_pixel_x; }
            set { sub_pixel_x = value; }
        }

        public int SubPixelY
        {
            get { return sub_pixel_y; }
            set { sub_pixel_y = value; }
        }

        public int Velocity
        {
            get { return velocity; }
            set { velocity = value; }
        }

        /// <summary>
        /// Shares its name with FloaterOverrides.MaxHoldFrames and
        /// FloaterProperties.DefaultMaxHoldFrames, but nothing here copies values between them.
        /// </summary>
        public int MaxHoldFrames
        {
            get { return max_hold_frames; }
            set { max_hold_frames = value; }
        }
        public int HoldFrames
        {
            get { return hold_frames; }
            set { hold_frames = value; }
        }
        public int MoveFrames
        {
            get { return move_frames; }
            set { move_frames = value; }
        }
        public int MoveBackFrames
        {
            get { return move_back_frames; }
            set { move_back_frames = value; }
        }
    }
}
