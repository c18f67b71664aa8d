/*
 * Keeps a registry of map volume types keyed by the hash of their name and builds volumes from it.
 * RegisterMapVolumeType records the class and an optional overrides type. CreateMapVolume finds
 * the first entry with a matching hash and deserializes the overrides JSON into that type with
 * LitJson. It then creates the class through its parameterless constructor and hands both to
 * Initialize.
 */
using System;
using System.Collections.Generic;
using LitJson;

namespace SpriteEngine
{
	public static class MapVolumes
	{
		public static List<MapVolumeInfo> MapVolumeTypes = new List<MapVolumeInfo>();

		public static MapVolume CreateMapVolume(String volume_name, String overrides, Map map, int volume_index, Platform platform)
		{
			int count = MapVolumeTypes.Count;
			int name_hash = volume_name.GetHashCode();
			for (int i = 0; i < count; ++i)
			{
				if (MapVolumeTypes[i].NameHash == name_hash)
				{
					object override_class = null;
					if (MapVolumeTypes[i].OverridesType != null)
					{
						JsonReader reader = new JsonReader(overrides);
						override_class = JsonMapper.ReadValue(MapVolumeTypes[i].OverridesType, reader, false, null);
					}
					// An instance that is not a MapVolume is skipped and the search continues;
					// with no usable match the method returns null.
					MapVolume volume = Activator.CreateInstance(MapVolumeTypes[i].ClassType) as MapVolume;
					if (volume != null)
					{
						volume.Initialize(map, volume_index, platform, override_class);
						return volume;
					}
				}
			}
			return null;
		}

		public static void RegisterMapVolumeType(String name, Type class_type, Type overrides_type)
		{
			MapVolumeInfo map_volume_info = new MapVolumeInfo();
			map_volume_info.NameHash = name.GetHashCode();
			map_volume_info.ClassType = class_type;
			map_volume_info.OverridesType = overrides_type;
			MapVolumeTypes.Add(map_volume_info);
		}
	}
}
