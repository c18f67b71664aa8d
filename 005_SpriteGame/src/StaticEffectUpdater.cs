/*
 * One-shot effect. Initialize gives a plain entity state, and Update plays "Anim" and destroys the
 * entity once FrameAdvance reports it finished. The effect therefore lives exactly as long as its
 * animation.
 */
namespace SpriteGame
{
    public class StaticEffectUpdater
    {

        public static SpriteEngine.EntityState Initialize(
            SpriteEngine.EntityProperties props,
            SpriteEngine.EntityOverrides overrides,
            SpriteEngine.Platform platform)
        {
            return new SpriteEngine.EntityState();
        }

        public static void Update(SpriteEngine.EntityState entity_state, SpriteEngine.EntityProperties props, SpriteEngine.Platform platform)
        {
            // when animation ends, destroy it
            if (SpriteEngine.Animation.FrameAdvance(entity_state, "Anim", true, false))
                SpriteEngine.EntityManager.DestroyEntity(platform, entity_state.EntityIndex);
        }
    }
}
