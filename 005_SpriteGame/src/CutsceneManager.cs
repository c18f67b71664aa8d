/*
 * Global switches a cutscene sets in place of the hero's left, right, dash and attack input.
 * IsHeroControlled reports only CutsceneActive, which TitleScreenUpdater turns on.
 */
using System;

namespace SpriteGame
{
    // This class allows cutscenes to control hero behaviours.
    public static class CutsceneManager
    {
        public static Boolean HeroLeft;
        public static Boolean HeroRight;
        public static Boolean HeroDash;
        public static Boolean HeroAttack;
        public static Boolean CutsceneActive;

        public static Boolean IsHeroControlled()
        {
            return CutsceneActive;
        }

        public static void Update(SpriteEngine.Platform platform, SpriteEngine.EntityState hero_state)
        {
      
        }
    }


}
