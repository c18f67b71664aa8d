/*
 * Owns the list of loaded maps and a combined layer order that interleaves map layers with entity
 * drawing. Maps are created from map assets, by file name or by index. Each creation rebuilds
 * LayerOrders by collecting every layer of every map and sorting by Order. Draw then walks that
 * order, drawing entities and map layers in turn. Each layer entry's MapIndex is a position in
 * LoadedMaps, so LayerOrders has to be rebuilt whenever that list changes.
 */
namespace SpriteEngine
{
    public static class MapManager
    {
        public static System.Collections.Generic.List<Map> LoadedMaps = new System.Collections.Generic.List<Map>();

        public static void CreateMap(string map_file_name, Platform platform)
        {
            // find the map file in the map assets
            int file_hash = Sprite.SpriteHash.FileNameHash(map_file_name);
            // Every map asset whose id equals the file-name hash gets its own Map, so one name can
            // create several maps or none.
            for (int i = 0, clen = AssetManager.MapAssets.Count; i < clen; ++i)
            {
                // multiple maps can reference the same file, create one of each
                if (AssetManager.MapAssets[i].AssetId == file_hash)
                {
                    CreateMap(i, platform);
                }
            }

            UpdateLayerOrders();
        }

        /// <summary>
        /// The new map is appended to LoadedMaps, so its position there is the old count, and that
        /// is the index GetAllLayers receives on the rebuild.
        /// </summary>
        public static void CreateMap(int map_asset_index, Platform platform)
        {
            MapAsset asset = AssetManager.MapAssets[map_asset_index];
            Map map = new Map();
            map.CreateMap(map_asset_index, platform);
            LoadedMaps.Add(map);

            UpdateLayerOrders();
        }

        public static void DestroyAllMaps(Platform platform)
        {
            for (int i = 0, clen = LoadedMaps.Count; i < clen; ++i)
            {
                LoadedMaps[i].Destroy(platform);
            }
            // The list is replaced only after every map has been destroyed, and clearing
            // LayerOrders keeps Draw from indexing maps that are gone.
            LoadedMaps = new System.Collections.Generic.List<Map>();
            LayerOrders.Clear();
        }

        public static void UpdateMaps()
        {
            for (int i = 0, clen = LoadedMaps.Count; i < clen; ++i)
            {
                LoadedMaps[i].UpdateAnimatedTiles();
            }
        }

        public static void Draw(int camera_x, int camera_y, int res_width, int res_height, Platform platform)
        {
            // we need to draw everything in layer order, so we need to create the layer ordering
            // from the maps and the entities
            int current_entity_index = 0;
            // Each DrawEntities call resumes at the index the previous call returned, with the
            // next layer's Order as its limit, and that layer is drawn after those entities.
            long[] sorted_entities = EntityManager.SortEntities();

            for (int i = 0, clen = LayerOrders.Count; i < clen; ++i)
            {
                current_entity_index = EntityManager.DrawEntities(platform, sorted_entities, current_entity_index, LayerOrders[i].Order);
                LoadedMaps[LayerOrders[i].MapIndex].DrawLayer(LayerOrders[i].Type, LayerOrders[i].Index, camera_x, camera_y, res_width, res_height, platform);
            }

            // draw entities on top of 
            EntityManager.DrawEntities(platform, sorted_entities, current_entity_index, 1000000);
        }

        public static void RemapMapAssets(int[] remap_array)
        {
            for(int i = 0, clen = LoadedMaps.Count; i < clen; ++i)
            {
                LoadedMaps[i].RemapAsset(remap_array);
            }
        }

        /// <summary>
        /// The list is cleared first because GetAllLayers is given the same list each time.
        /// </summary>
        public static void UpdateLayerOrders()
        {
            LayerOrders.Clear();
            // fill up the array with all layers of all loaded levels.
            for (int i = 0, clen = LoadedMaps.Count; i < clen; ++i)
            {
                LoadedMaps[i].GetAllLayers(LayerOrders, i);
            }

            // Sorted by Order only; List.Sort is not stable, so layers that share an Order value
            // may come out in any relative order.
            LayerOrders.Sort(delegate(MapLayerOrder s1, MapLayerOrder s2) { return s1.Order.CompareTo(s2.Order); });
        }

        public static System.Type MapPropertiesType;

        public static System.Collections.Generic.List<MapLayerOrder> LayerOrders = new System.Collections.Generic.List<MapLayerOrder>();
    }
}
