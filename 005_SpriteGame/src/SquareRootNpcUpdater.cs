/*
 * Runs the square-root contraption. Initialize gives it one input anchor named "Input". Each
 * Update looks for a number entity connected there and becomes that entity's update parent. It
 * then either replaces a perfect square with two copies of its root or starts a failure.
 * PlayingReaction keeps the chosen animation advancing over later frames until it finishes, and
 * then the contraption returns to Idle.
 */
using System;

namespace SpriteGame
{
    public static class SquareRootNpcUpdater
    {

        public static SpriteEngine.EntityState Initialize(SpriteEngine.EntityProperties props, SpriteEngine.EntityOverrides overrides, SpriteEngine.Platform platform)
        {

            SquareRootNpcOverrides entity_overrides = overrides as SquareRootNpcOverrides;
            SquareRootNpcState state = new SquareRootNpcState();

            state.Inputs = new SpriteEngine.EntityReference[1];
            state.AnchorNames = new String[1];

            state.AnchorNames[0] = "Input";

            state.PlayingReaction = false;

            return state;
        }



        public static void Update(SpriteEngine.EntityState entity_state, SpriteEngine.EntityProperties props, SpriteEngine.Platform platform)
        {

            ContraptionNpcUpdater.AddEventSources(entity_state);

            SquareRootNpcState state = entity_state as SquareRootNpcState;

            NumberNpcState number = state.Inputs[0].GetEntityState() as NumberNpcState;

            // did we find anything connected to our input anchor?
            if (number != null)
            {
                number.UpdateParent.CreateReference(state.EntityIndex);
                number.AttachedAnchor = state.AnchorNames[0];

                // Only 4 and 9 pass. For 9, Result becomes 3, the 9 is destroyed, and two 3s spawn
                // 7 pixels left and right of its position on the same layer.
                if (number.Props.Number == 4 || number.Props.Number == 9)
                {

                    state.Result = (int)Math.Sqrt(number.Props.Number);
                    Int32 x = number.XPos;
                    Int32 y = number.YPos;
                    int layer_order = number.LayerOrder;

                    SpriteEngine.EntityManager.DestroyEntity(platform, number.EntityIndex);
                    state.Inputs[0].DestroyReference();

                    NumberUtil.SpawnNumber(state.Result, x - 7, y, layer_order, platform);
                    NumberUtil.SpawnNumber(state.Result, x + 7, y, layer_order, platform);
                    state.PlayingReaction = true;
                }
                else
                {
                    // Result is not set here. It is 0 at first and again after each finished
                    // success, so the Fail branch below is chosen.
                    state.PlayingReaction = true;  //  else do failure animation
                }
                
            }

          
            
            
            if (state.PlayingReaction)
            {
                // A Result of 2 or 3 marks a success in progress; the reaction ends when
                // FrameAdvance returns true.
                if (state.Result == 3 || state.Result ==2 )
                {
                    if (SpriteEngine.Animation.FrameAdvance(state, "Success", true, false))
                    {
                        state.PlayingReaction = false;
                        SpriteEngine.Animation.FrameAdvance(state, "Idle", true, true);
                        state.Result = 0;
                    }
                }
                else
                {
                    if (SpriteEngine.Animation.FrameAdvance(state, "Fail", false, false))
                    {
                        state.PlayingReaction = false;
                        SpriteEngine.Animation.FrameAdvance(state, "Idle", true, true);
                        // After a failure the number stays in place but is released: both its
                        // update parent and the contraption's input reference are dropped.
                        number.UpdateParent.DestroyReference();
                        state.Inputs[0].DestroyReference();
                    }
                }



            }

        }
    }


    public class SquareRootNpcProperties : ContraptionNpcProperties
    {

    }

}
