/*
 * Holds one global list and one fixed-size reference list per asset type, and keeps indices
 * between assets consistent when lists are compacted. UpdateAssets compacts each list in turn and
 * passes the returned remap array to every holder of indices into that list. Textures go to
 * sprites, tile sheets, maps and the texture ref list; sprites go to entities; entities go to
 * entity states, entity assets and maps; tile sheets go to maps; maps go to MapManager; sounds go
 * to entities. ReloadModifiedAssets drains the hot-reload queues that the file watchers fill, and
 * the type-keyed lookups pick a list from an asset type. The converters list files on disk for
 * property-grid dropdowns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.ComponentModel;

namespace SpriteEngine
{
	public static class AssetManager
	{
		/// <summary>
		/// Capacity passed to each ObjectRefList below.
		/// </summary>
		public const int max_asset_refs = 256;

		/// <summary>
		/// Each list watches its folder under the working directory for file writes when that
		/// folder exists at static initialization; otherwise its watcher raises no change events.
		/// </summary>
		public static AssetList<TextureAsset> TextureAssets = new AssetList<TextureAsset>("Images");
		public static AssetList<SpriteAsset> SpriteAssets = new AssetList<SpriteAsset>("Sprites");
		public static AssetList<EntityAsset> EntityAssets = new AssetList<EntityAsset>("Entities");
		public static AssetList<TileSheetAsset> TileSheetAssets = new AssetList<TileSheetAsset>("TileSheets");
		public static AssetList<MapAsset> MapAssets = new AssetList<MapAsset>("Maps");
		public static AssetList<SoundAsset> SoundAssets = new AssetList<SoundAsset>("Sounds");
		public static AssetList<GameplayTextAsset> GameplayAssets = new AssetList<GameplayTextAsset>("GameplaySpecialAssets");
		
		public static ObjectRefList TextureRefList = new ObjectRefList(max_asset_refs);
		public static ObjectRefList SpriteRefList = new ObjectRefList(max_asset_refs);
		public static ObjectRefList EntityRefList = new ObjectRefList(max_asset_refs);
		public static ObjectRefList TileSheetRefList = new ObjectRefList(max_asset_refs);
		public static ObjectRefList MapRefList = new ObjectRefList(max_asset_refs);
		public static ObjectRefList SoundRefList = new ObjectRefList(max_asset_refs);
		public static ObjectRefList GameplayRefList = new ObjectRefList(max_asset_refs);

		public static List<String> ModifiedAssets = new List<string>();

		/// <summary>
		/// Runs the stages in dependency order: a list is remapped into its dependents before those
		/// dependents compact themselves. A dead dependent therefore still holds current indices
		/// when its Destroy releases them, as SpriteAsset.Destroy does with its texture indices. A
		/// null remap array means the list removed nothing, and its stage is skipped.
		/// </summary>
		public static void UpdateAssets(Platform platform)
		{
			int[] remap_array = TextureAssets.UpdateObjectList(platform);
			if (remap_array != null)
			{
				// remap Sprite textures
				int asset_count = SpriteAssets.Count;
				// Remapping runs over every sprite, dead ones included; a removed texture turns
				// into -1, the null texture value that SpriteAsset skips.
				for (int i = 0; i < asset_count; i++)
					SpriteAssets[i].RemapTextures(remap_array);

				// remap TileSheet textures
				asset_count = TileSheetAssets.Count;
				for (int i = 0; i < asset_count; i++)
					TileSheetAssets[i].RemapTextures(remap_array);

				// remap Map textures
				asset_count = MapAssets.Count;
				for (int i = 0; i < asset_count; i++)
					MapAssets[i].RemapTextures(remap_array);

				TextureRefList.RemapObjects(remap_array);
			}

			// Sprites
			remap_array = SpriteAssets.UpdateObjectList(platform);
			if (remap_array != null)
			{
				// remap entity sprites
				int entity_count = EntityAssets.Count;
				for (int i = 0; i < entity_count; i++)
					EntityAssets[i].RemapSprites(remap_array);

				SpriteRefList.RemapObjects(remap_array);
			}

			// Entities
			remap_array = EntityAssets.UpdateObjectList(platform);
			if (remap_array != null)
			{
				// remap EntiyState indicies that point into the entity asset array
				int state_count = EntityManager.Entities.Count;
				// EntityPropsIndex indexes EntityAssets, so each entity state is sent through the
				// remap array; for example, with remap [0, -1, 1] an index of 2 becomes 1.
				for (int i = 0; i < state_count; i++)
					EntityManager.Entities[i].EntityPropsIndex = remap_array[EntityManager.Entities[i].EntityPropsIndex];

				int entity_count = EntityAssets.Count;
				for (int i = 0; i < entity_count; i++)
					EntityAssets[i].RemapEntities(remap_array);

				//update maps that reference these entities
				int asset_count = MapAssets.Count;
				for (int i = 0; i < asset_count; i++)
					MapAssets[i].RemapEntities(remap_array);

				EntityRefList.RemapObjects(remap_array);
			}

			// TileSheets
			remap_array = TileSheetAssets.UpdateObjectList(platform);
			if (remap_array != null)
			{
				//update maps that reference this tile_sheet
				int asset_count = MapAssets.Count;
				for (int i = 0; i < asset_count; i++)
					MapAssets[i].RemapTileSheets(remap_array);

				TileSheetRefList.RemapObjects(remap_array);
			}

			//Maps
			remap_array = MapAssets.UpdateObjectList(platform);
			if (remap_array != null)
			{
				MapManager.RemapMapAssets(remap_array);
				MapRefList.RemapObjects(remap_array);
			}

			//Sounds
			remap_array = SoundAssets.UpdateObjectList(platform);
			if (remap_array != null)
			{
				// remap entity sounds
				int entity_count = EntityAssets.Count;
				for (int i = 0; i < entity_count; i++)
					EntityAssets[i].RemapSounds(remap_array);

				SoundRefList.RemapObjects(remap_array);
			}
		}

		/// <summary>
		/// Drains each list's queue of file-change ids and reloads matching assets. The watchers
		/// only queue ids from their background threads, so the reload itself happens on the thread
		/// calling this.
		/// </summary>
		public static void ReloadModifiedAssets(Platform platform)
		{
			TextureAssets.ReloadAssets(platform);
			SpriteAssets.ReloadAssets(platform);
			EntityAssets.ReloadAssets(platform);
			TileSheetAssets.ReloadAssets(platform);
			MapAssets.ReloadAssets(platform);
			SoundAssets.ReloadAssets(platform);
			GameplayAssets.ReloadAssets(platform);
		}

		/// <summary>
		/// Returns the reference list for T by exact type match. The gameplay list matches types
		/// derived from GameplayTextAsset; IsSubclassOf is false for GameplayTextAsset itself, and
		/// that type, like any unmatched type, gives null.
		/// </summary>
		public static ObjectRefList GeRefList<T>() where T : Asset
		{
			if (typeof(T) == typeof(TextureAsset))
				return TextureRefList;
			else if (typeof(T) == typeof(SpriteAsset))
				return SpriteRefList;
			else if (typeof(T) == typeof(EntityAsset))
				return EntityRefList;
			else if (typeof(T) == typeof(TileSheetAsset))
				return TileSheetRefList;
			else if (typeof(T) == typeof(MapAsset))
				return MapRefList;
			else if (typeof(T) == typeof(SoundAsset))
				return SoundRefList;
			else if (typeof(T).IsSubclassOf(typeof(GameplayTextAsset)))
				return GameplayRefList;
			return null;
		}

		/// <summary>
		/// Uses the same dispatch as GeRefList but returns the asset at index from the matching
		/// list; an out-of-range index throws from the list indexer, and an unmatched type gives
		/// null.
		/// </summary>
		public static Asset GetAssetFromIndex(Type T, int index)
		{
			if (T == typeof(TextureAsset))
				return TextureAssets[index];
			else if (T == typeof(SpriteAsset))
				return SpriteAssets[index];
			else if (T == typeof(EntityAsset))
				return EntityAssets[index];
			else if (T == typeof(TileSheetAsset))
				return TileSheetAssets[index];
			else if (T == typeof(MapAsset))
				return MapAssets[index];
			else if (T == typeof(SoundAsset))
				return SoundAssets[index];
			else if (T.IsSubclassOf(typeof(GameplayTextAsset)))
				return GameplayAssets[index];
			return null;
		}

		public static T GetAssetFromIndex<T>(int index) where T : Asset
		{
			// The as cast yields null when the found asset is not a T.
			return GetAssetFromIndex(typeof(T), index) as T;
		}

	}

	/// <summary>
	/// StringConverter that offers the files of one folder under the working directory as standard
	/// values, for dropdowns in a property grid.
	/// </summary>
	public class FileListTypeConverter : StringConverter
	{
		public string FileDirectory;
		public string Extension;

		public FileListTypeConverter(string dir, string extension)
		{
			FileDirectory = dir;
			Extension = extension;
		}

		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			// Returning true makes the property grid show GetStandardValues as a dropdown.
			return true;
		}

		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			List<string> texs = new List<string>();
			try
			{
				string images_dir = Directory.GetCurrentDirectory() + "\\" + FileDirectory;
				string[] directory = Directory.GetFiles(images_dir);
				foreach (string file in directory)
				{
					// Strips the working directory and separator so values are relative paths such
					// as "Images\a.png", in that stored form whatever separator the system gives.
					string relative_name = file.Substring(Directory.GetCurrentDirectory().Length + 1).Replace('/', '\\');
					// The extension is matched anywhere in the relative name, not only at the end,
					// so "a.png.bak" also passes for ".png".
					if (relative_name.IndexOf(Extension) == -1)
						continue;
					texs.Add(relative_name);
				}
			}
			catch (Exception)
			{
			}
			// A missing folder or other listing error is swallowed; the result is the names
			// gathered before it, which is none when GetFiles itself fails.
			return new StandardValuesCollection(texs);
		}
	}

	public class TextureTypeConverter : FileListTypeConverter
	{
		/// <summary>
		/// Offers .png files from Images, the folder the texture asset list watches.
		/// </summary>
		public TextureTypeConverter() : base("Images", ".png") { }
	}

	public class SpriteTypeConverter : FileListTypeConverter
	{
		public SpriteTypeConverter() : base("Sprites", ".sprite") { }
	}

	public class MapTypeConverter : FileListTypeConverter
	{
		public MapTypeConverter() : base("Maps", ".map") { }
	}

	public class SoundTypeConverter : FileListTypeConverter
	{
		public SoundTypeConverter() : base("Sounds", ".wav") { }
	}

	public class SongTypeConverter : FileListTypeConverter
	{
		public SongTypeConverter() : base("Songs", ".mp3") { }
	}
}
