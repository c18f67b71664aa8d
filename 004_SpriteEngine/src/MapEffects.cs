/*
 * Map effects implement MapEffect's initialize, update, draw and destroy calls; MapEffectInfo
 * pairs a name hash with the effect and overrides types.
 */
using System;

namespace SpriteEngine
{
    public interface MapEffect
    {
        void Initialize(Map map, Platform platform, object overrides);
        void Destroy(Map map, Platform platform);
        void Update(Map map, Platform platform);
        void Draw(Map map, int camera_x, int camera_y, int res_width, int res_height, Platform platform);
    }

    public struct MapEffectInfo
    {
        public int NameHash;

        public Type OverridesType;
        public Type ClassType;
    }
}
