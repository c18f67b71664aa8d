/*
 * Creates map effects from a registry of types keyed by the hash of the class name.
 * RegisterMapEffectType records a class type and an optional overrides type. CreateMapEffect
 * hashes the requested name and walks the registry. For each matching entry it reads the JSON
 * overrides into the overrides type, if one is set, builds an instance with Activator and
 * initializes it with the map, platform and overrides. It returns null when nothing matches or no
 * matching entry yields a MapEffect.
 */
using LitJson;

namespace SpriteEngine
{
    [System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
    public class MapEffectOverrides
    {
    }

    public static class MapEffects
    {
        public static MapEffect CreateMapEffect(string effect_name, string overrides, Map map, Platform platform)
        {
            int effect_count = MapEffectTypes.Count;
            // Entries are compared only by string hash, so effect_name must hash the same as the
            // registered class name.
            int path_hash = effect_name.GetHashCode();

            // find the path type in the registered type library
            for (int i = 0; i < effect_count; ++i)
            {
                if (MapEffectTypes[i].NameHash == path_hash)
                {
                    // read the overrides
                    object path_overrides = null;
                    
					if (MapEffectTypes[i].OverridesType != null)
                    {
                        JsonReader json_reader = new JsonReader(overrides);
                        path_overrides = JsonMapper.ReadValue(MapEffectTypes[i].OverridesType, json_reader, false, null);
                    }

                    // create the effect
                    MapEffect effect = System.Activator.CreateInstance(MapEffectTypes[i].ClassType) as MapEffect;

                    // If the created object is not a MapEffect, the search goes on to later
                    // entries instead of returning.
                    if (null != effect)
                    {
                        effect.Initialize(map, platform, path_overrides);
                        return (effect);
                    }
                }
            }

            return null;
        }

        public static void RegisterMapEffectType(System.Type class_type, System.Type overrides_type)
        {
            MapEffectInfo info = new MapEffectInfo();
            // Only the bare class name is hashed, without its namespace, so CreateMapEffect must
            // be given that bare name.
            info.NameHash = class_type.Name.GetHashCode();
            info.ClassType = class_type;
            info.OverridesType = overrides_type;

            MapEffectTypes.Add(info);
        }

        public static System.Collections.Generic.List<MapEffectInfo> MapEffectTypes = new System.Collections.Generic.List<MapEffectInfo>();
    }
}
