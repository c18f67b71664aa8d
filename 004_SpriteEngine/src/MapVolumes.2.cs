/*
 * Works like MapEffect, except every call also receives the volume's index; MapVolumeInfo pairs a
 * name hash with the volume and overrides types.
 */
using System;

namespace SpriteEngine
{
    public interface MapVolume
    {
        void Initialize(Map map, int volume_index, Platform platform, object overrides);
        void Destroy(Map map, int volume_index, Platform platform);
        void Update(Map map, int volume_index, Platform platform);
    }

    public struct MapVolumeInfo
    {
        public int NameHash;

        public Type OverridesType;
        public Type ClassType;
    }
}
