/*
 * A map read from JSON, plus the asset indexes of everything the map depends on. Load only parses
 * the file and sets the load state and is meant to run off the main thread. FinalizeLoad then
 * calls AssetLoader.LoadAsset for every tile sheet, listed entity and background image and keeps
 * the returned indexes. Destroy releases those references, AreReferencedAssetsLoaded checks them,
 * and the Remap methods rewrite the indexes when the stores they point into are renumbered.
 */
using System;
using System.Collections.Generic;

namespace SpriteEngine
{
    public class MapAsset : Asset
    {
        private Sprite.MapData m_map_data;

        // when finished loading will create a list of tilesheets, layers and layer orders
        private List<MapAssetTileSheet> m_tile_sheets = new List<MapAssetTileSheet>();
        /// <summary>
        /// Texture indexes of the background images in file order; -1 where LoadAsset matched no
        /// extension.
        /// </summary>
        private List<int> m_images = new List<int>();
        /// <summary>
        /// Entity asset indexes in LoadEntities order; -1 where nothing was loaded.
        /// </summary>
        private List<int> m_entities = new List<int>();

        public Sprite.MapData MapData
        {
            get { return m_map_data; }
        }

		public List<MapAssetTileSheet> TileSheets
		{
			get { return m_tile_sheets; }
		}

		public List<int> Images
		{
			get { return m_images; }
		}

        // used for making fake map assets for runtime created levels
        public void FakeLoad(Sprite.MapData map_data)
        {
            // The data arrives already parsed, so the asset is marked loaded and goes straight to
            // the finalize queue without a worker load. Every fake map gets the same path and
            // therefore the same id.
            m_map_data = map_data;
            m_asset_state = AssetState.kLoaded;

            m_asset_path = "FakeMap";
            m_asset_id = Sprite.SpriteHash.FileNameHash(m_asset_path);
            m_asset_state = AssetState.kLoaded;

            AssetLoader.MarkAssetAsLoaded(this);
        }

        /// <summary>
        /// remap_array maps an old tile-sheet store index to its new one. With remap_array = {2, 0,
        /// 1}, a sheet stored at index 0 then points at 2.
        /// </summary>
        public void RemapTileSheets(int[] remap_array)
        {
            int count = m_tile_sheets.Count;
            for (int i = 0; i < count; ++i)
            {
                // The list hands out copies of the struct, so each entry is rebuilt with the new
                // index and stored back.
                MapAssetTileSheet sheet;
                sheet.TileSheetAssetIndex = remap_array[m_tile_sheets[i].TileSheetAssetIndex];
                sheet.TileSheetLayerIndex = m_tile_sheets[i].TileSheetLayerIndex;
                sheet.TileSheetIndex = m_tile_sheets[i].TileSheetIndex;
                sheet.LayerOrder = m_tile_sheets[i].LayerOrder;

                m_tile_sheets[i] = sheet;
            }
        }

        public void RemapTextures(int[] remap_array)
        {
            int count = m_images.Count;
            for (int i = 0; i < count; ++i)
            {
                // -1 marks an image that never loaded, and it stays -1.
                if (m_images[i] != -1)
                {
                    m_images[i] = remap_array[m_images[i]];
                }
            }
        }

        public void RemapEntities(int[] remap_array)
        {
            int count = m_entities.Count;
            for (int i = 0; i < count; ++i)
            {
                if (m_entities[i] != -1)
                {
                    m_entities[i] = remap_array[m_entities[i]];
                }
            }
        }

        // needs to be thread safe!
        public override void Load(string asset_path, Platform platform)
        {
            base.Load(asset_path, platform);

            try
            {

                // A read or parse error and a null parse result both end in kLoadingFailed, which
                // is the state AssetLoader.Update checks before finalizing.
                string asset_contents = platform.ReadAllText(asset_path);

                m_map_data = LitJson.JsonMapper.ToObject<Sprite.MapData>(asset_contents);

                if (m_map_data != null)
                {
                    m_asset_state = AssetState.kLoaded;
                }
                else
                {
                    m_asset_state = AssetState.kLoadingFailed;
                }
            }
            catch (Exception)
            {
                m_asset_state = AssetState.kLoadingFailed;
            }
        }

