/*
 * Runtime state for a number NPC, built on MoveState so it carries the position and velocity that
 * movement code works on. It adds two entity references, timing counters, a facing value, a
 * last-good position and the name of the anchor it is attached to; all are plain fields without
 * checks. Props looks up the NumberNpcProperties whose Number GameMain.UpdateGame and
 * SubtractionNpcUpdater read.
 */
using SpriteEngine;

namespace SpriteGame
{
    /// <summary>
    /// Class for storing this NPC's normal state in memory.
    /// </summary>
    public class NumberNpcState : MoveState
    {
        //hold onto the objects that might be sucking us in and the object that might be negating this npc
        public EntityReference BeingSuckedTowards;
        public EntityReference TouchingNegative;

        /// <summary>
        /// Has no initializer, so it starts at 0.
        /// </summary>
        int initial_frame_delay;
        int delay_frames;
        int idle_frames;
        int frames_in_one_direction;
        int direction_switch_frame;
        int direction_facing;

        int airborn_frames;
        int last_good_x;
        int last_good_y;

        string attached_anchor;

        //the properties associated with this state
        public int InitialFrameDelay
        {
            get { return initial_frame_delay; }
            set { initial_frame_delay = value; }
        }
        public int DelayFrames
        {
            get { return delay_frames; }
            set { delay_frames = value; }
        }

        public int IdleFrames
        {
            get { return idle_frames; }
            set { idle_frames = value; }
        }

        public int FramesInOneDirection
        {
            get { return frames_in_one_direction; }
            set { frames_in_one_direction = value; }
        }

        public int DirectionSwitchFrame
        {
            get { return direction_switch_frame; }
            set { direction_switch_frame = value; }
        }

        public int DirectionFacing
        {
            get { return direction_facing; }
            set { direction_facing = value; }
        }

        public int AirbornFrames
        {
            get { return airborn_frames; }
            set { airborn_frames = value; }
        }

        public int LastGoodX
        {
            get { return last_good_x; }
            set { last_good_x = value; }
        }

        public int LastGoodY
        {
            get { return last_good_y; }
            set { last_good_y = value; }
        }

        //convenience function, not required.
        public NumberNpcProperties Props
        {
            // Looks the properties up on every access through EntityPropsIndex in
            // AssetManager.EntityAssets; the as cast yields null when that asset's Props is not a
            // NumberNpcProperties.
            get { return (AssetManager.EntityAssets[this.EntityPropsIndex].Props) as NumberNpcProperties; }
        }

        public string AttachedAnchor
        {
            // SubtractionNpcUpdater sets this to "LeftSide" or "RightSide" for the input slot a
            // number fills.
            get { return attached_anchor; }
            set { attached_anchor = value; }
        }
    }
}
