/*
 * Map paths implement MapPath's initialize, update, draw and destroy calls; MapPathInfo pairs a
 * name hash with the path and overrides types.
 */
using System;

namespace SpriteEngine
{
    public interface MapPath
    {
        void Initialize(Map map, Platform platform, object overrides);
        void Destroy(Map map, Platform platform);
        void Update(Map map, Platform platform);
        void Draw(Map map, int camera_x, int camera_y, int res_width, int res_height, Platform platform);
    }

    public struct MapPathInfo
    {
        public int NameHash;

        public Type OverridesType;
        public Type ClassType;
    }
}
