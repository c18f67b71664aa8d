/*
 * Moves a floater back and forth horizontally in fixed point, where 128 subpixel units make one
 * pixel. InitializeOverrides copies property defaults into the overrides, and Initialize turns
 * those override values into a starting state with a leg length in frames. Update alternates
 * between Holding, which counts HoldFrames down, and Floating, which shifts the position by
 * Velocity subpixels per frame. Each hold ends by reversing FlipX and starting a leg as long as
 * the one just finished.
 */
using SpriteEngine;

namespace SpriteGame
{
    public static class FloaterUpdater
    {
        public static EntityState Initialize(EntityProperties props, EntityOverrides overrides, Platform platform)
        {
            FloaterState new_state = new FloaterState();
            FloaterOverrides floater_overrides = overrides as FloaterOverrides;
            // With MoveDistance zero or negative, MoveBackFrames and Velocity are not set here, so
            // the state keeps its own starting values for them.
            if ( floater_overrides.MoveDistance > 0 )
            {
                // Pixels become subpixels and are divided by the per-frame speed with integer
                // truncation, e.g. distance 64 at velocity 32 gives 128*64/32 = 256 frames;
                // Velocity must be non-zero or the division throws.
                new_state.MoveBackFrames = ( 128 * floater_overrides.MoveDistance ) / floater_overrides.Velocity;
                new_state.Velocity = floater_overrides.Velocity;
            }
            new_state.MaxHoldFrames = floater_overrides.MaxHoldFrames;
            return new_state;
        }

        public static void Update(EntityState entity_state, EntityProperties props, Platform platform)
        {
            FloaterState floater_state = entity_state as FloaterState;

            Animation.FrameAdvance(floater_state, "Idle", true, true);

            switch (floater_state.StateIndex)
            {
                case FloaterStateIndex.Holding:
                    {
                        --floater_state.HoldFrames;
                        if ( floater_state.HoldFrames <= 0 )
                        {
                            floater_state.FlipX = !floater_state.FlipX;
                            // The frames counted during the previous leg become this leg's length,
                            // and the counter restarts so it can time the return leg.
                            floater_state.MoveFrames = floater_state.MoveBackFrames;
                            floater_state.MoveBackFrames = 0;
                            floater_state.StateIndex = FloaterStateIndex.Floating;
                        }
                    } break;
                case FloaterStateIndex.Floating:
                    {
                        if (floater_state.FlipX)
                        {
                            floater_state.SubPixelX += floater_state.Velocity;
                            // Whole pixels are carried out of the accumulator: SubPixelX 100 plus
                            // velocity 60 is 160, which becomes 32 with XPos one higher.
                            while( floater_state.SubPixelX > 127 )
                            {
                                floater_state.SubPixelX -= 128;
                                ++floater_state.XPos;
                            }
                        }
                        else
                        {
                            floater_state.SubPixelX -= floater_state.Velocity;
                            // Mirror of the carry above: a negative remainder borrows one pixel,
                            // so -20 becomes 108 and XPos drops by one.
                            while (floater_state.SubPixelX < 0)
                            {
                                floater_state.SubPixelX += 128;
                                --floater_state.XPos;
                            }
                        }
                        --floater_state.MoveFrames;
                        ++floater_state.MoveBackFrames;

                        if ( floater_state.MoveFrames <= 0 )
                        {
                            floater_state.HoldFrames = floater_state.MaxHoldFrames;
                            floater_state.StateIndex = FloaterStateIndex.Holding;
                        }
                    } break;
            }
        }
        public static void InitializeOverrides(EntityOverrides overrides, EntityProperties props)
        {
            FloaterOverrides floater_overrides = overrides as FloaterOverrides;
            FloaterProperties floater_props = props as FloaterProperties;

            floater_overrides.Velocity = floater_props.DefaultVelocity;
            floater_overrides.MaxHoldFrames = floater_props.DefaultMaxHoldFrames;
            floater_overrides.MoveDistance = floater_props.DefaultMoveDistance;
        }
    }
}
