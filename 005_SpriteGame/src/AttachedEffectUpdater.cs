/*
 * Keeps an effect sprite following another entity at a fixed offset. SetAttachment makes the
 * target the effect's update parent and records the offset between their positions at that moment.
 * Each Update then advances the effect's "Anim" animation and moves the effect to the target's
 * position plus that offset. It destroys the effect once the parent reference yields no state.
 * Both methods act only on AttachedEffectState instances, as returned by Initialize, and leave any
 * other state untouched.
 */
namespace SpriteGame
{
    public class AttachedEffectUpdater
    {

        public AttachedEffectUpdater()
        {
        }

        public static SpriteEngine.EntityState Initialize(
            SpriteEngine.EntityProperties props,
            SpriteEngine.EntityOverrides overrides,
            SpriteEngine.Platform platform)
        {
            return new AttachedEffectState();
        }

        public static void SetAttachment(SpriteEngine.EntityState attached_effect, SpriteEngine.EntityState attached_entity)
        {
            AttachedEffectState effect_state = attached_effect as AttachedEffectState;
            if (effect_state != null)
            {
                effect_state.UpdateParent.CreateReference(attached_entity.EntityIndex);

                // The offset is taken once, from current positions: an effect at (110, 40) and an
                // entity at (100, 30) give an offset of (10, 10).
                effect_state.OffsetX = attached_effect.XPos - attached_entity.XPos;
                effect_state.OffsetY = attached_effect.YPos - attached_entity.YPos;
            }
        }

        public static void Update(SpriteEngine.EntityState entity_state, SpriteEngine.EntityProperties props, SpriteEngine.Platform platform)
        {
            SpriteEngine.Animation.FrameAdvance(entity_state, "Anim", true, false);

            AttachedEffectState effect_state = entity_state as AttachedEffectState;
            if (effect_state != null)
            {
                SpriteEngine.EntityState attached_entity_state = effect_state.UpdateParent.GetEntityState();

                if (attached_entity_state != null)
                {
                    entity_state.XPos = attached_entity_state.XPos + effect_state.OffsetX;
                    entity_state.YPos = attached_entity_state.YPos + effect_state.OffsetY;

                    // Position is rebuilt from the parent on every frame before this shift, so the
                    // half-frame shift never accumulates; for example, a 32-pixel-wide frame moves
                    // 16 pixels left.
                    entity_state.XPos -= entity_state.FrameWidth / 2;
                    entity_state.YPos -= entity_state.FrameHeight / 2;
                }
                else
                {
                    // Once the parent reference gives no state, the effect removes itself.
                    SpriteEngine.EntityManager.DestroyEntity(platform, entity_state.EntityIndex);
                }
            }
        }
    }
}
