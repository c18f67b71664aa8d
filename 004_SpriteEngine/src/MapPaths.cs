/*
 * Builds map paths from a registry keyed by the hash of a name given at registration.
 * CreateMapPath hashes the requested name and walks the registered entries. For each matching
 * entry it reads the JSON overrides into the overrides type, if one is set, creates the class with
 * Activator and initializes it with the map, platform and overrides. It returns null if no entry
 * yields a MapPath.
 */
using LitJson;

namespace SpriteEngine
{
    public static class MapPaths
    {
        public static MapPath CreateMapPath(string Path_name, string overrides, Map map, Platform platform)
        {
            int path_count = MapPathTypes.Count;
            int path_hash = Path_name.GetHashCode();

            // find the path type in the registered type library
            for (int i = 0; i < path_count; ++i)
            {
                if (MapPathTypes[i].NameHash == path_hash)
                {
                    // read the overrides
                    object path_overrides = null;

					if (MapPathTypes[i].OverridesType != null)
                    {
                        JsonReader json_reader = new JsonReader(overrides);
                        path_overrides = JsonMapper.ReadValue(MapPathTypes[i].OverridesType, json_reader, false, null);
                    }

                    // create the path
                    MapPath path = System.Activator.CreateInstance(MapPathTypes[i].ClassType) as MapPath;
                    if (null != path)
                    {
                        path.Initialize(map, platform, path_overrides);
                        return (path);
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// The key is the caller-supplied name, not the class name, and duplicate names are all
        /// kept; lookup tries them in registration order.
        /// </summary>
        public static void RegisterMapPathType(string name, System.Type class_type, System.Type overrides_type)
        {
            MapPathInfo info = new MapPathInfo();
            info.NameHash = name.GetHashCode();
            info.ClassType = class_type;
            info.OverridesType = overrides_type;

            MapPathTypes.Add(info);
        }

        public static System.Collections.Generic.List<MapPathInfo> MapPathTypes = new System.Collections.Generic.List<MapPathInfo>();

    }
}
