/*
 * Registers every entity updater the game uses with its properties and overrides types, then the
 * fullscreen texture map effect; GameMain.Init calls it before any entity file is loaded. Updaters
 * with no custom data share the base EntityProperties and EntityOverrides.
 */
using SpriteEngine;

namespace SpriteGame
{
    /// <summary>
    /// Used to register all the entity actions and custom map effect types we define and want to use.
    /// Called once from the main game loop.
    /// </summary>
    public static class RegisterAll
    {
        public static void RegisterAllUpdaters()
        {
            // HeroUpdater uses custom properties but the base overrides type.
            EntityManager.RegisterUpdater(typeof(HeroUpdater), typeof(HeroProperties), typeof(EntityOverrides));
            EntityManager.RegisterUpdater(typeof(HeroSpawner), typeof (EntityProperties), typeof (EntityOverrides));
            EntityManager.RegisterUpdater(typeof(IdleNpcUpdater), typeof(IdleNpcProperties), typeof(IdleNpcOverrides));

            EntityManager.RegisterUpdater(typeof(StaticEffectUpdater), typeof(EntityProperties), typeof(EntityOverrides));
            EntityManager.RegisterUpdater(typeof(AttachedEffectUpdater), typeof(EntityProperties), typeof(EntityOverrides));
            EntityManager.RegisterUpdater(typeof(FloaterUpdater), typeof(FloaterProperties), typeof(FloaterOverrides));

            // The number, zero and negative updaters, whose entities GameMain.UpdateGame counts
            // when checking the solution.
            EntityManager.RegisterUpdater(typeof(NumberNpcUpdater), typeof(NumberNpcProperties), typeof(NumberNpcOverrides));
            EntityManager.RegisterUpdater(typeof(ZeroNpcUpdater), typeof(ZeroNpcProperties), typeof(ZeroNpcOverrides));
            EntityManager.RegisterUpdater(typeof(NegativeNpcUpdater), typeof(NegativeNpcProperties), typeof(NegativeNpcOverrides));

            // SubtractionNpcProperties derives from ContraptionNpcProperties rather than from
            // EntityProperties directly.
            EntityManager.RegisterUpdater(typeof(SubtractionNpcUpdater), typeof(SubtractionNpcProperties), typeof(SubtractionNpcOverrides));
            EntityManager.RegisterUpdater(typeof(GoalNpcUpdater), typeof(GoalNpcProperties), typeof(GoalNpcOverrides));
            EntityManager.RegisterUpdater(typeof(SquareRootNpcUpdater), typeof(SquareRootNpcProperties), typeof(SquareRootNpcOverrides));
            EntityManager.RegisterUpdater(typeof(TitleScreenUpdater), typeof(EntityProperties), typeof(EntityOverrides));

            // Map effects register only an effect type and its overrides type, without a
            // properties type.
            MapEffects.RegisterMapEffectType(typeof (FullscreenTextureMapEffect), typeof (FullscreenTextureMapEffectOverrides));

        }
    }
}
