/*
 * Initialize creates a fresh HeroState and ignores its props, overrides and platform; Update and
 * Draw have empty bodies, so this class adds no per-frame behaviour or drawing.
 */
using SpriteEngine;

namespace SpriteGame
{
    public static class HeroSpawner
    {
        public static EntityState Initialize(EntityProperties props, EntityOverrides overrides, Platform platform)
        {
            HeroState new_state = new HeroState();
            return new_state;
        }

        public static void Update(EntityState entity_state, EntityProperties props, Platform platform)
        {
			
        }

		public static void Draw( EntityState state, EntityProperties props, Platform platform )
		{
		}
    }
}
