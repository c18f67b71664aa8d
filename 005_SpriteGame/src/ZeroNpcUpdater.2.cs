/*
 * Drives a zero entity that falls under fixed gravity, stops on landing, waits a set number of
 * grounded frames, then fades out and destroys itself once fully transparent. Update advances the
 * delay counter; Draw reads it, lowers Alpha and does the destroy, so the fade speed follows draw
 * calls.
 */
using LitJson;
using SpriteEngine;

namespace SpriteGame
{
    public static class ZeroNpcUpdater
    {
        public static EntityState Initialize(
            EntityProperties props,
            EntityOverrides overrides,
            Platform platform
        )
        {
            ZeroNpcOverrides zero_overrides = overrides as ZeroNpcOverrides;

            ZeroNpcState ret = new ZeroNpcState();

            ZeroNpcProperties zero_props = props as ZeroNpcProperties;

            ret.Alpha = 1.0f;
            ret.DelayFrames = 0;
            // The fade starts once DelayFrames reaches this value; zero or less starts it on the
            // first draw.
            ret.DelayEndsOnFrame = zero_props.DelayBeforeFade;


            return ret;
        }

        public static void Update(EntityState entity_state, EntityProperties props, Platform platform)
        {
            ZeroNpcState state = entity_state as ZeroNpcState;
            ZeroNpcProperties zero_props = props as ZeroNpcProperties;


            TestBox moveBox = new TestBox();
            state.GetMoveBox(out moveBox);

            bool on_ground = false;
            MoveUpdater.Move(state, ref moveBox, out on_ground, 27);

            Animation.FrameAdvance(entity_state, "Idle", true, true);

            // Horizontal motion is also stopped on landing, so a dropped zero does not slide. The
            // delay before the fade counts only frames on the ground.
            if (on_ground)
            {
                state.XVelocity = 0;
                state.YVelocity = 0;
                state.DelayFrames += 1;
            }
        }

        public static void Draw(EntityState state, EntityProperties props, Platform platform)
        {
            platform.SetShader(Shader.DefaultAlpha);
            ZeroNpcState zero_state = state as ZeroNpcState;

            if (zero_state.DelayFrames >= zero_state.DelayEndsOnFrame)
            {
                if (zero_state.Alpha <= 0)
                {
                    EntityManager.DestroyEntity(platform,
                        zero_state.EntityIndex);
                    return;
                }

                platform.SetShaderColor(1, 1, 1, zero_state.Alpha);
                // Alpha falls by .001 per draw, so from 1.0 the fade lasts about 1000 draws before
                // the entity is destroyed.
                zero_state.Alpha -= .001f;
            }
            
            EntityManager.DefaultDrawEntity(state, platform);

            // Resets the shader colour so this entity's tint does not carry over to entities drawn
            // after it.
            platform.SetShaderColor(1, 1, 1, 1);
        }
    }
}