        public override void FinalizeLoad(Platform platform)
        {
            base.FinalizeLoad(platform);

            // Counts tile layers so each sheet records its layer, while tilesheet_index restarts
            // at 0 for each layer. Example: layers with two sheets and one sheet give the pairs
            // (0,0), (0,1) and (1,0).
            int image_layer_index = 0;

            foreach (var tile_layer in m_map_data.TileLayers)
            {
                int tilesheet_index = 0;

                foreach (var tilesheet in tile_layer.TileSheets)
                {
                    MapAssetTileSheet map_asset_sheet;
                    // Each LoadAsset call either shares a stored sheet or starts a new load;
                    // either way it holds one reference, which Destroy later releases.
                    map_asset_sheet.TileSheetAssetIndex = AssetLoader.LoadAsset(platform, tilesheet.TileSheetFile);
                    map_asset_sheet.TileSheetLayerIndex = image_layer_index;
                    map_asset_sheet.TileSheetIndex = tilesheet_index;
                    map_asset_sheet.LayerOrder = tile_layer.LayerOrder;

                    m_tile_sheets.Add(map_asset_sheet);
                    tilesheet_index++;
                }

                image_layer_index++;
            }

            int entity_count = m_map_data.LoadEntities.Count;
            for (int i = 0; i < entity_count; ++i)
            {
                m_entities.Add(AssetLoader.LoadAsset(platform, m_map_data.LoadEntities[i]));
            }

            foreach (var background in m_map_data.BackgroundLayers)
            {
                m_images.Add(AssetLoader.LoadAsset(platform, background.ImageFile));
            }
        }

        /// <summary>
        /// Releases what FinalizeLoad acquired; -1 image and entity entries were never referenced
        /// and are skipped.
        /// </summary>
        public override void Destroy(Platform platform)
        {
            // unreference all tilesheets, textures and entities
            int count = m_tile_sheets.Count;
            for (int i = 0; i < count; ++i)
            {
                AssetManager.TileSheetAssets[m_tile_sheets[i].TileSheetAssetIndex].DecRef();
            }

            count = m_images.Count;
            for (int i = 0; i < count; ++i)
            {
                if (m_images[i] != -1)
                {
                    AssetManager.TextureAssets[m_images[i]].DecRef();
                }
            }

            count = m_entities.Count;
            for (int i = 0; i < count; ++i)
            {
                if (m_entities[i] != -1)
                {
                    AssetManager.EntityAssets[m_entities[i]].DecRef();
                }
            }
        }

        public override void Dereferenced()
        {
            AssetManager.MapAssets.DeleteObject(this);
        }

        /// <summary>
        /// True only when this map has finished loading and every tile sheet and every loaded
        /// entity asset reports the same for itself, recursively.
        /// </summary>
        public override bool AreReferencedAssetsLoaded()
        {
            if (!IsAssetLoadingComplete)
            {
                return false;
            }

            int count = m_tile_sheets.Count;
            for (int i = 0; i < count; ++i)
            {
                if (!AssetManager.TileSheetAssets[m_tile_sheets[i].TileSheetAssetIndex].AreReferencedAssetsLoaded())
                {
                    return false;
                }
            }

            count = m_entities.Count;
            for (int i = 0; i < count; ++i)
            {
                if (m_entities[i] != -1)
                {
                    if (!AssetManager.EntityAssets[m_entities[i]].AreReferencedAssetsLoaded())
                    {
                        return false;
                    }
                }
            }

            return true;  // this asset and all dependant assets have loaded
        }
    }
}
