/*
 * Keeps the editable state of a sprite map: tile, image, entity and effect layers, the current
 * brush, the mouse highlight, a rubber-band selection, dragging and a private clipboard. It
 * converts all of this to and from the MapData JSON format through LitJson. Mouse calls
 * (SetMousePos, LeftClick, LeftMouseUp, RightClick) place, select or drag according to which kind
 * of layer is current, and only one kind is current at a time. Tile sheets, textures, entity
 * assets and sprites load asynchronously, and chained load callbacks fill the tile and animation
 * lookups and the entity overrides and sizes, finding their entries by indices into lists that
 * only grow until Reset. Draw paints the layers in LayerOrder and then overlays the highlight and
 * the selection outlines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows.Forms.Design;

using SpriteEngine;
using Sprite;
using SpriteVector2 = Microsoft.Xna.Framework.Vector2;
using SpriteVector3 = Microsoft.Xna.Framework.Vector3;
using SpriteVector4 = Microsoft.Xna.Framework.Vector4;
using SpriteDictionary = System.Collections.Generic.Dictionary<object, object>;
using SpriteBoundingVolume = Microsoft.Xna.Framework.BoundingBox;
using SpriteBoundingRectangle = Microsoft.Xna.Framework.Rectangle;
using SpriteSilverlightVertexBuffer = System.Object;
using SpriteSilverlightIndexBuffer = System.Object;
using SpriteXnaVertexBuffer = System.Object;
using SpriteXnaIndexBuffer = System.Object;
using SpriteXnaTexture = System.Object;
using SpriteXnaGraphicsDevice = System.Object;
using SpriteXnaRenderTarget2D = System.Object;
using SpriteXnaSpriteBatch = System.Object;
using System.Windows.Forms;
using System.IO;
using LitJson;

namespace SpriteMapEditor
{
    /// <summary>
    /// Positions are map pixels throughout. Each "current layer" index is -1 when no layer of that
    /// kind is current, and highlight and selection indices point into the current layer's list.
    /// </summary>
    public class MapBuilder
    {
        /// <summary>
        /// object_select_cb receives whatever should be shown for editing: the map properties
        /// object, an EntitySelectInfo, or null to clear. refresh_select_cb is called with an
        /// effect layer after EffectLayerModified replaces its overrides.
        /// </summary>
        public MapBuilder(SpritePlatformWin.WinPlatform platform,
            SelectObjectCB object_select_cb,
            RefreshSelectCB refresh_select_cb)
        {
            m_platform = platform;
            m_object_select_cb = object_select_cb;
            m_refresh_select_cb = refresh_select_cb;
        }

        /// <summary>
        /// Returns the live list itself, so its indices are the ones SetTileLayer, RenameTileLayer
        /// and DestroyTileLayer take.
        /// </summary>
        public List<MapBuilderTileLayer> TileLayers => m_tile_layers;

        public List<MapBuilderImageLayer> ImageLayers => m_image_layers;

        public List<MapBuilderEntityLayer> EntityLayers => m_entity_layers;

        public List<MapBuilderEffectLayer> EffectLayers => m_effect_layers;

        public Platform Platform => m_platform;

        public bool Playing { get; set; }

        /// <summary>
        /// The extents from CalculateExtents start at 0 on every side, so they always include the
        /// origin. They are built from tile and entity top-left corners, not from far edges.
        /// </summary>
        public int MinX => m_min_x;

        public int MinY => m_min_y;

        public int MaxX => m_max_x;

        public int MaxY => m_max_y;

        /// <summary>
        /// Copy subtracts this from tile positions and Paste adds the value then current, so pasted
        /// tiles keep their offset from whatever point the caller sets here before each call.
        /// </summary>
        public int ClipboardRelativeX { get; set; }

        public int ClipboardRelativeY { get; set; }

        /// <summary>
        /// Releases every asset reference and vertex buffer the builder holds, then starts again
        /// with empty collections. m_map_properties, m_new_layer_order and the clipboard are left
        /// unchanged. Load calls this only after the file has parsed, so a file that fails to
        /// parse leaves the current map in place.
        /// </summary>
        public void Reset()
        {
            // Each tile layer's own sheet references are released here. The layers themselves are
            // dropped when the collections are replaced below.
            foreach (MapBuilderTileLayer tile_layer in m_tile_layers)
            {
                foreach (var tile_sheet in tile_layer.TileSheets)
                {
                    tile_sheet.DestroyReference();
                }
            }

            // Every looked-up tile frame owns eight vertex buffers, one per flag value 0 to 7 as
            // built in TileSheetTextureLoadCallback, plus one texture reference, and all nine are
            // released.
            foreach (var tile_sheet in m_tile_lookup)
            {
                for (int i = 0; i < 8; i++)
                {
                    m_platform.DestroyVertexBuffer(tile_sheet.Value.VertexBuffer[i]);
                }

                tile_sheet.Value.TextureReference.DestroyReference();
            }

            foreach (var data in m_loading_tile_sheets)
            {
                data.TileSheetReference.DestroyReference();
            }

            // Texture load entries hold two references each, the sheet and the texture, so both
            // are released.
            foreach (var data in m_loading_tile_textures)
            {
                data.TextureReference.DestroyReference();
                data.TileSheetReference.DestroyReference();
            }

            // An image info entry whose texture never finished loading may still have a null
            // buffer here.
            foreach (var image_layer in m_image_layer_info)
            {
                m_platform.DestroyVertexBuffer(image_layer.VertexBuffer);
                image_layer.TextureReference.DestroyReference();
            }

            foreach (var entity_asset in m_loaded_entity_assets)
            {
                entity_asset.DestroyReference();
            }

            m_tile_layers = new List<MapBuilderTileLayer>();
            m_tile_lookup = new Dictionary<long, MapBuilderTileSheetTileData>();
            m_anim_lookup = new Dictionary<long, MapBuilderTileSheetAnim>();

            m_image_layers = new List<MapBuilderImageLayer>();
            m_image_layer_info = new List<MapBuilderImageLayerInfo>();

            m_entity_layers = new List<MapBuilderEntityLayer>();
            m_effect_layers = new List<MapBuilderEffectLayer>();

            m_cur_tile_layer = -1;
            // The brush's sheet reference is released, but the field is kept, and SetTile or
            // SetAnimatedTile create a fresh reference in it.
            m_cur_tile_sheet.DestroyReference();
            m_cur_tile_hash = -1;
            m_cur_tile_sheet_asset_id = 0;

            m_cur_image_layer = -1;
            m_cur_image_layer_info_index = -1;

            m_cur_entity_layer = -1;
            m_cur_entity_load_index = -1;

            m_cur_effect_layer = -1;

            // The load-tracking lists and the set of started sheet paths are emptied last, so
            // LoadTileSheetTiles and LoadEntity start new loads for the next map.
            m_loading_tile_sheets = new List<MapBuilderTileSheetLoadData>();
            m_loading_tile_textures = new List<MapBuilderTileSheetTextureLoadData>();
            m_loaded_entity_assets = new List<AssetGameplayReference<EntityAsset>>();
            m_loaded_tile_sheets = new HashSet<int>();
        }

        public void SetMousePos(int x, int y)
        {
            // Rounds down to the 16-pixel grid. In C# the result of % takes the sign of x, so a
            // negative remainder is moved into 0..15: x = -5 gives -5 % 16 = -5, corrected to 11,
            // and a snap of -5 - 11 = -16. For x = 37 the remainder is 5 and the snap is 32.
            int snap_x = x % 16;
            snap_x = snap_x < 0 ? 16 + snap_x : snap_x;
            int snap_y = y % 16;
            snap_y = snap_y < 0 ? 16 + snap_y : snap_y;

            m_snap_x = x - snap_x;
            m_snap_y = y - snap_y;

            m_mouse_x = x;
            m_mouse_y = y;

            // SetMouseLeft clears this flag. The brush previews in DrawTileLayer, DrawEntityLayer
            // and DrawImageLayer only appear while it is true.
            m_mouse_over = true;

            // The highlight is refreshed before the selection or drag is updated, so the next
            // LeftClick tests against the object under the latest position.
            FindHighlightedObject();

            if (m_is_selecting)
                UpdateSelection();

            if (m_is_dragging)
                UpdateDrag();
        }

        /// <summary>
        /// Clears only the tile highlight. m_highlighted_entity keeps its value until the next
        /// FindHighlightedObject.
        /// </summary>
        public void SetMouseLeft()
        {
            m_mouse_over = false;
            m_highlighted_tile = -1;
        }

        public void LeftClick()
        {
            // With a tile or entity brush the press does nothing, because placement happens on
            // LeftMouseUp. Image layers take the image at once. Otherwise a press on an already
            // selected object starts a drag, and a press anywhere else starts a new rubber-band
            // selection.
            if (m_cur_tile_layer != -1 && m_cur_tile_hash != -1)
            {
                return;
            }
            else if (m_cur_entity_layer != -1 && m_cur_entity_load_index != -1)
            {
                return;
            }
            else if (m_cur_image_layer != -1)
            {
                DropImageIntoImageLayer();
            }
            else if (IsHighlightPartOfSelection())
            {
                StartDrag();
            }
            else
            {
                StartSelection();
            }
        }

        public void LeftMouseUp()
        {
            // The order of the tests decides the outcome. A release ends a selection or a drag
            // first, and only a plain release, which is the brush case because LeftClick started
            // neither, places anything.
            if (m_is_selecting)
            {
                StopSelection();
            }
            else if (m_is_dragging)
            {
                StopDrag();
            }
            else
            {
                // The two placement checks are independent. SetInvalidLayer runs before every
                // SetXxxLayer, so only one of the two layer indices can be set and at most one of
                // them places.
                if (m_cur_tile_layer != -1 && m_cur_tile_hash != -1)
                    CreateTile();

                if (m_cur_entity_layer != -1 && m_cur_entity_load_index != -1)
                    CreateEntity();
            }
        }

        public void RightClick()
        {
            // Drops the brush but keeps the layer current, so the next left press selects instead
            // of placing.
            if (m_cur_tile_layer != -1)
            {
                m_cur_tile_hash = -1;
            }

            if (m_cur_entity_layer != -1)
            {
                m_cur_entity_load_index = -1;
            }
        }

        public void Delete()
        {
            // Nothing is deleted unless a selection was started and not cleared since.
            if (m_selection_valid)
            {
                DeleteSelection();
            }
        }

        public void Draw(int res_width, int res_height, int camera_x, int camera_y)
        {
            // The depth test is set to always pass before any layer is drawn. DrawTileLayer
            // switches it for the brush preview and sets it back to DepthAlways afterwards.
            m_platform.GraphicsDevice.DepthStencilState = m_platform.DepthAlways;

            // Layers are drawn back to front by ascending LayerOrder. The hero layer takes part in
            // the sort, but DrawLayer draws nothing for it. Effect layers are not in this list at
            // all.
            List<MapBuilderLayer> ordered_layers = GetOrderedLayers();
            foreach (MapBuilderLayer layer in ordered_layers)
            {
                if(!layer.Hidden)
                    DrawLayer(layer, res_width, res_height, camera_x, camera_y);
            }

            // Highlight and selection outlines are drawn after every layer, so they appear on top.
            DrawHighlight();
            DrawSelectedObjects();
        }

        /// <summary>
        /// Chooses the drawing method by runtime type. The hero layer returns at once, and a layer
        /// that matches none of the casts draws nothing.
        /// </summary>
        public void DrawLayer(MapBuilderLayer layer, int res_width, int res_height, int camera_x, int camera_y)
        {
            MapBuilderHeroLayer hero_layer = layer as MapBuilderHeroLayer;
            if (hero_layer != null)
            {
                return;
            }

            MapBuilderTileLayer tile_layer = layer as MapBuilderTileLayer;
            if (tile_layer != null)
            {
                DrawTileLayer(tile_layer);
            }

            MapBuilderImageLayer image_layer = layer as MapBuilderImageLayer;
            if (image_layer != null)
            {
                DrawImageLayer(image_layer, res_width, res_height, camera_x, camera_y);
            }

            MapBuilderEntityLayer entity_layer = layer as MapBuilderEntityLayer;
            if (entity_layer != null)
            {
                DrawEntityLayer(entity_layer);
            }
        }

        /// <summary>
        /// Builds a new list on every call, so callers may change it freely. List.Sort is not
        /// stable, so layers with equal LayerOrder can come out in either order.
        /// </summary>
        public List<MapBuilderLayer> GetOrderedLayers()
        {
            List<MapBuilderLayer> ordered_layers = new List<MapBuilderLayer>();
            ordered_layers.Add(m_hero_layer);
            foreach (MapBuilderTileLayer tile_layer in TileLayers)
            {
                ordered_layers.Add(tile_layer);
            }
            foreach (MapBuilderImageLayer entity_layer in ImageLayers)
            {
                ordered_layers.Add(entity_layer);
            }
            foreach (MapBuilderEntityLayer entity_layer in EntityLayers)
            {
                ordered_layers.Add(entity_layer);
            }
            // Compares LayerOrder only. Layer names and kinds play no part in the drawing order.
            Comparison<MapBuilderLayer> layer_cmp = (MapBuilderLayer s1, MapBuilderLayer s2) => s1.LayerOrder.CompareTo(s2.LayerOrder);
            ordered_layers.Sort(layer_cmp);
            return ordered_layers;
        }

        /// <summary>
        /// Clears every "current layer" index, the brushes, the highlight and the selection flag.
        /// Every SetXxxLayer calls this first, so at most one kind of layer is current at a time.
        /// </summary>
        public void SetInvalidLayer()
        {
            m_highlighted_tile = -1;
            m_highlighted_entity = -1;

            m_cur_tile_layer = -1;
            m_cur_tile_hash = -1;

            m_cur_image_layer = -1;

            m_cur_entity_layer = -1;
            m_cur_entity_load_index = -1;

            m_cur_effect_layer = -1;
            // Cleared so that EffectLayerModified compares against the type captured the next time
            // an effect layer becomes current.
            m_effect_layer_type = null;
            
            // Only the flag is cleared. m_selected_tiles and m_selected_entities keep their
            // indices until a new selection, deletion or paste clears them.
            m_selection_valid = false;
        }

        public void SelectMapProperties()
        {
            // Creates the properties object lazily from MapManager.MapPropertiesType and hands the
            // same instance to the callback each time, so changes made to that object are what
            // CreateMapData serialises. Nothing happens when no properties type is registered.
            if (m_map_properties == null)
            {
                if (MapManager.MapPropertiesType == null)
                {
                    return;
                }

                m_map_properties = Activator.CreateInstance(MapManager.MapPropertiesType);
            }

            m_object_select_cb(m_map_properties);
        }

        public void CalculateExtents()
        {
            // Recomputes from scratch, starting every edge at 0. Example: tiles at (32, -16) and
            // (64, 48) give a minimum of (0, -16) and a maximum of (64, 48). Tile widths are not
            // added, so the far edge is the last tile's corner.
            m_min_x = 0;
            m_min_y = 0;
            m_max_x = 0;
            m_max_y = 0;

            foreach (MapBuilderTileLayer tile_layer in m_tile_layers)
            {
                foreach (MapBuilderTile tile in tile_layer.Tiles)
                {
                    m_min_x = Math.Min(tile.X, m_min_x);
                    m_min_y = Math.Min(tile.Y, m_min_y);
                    m_max_x = Math.Max(tile.X, m_max_x);
                    m_max_y = Math.Max(tile.Y, m_max_y);
                }
            }

            foreach (MapBuilderEntityLayer entity_layer in m_entity_layers)
            {
                foreach (MapBuilderEntity entity in entity_layer.Entities)
                {
                    // Entities whose overrides do not exist yet, because their asset is still
                    // loading, have no known position and are left out. EntityLoadCallback calls
                    // this method again once they are filled in.
                    if (entity.EntityOverrides != null)
                    {
                        m_min_x = Math.Min(entity.EntityOverrides.X, m_min_x);
                        m_min_y = Math.Min(entity.EntityOverrides.Y, m_min_y);
                        m_max_x = Math.Max(entity.EntityOverrides.X, m_max_x);
                        m_max_y = Math.Max(entity.EntityOverrides.Y, m_max_y);
                    }
                }
            }
        }

        public void Save(string filename)
        {
            // Exceptions from writing the file are not caught here and reach the caller, unlike
            // Load, which reports failures through its return value.
            MapData map_data = CreateMapData();

            JsonWriter writer = new JsonWriter();
            // Pretty printing changes only the layout of the text, not the data JsonMapper writes.
            writer.PrettyPrint = true;
            JsonMapper.ToJson(map_data, writer);
            String json_string = writer.ToString();

            File.WriteAllText(filename, json_string);
        }

        public MapData CreateMapData()
        {
            MapData map_data = new MapData();

            foreach (MapBuilderTileLayer tile_layer in m_tile_layers)
            {
                MapDataTileLayer map_tile_layer = new MapDataTileLayer();
                map_tile_layer.Name = tile_layer.LayerName;
                map_tile_layer.LayerOrder = tile_layer.LayerOrder;

                // One MapDataTileSheet is written for each sheet reference on the layer, and the
                // layer's tiles are sorted into it by comparing each tile's TileSheetAssetId with
                // the hash of the sheet path. A reference whose asset is not resolved is skipped,
                // and so are the tiles that belong to it.
                foreach (AssetGameplayReference<TileSheetAsset> tile_layer_tile_sheet in tile_layer.TileSheets)
                {
                    TileSheetAsset tile_sheet_asset = tile_layer_tile_sheet.GetAsset();
                    if (tile_sheet_asset == null)
                        continue;

                    MapDataTileSheet map_tile_sheet = new MapDataTileSheet();
                    map_tile_sheet.TileSheetFile = tile_sheet_asset.AssetPath;

                    // This is the same path hash that Load, SetTile and Paste store in
                    // TileSheetAssetId, so tiles find their sheet again on save.
                    int tile_sheet_id = SpriteHash.FileNameHash(tile_sheet_asset.AssetPath);

                    foreach (MapBuilderTile tile in tile_layer.Tiles)
                    {
                        int width = 0;
                        int height = 0;
                        // Sizes are looked up for every tile of the layer, including tiles of
                        // other sheets. A tile whose lookup has not loaded yet gets 0 x 0 and adds
                        // only its corner to the bounds.
                        GetTileExtents(tile.TileHash, tile.TileFlags, tile.AnimFrame, out width, out height);

                        if (tile.TileSheetAssetId == tile_sheet_id)
                        {
                            MapDataTile map_tile = new MapDataTile();
                            map_tile.FrameHash = tile.TileHash;
                            map_tile.FrameFlags = tile.TileFlags;
                            map_tile.X = tile.X;
                            map_tile.Y = tile.Y;

                            // MapBounds grows from whatever MapData starts with, and the end edges
                            // include the tile size. Example: a 16 x 16 tile at (32, 48) makes
                            // EndX at least 48 and EndY at least 64.
                            map_data.MapBounds.StartX = Math.Min(map_data.MapBounds.StartX, tile.X);
                            map_data.MapBounds.StartY = Math.Min(map_data.MapBounds.StartY, tile.Y);
                            map_data.MapBounds.EndX = Math.Max(map_data.MapBounds.EndX, tile.X + width);
                            map_data.MapBounds.EndY = Math.Max(map_data.MapBounds.EndY, tile.Y + height);

                            map_tile_sheet.Tiles.Add(map_tile);
                        }
                    }

                    map_tile_layer.TileSheets.Add(map_tile_sheet);
                }

                map_data.TileLayers.Add(map_tile_layer);
            }

            foreach (MapBuilderImageLayer image_layer in m_image_layers)
            {
                MapDataImageLayer map_image_layer = new MapDataImageLayer();
                map_image_layer.Name = image_layer.LayerName;
                // -1 means the layer has no image and is saved as an empty string. Load turns an
                // empty string back into -1.
                map_image_layer.ImageFile = image_layer.ImageLayerInfoIndex == -1 ? "" : m_image_layer_info[image_layer.ImageLayerInfoIndex].FileName;
                map_image_layer.OffsetX = image_layer.OffsetX;
                map_image_layer.OffsetY = image_layer.OffsetY;
                map_image_layer.HorzParalax = image_layer.HorzParalax;
                map_image_layer.VertParalax = image_layer.VertParalax;
                map_image_layer.RepeatX = image_layer.RepeatX;
                map_image_layer.RepeatY = image_layer.RepeatY;
                map_image_layer.LayerOrder = image_layer.LayerOrder;

                map_data.BackgroundLayers.Add(map_image_layer);
            }

            foreach (MapBuilderEffectLayer effect_layer in m_effect_layers)
            {
                // Declared without new, so every field must be assigned before the value is used.
                // Overrides is set to an empty string first and replaced when the layer has
                // overrides.
                MapDataEffectLayer map_effect_layer;
                map_effect_layer.Name = effect_layer.LayerName;
                map_effect_layer.Type = effect_layer.EffectType;
                map_effect_layer.Overrides = "";
                map_effect_layer.LayerOrder = effect_layer.LayerOrder;

                if (effect_layer.EffectOverrides != null)
                {
                    // Effect overrides are stored as a nested JSON string inside the map JSON.
                    // Load reads it back with the overrides type registered for the effect's class
                    // name.
                    map_effect_layer.Overrides = JsonMapper.ToJson(effect_layer.EffectOverrides);
                }

                map_data.EffectLayers.Add(map_effect_layer);
            }

            // A set, so each entity asset path appears once in LoadEntities however many entities
            // use it.
            HashSet<string> entities = new HashSet<string>();
            foreach (MapBuilderEntityLayer entity_layer in m_entity_layers)
            {
                MapDataEntityLayer map_entity_layer = new MapDataEntityLayer();
                map_entity_layer.Name = entity_layer.LayerName;
                map_entity_layer.LayerOrder = entity_layer.LayerOrder;

                int entity_count = entity_layer.Entities.Count;
                for (int ii = 0; ii < entity_count; ii++)
                {
                    MapBuilderEntity entity = entity_layer.Entities[ii];

                    MapDataEntity map_entity = new MapDataEntity();
                    // The asset path is taken from the reference at the entity's load index, the
                    // same index LoadEntity handed out.
                    map_entity.EntityType = m_loaded_entity_assets[entity.EntityLoadIndex].GetAsset().AssetPath;
                    entities.Add(map_entity.EntityType);

                    // An entity whose asset has not loaded still holds its raw override JSON. That
                    // string is written back unchanged and adds nothing to MapBounds, because its
                    // position is not known.
                    if (entity.EntityOverrideString != null)
                    {
                        map_entity.EntityOverrides = entity.EntityOverrideString;
                    }
                    else
                    {
                        // Once loaded, the overrides are serialised fresh, and the entity's box,
                        // using its TileWidth and TileHeight, extends the bounds.
                        map_entity.EntityOverrides = JsonMapper.ToJson(entity.EntityOverrides);

                        map_data.MapBounds.StartX = Math.Min(map_data.MapBounds.StartX, entity.EntityOverrides.X);
                        map_data.MapBounds.StartY = Math.Min(map_data.MapBounds.StartY, entity.EntityOverrides.Y);
                        map_data.MapBounds.EndX = Math.Max(map_data.MapBounds.EndX, entity.EntityOverrides.X + entity.TileWidth);
                        map_data.MapBounds.EndY = Math.Max(map_data.MapBounds.EndY, entity.EntityOverrides.Y + entity.TileHeight);
                    }

                    map_entity_layer.Entities.Add(map_entity);
                }

                map_data.EntityLayers.Add(map_entity_layer);
            }

            foreach (string entity in entities)
            {
                map_data.LoadEntities.Add(entity);
            }

            // When no properties object was ever created, MapProperties keeps MapData's default
            // value.
            if (m_map_properties != null)
            {
                map_data.MapProperties = JsonMapper.ToJson(m_map_properties);
            }

            return map_data;
        }

        public bool Load(string filename, out string err_str)
        {
            MapData map_data;

            // Reading and parsing come before Reset. err_str receives exp.ToString(), which
            // includes the exception type and stack trace, not just the message.
            try
            {
                string map_file_contents = File.ReadAllText(filename);
                map_data = JsonMapper.ToObject<MapData>(map_file_contents);
                // A null result that comes without an exception gets a fixed message instead.
                if (map_data == null)
                {
                    err_str = "Error loading map file";
                    return false;
                }
            }
            catch (Exception exp)
            {
                err_str = exp.ToString();
                return false;
            }

            Reset();

            foreach (MapDataTileLayer map_tile_layer in map_data.TileLayers)
            {
                MapBuilderTileLayer tile_layer = new MapBuilderTileLayer();
                tile_layer.LayerName = map_tile_layer.Name;
                tile_layer.LayerOrder = map_tile_layer.LayerOrder;
                // An order of 0 is treated as unset and given the next free order, spaced 1000
                // apart. Only tile layers get this treatment. Image, effect and entity layers keep
                // their saved order, even 0.
                if (tile_layer.LayerOrder == 0)
                {
                    tile_layer.LayerOrder = m_new_layer_order;
                    m_new_layer_order += 1000;
                }

                foreach (MapDataTileSheet tile_sheet in map_tile_layer.TileSheets)
                {
                    // The layer keeps its own reference to each sheet, which Reset releases.
                    // LoadTileSheetTiles separately starts the frame and animation lookups, once
                    // per path.
                    AssetGameplayReference<TileSheetAsset> tile_sheet_ref = new AssetGameplayReference<TileSheetAsset>();
                    tile_sheet_ref.CreateReference(m_platform, tile_sheet.TileSheetFile);

                    tile_layer.TileSheets.Add(tile_sheet_ref);

                    LoadTileSheetTiles(tile_sheet.TileSheetFile);

                    // Tiles are tagged with the hash of the sheet path, the key CreateMapData uses
                    // to group them back under this sheet on save.
                    int tile_sheet_id = SpriteHash.FileNameHash(tile_sheet.TileSheetFile);

                    foreach (MapDataTile tile in tile_sheet.Tiles)
                    {
                        MapBuilderTile builder_tile = new MapBuilderTile();
                        builder_tile.TileHash = tile.FrameHash;
                        builder_tile.X = tile.X;
                        builder_tile.Y = tile.Y;
                        builder_tile.TileFlags = tile.FrameFlags;
                        builder_tile.TileSheetAssetId = tile_sheet_id;

                        tile_layer.Tiles.Add(builder_tile);
                    }
                }

                m_tile_layers.Add(tile_layer);
            }

            foreach (MapDataImageLayer map_image_layer in map_data.BackgroundLayers)
            {
                MapBuilderImageLayer image_layer = new MapBuilderImageLayer();
                image_layer.LayerName = map_image_layer.Name;
                // A missing or empty file name means no image (-1). Otherwise LoadImageLayer
                // reuses the info entry with the same path hash or starts a new texture load.
                image_layer.ImageLayerInfoIndex = !string.IsNullOrEmpty(map_image_layer.ImageFile) ? LoadImageLayer(map_image_layer.ImageFile) : -1;
                image_layer.OffsetX = map_image_layer.OffsetX;
                image_layer.OffsetY = map_image_layer.OffsetY;
                image_layer.HorzParalax = map_image_layer.HorzParalax;
                image_layer.VertParalax = map_image_layer.VertParalax;
                image_layer.RepeatX = map_image_layer.RepeatX;
                image_layer.RepeatY = map_image_layer.RepeatY;
                image_layer.LayerOrder = map_image_layer.LayerOrder;

                m_image_layers.Add(image_layer);
            }

            foreach (MapDataEffectLayer map_effect_layer in map_data.EffectLayers)
            {
                MapBuilderEffectLayer effect_layer = new MapBuilderEffectLayer();
                effect_layer.LayerName = map_effect_layer.Name;
                effect_layer.EffectType = map_effect_layer.Type;
                effect_layer.LayerOrder = map_effect_layer.LayerOrder;

                // The saved type name is matched against each registered effect's class name to
                // pick the overrides type to deserialise. When nothing matches, EffectOverrides is
                // left as the new layer has it, and the layer is still added.
                for (int ii = 0; ii < MapEffects.MapEffectTypes.Count; ii++)
                {
                    if (effect_layer.EffectType == MapEffects.MapEffectTypes[ii].ClassType.Name)
                    {
                        JsonReader reader = new JsonReader(map_effect_layer.Overrides);
                        effect_layer.EffectOverrides = JsonMapper.ReadValue(MapEffects.MapEffectTypes[ii].OverridesType, reader, false, null) as MapEffectOverrides;
                        break;
                    }
                }

                m_effect_layers.Add(effect_layer);
            }

            foreach (MapDataEntityLayer entity_layer in map_data.EntityLayers)
            {
                MapBuilderEntityLayer builder_entity_layer = new MapBuilderEntityLayer();
                builder_entity_layer.LayerName = entity_layer.Name;
                builder_entity_layer.LayerOrder = entity_layer.LayerOrder;

                m_entity_layers.Add(builder_entity_layer);

                foreach (MapDataEntity entity in entity_layer.Entities)
                {
                    MapBuilderEntity builder_entity = new MapBuilderEntity();
                    // The raw override JSON is kept on the entity. LoadEntity parses it now if the
                    // asset has already loaded; otherwise EntityLoadCallback parses it later.
                    builder_entity.EntityOverrideString = entity.EntityOverrides;
                    // The entity is passed by ref and added to the layer inside LoadEntity, which
                    // also sets its load index.
                    LoadEntity(entity.EntityType, ref builder_entity, builder_entity_layer.Entities);
                }
            }

            // Whenever a properties type is registered, a fresh object replaces any previous one,
            // and saved values are read into that instance as the target of ReadValue.
            if (MapManager.MapPropertiesType != null)
            {
                m_map_properties = Activator.CreateInstance(MapManager.MapPropertiesType);
                if (map_data.MapProperties != null)
                {
                    JsonReader reader = new JsonReader(map_data.MapProperties);
                    JsonMapper.ReadValue(MapManager.MapPropertiesType, reader, false, m_map_properties);
                }
            }

            // Moves m_new_layer_order past any loaded layer that already uses it, scanning again
            // after any bump. Example: layers at -100000 and -99000 with the counter at -100000
            // move it to -99000 and then to -98000 within the sorted pass, and a second pass finds
            // no match. Only exact matches count, and effect layers are not checked.
            List<MapBuilderLayer> ordered_layers = GetOrderedLayers();
            bool any_conflicts = true;
            while (any_conflicts)
            {
                any_conflicts = false;
                foreach (MapBuilderLayer layer in ordered_layers)
                {
                    if (layer.LayerOrder == m_new_layer_order)
                    {
                        m_new_layer_order += 1000;
                        any_conflicts = true;
                    }
                }
            }

            err_str = "";
            // Entities still loading are missing from these extents until EntityLoadCallback
            // recalculates them.
            CalculateExtents();
            return true;
        }

        public void Copy()
        {
            if (!m_selection_valid)
            {
                return;
            }

            // Indices in m_selected_tiles refer to the current tile layer's Tiles list.
            if (m_selected_tiles.Count > 0)
            {
                List<MapBuilderTile> layer_tiles = m_tile_layers[m_cur_tile_layer].Tiles;
                int tile_count = m_selected_tiles.Count;
                // The clipboard is cleared only when there is something to copy, so copying an
                // empty selection keeps the previous clipboard.
                m_clipboard_tiles.Clear();
                for (int ii = 0; ii < tile_count; ii++)
                {
                    MapBuilderTile tile = layer_tiles[m_selected_tiles[ii]];

                    ClipboardTile clipboard_tile = new ClipboardTile();
                    clipboard_tile.TileHash = tile.TileHash;
                    clipboard_tile.TileFlags = tile.TileFlags;
                    // The sheet's path is recovered from the global asset list by the stored id,
                    // so Paste can load and reference the sheet by path.
                    int tile_sheet_index = AssetManager.TileSheetAssets.FindAsset(tile.TileSheetAssetId);
                    clipboard_tile.TileSheetAsset = AssetManager.TileSheetAssets[tile_sheet_index].AssetPath;
                    // Stored relative to ClipboardRelativeX/Y plus one 16-pixel cell. Example: a
                    // tile at X 120 with a relative point of 100 is stored as 36, and pasting with
                    // the relative point still at 100 puts it at 136, which snaps to 128.
                    clipboard_tile.X = tile.X - ClipboardRelativeX + 16;
                    clipboard_tile.Y = tile.Y - ClipboardRelativeY + 16;

                    m_clipboard_tiles.Add(clipboard_tile);
                }

                m_clipboard_type = ClipboardType.Tiles;
                m_clipboard_valid = true;
            }

            if (m_selected_entities.Count > 0)
            {
                List<MapBuilderEntity> layer_entities = m_entity_layers[m_cur_entity_layer].Entities;
                int entity_count = m_selected_entities.Count;
                m_clipboard_entities.Clear();
                for (int ii = 0; ii < entity_count; ii++)
                {
                    MapBuilderEntity entity = layer_entities[m_selected_entities[ii]];
                    EntityOverrides overrides = entity.EntityOverrides;
                    // The 16-pixel shift is applied only while the overrides are serialised and is
                    // subtracted again below, so the net change to the overrides is zero.
                    overrides.X += 16;
                    overrides.Y += 16;

                    ClipboardEntity clipboard_entity = new ClipboardEntity();
                    clipboard_entity.EntityAsset = m_loaded_entity_assets[entity.EntityLoadIndex].GetAsset().AssetPath;
                    clipboard_entity.EntityOverridesString = JsonMapper.ToJson(overrides);
                    // Unlike tiles, entities keep absolute positions in their JSON and record the
                    // relative point separately. Paste adds the difference between the current and
                    // the recorded relative point.
                    clipboard_entity.RelX = ClipboardRelativeX;
                    clipboard_entity.RelY = ClipboardRelativeY;

                    m_clipboard_entities.Add(clipboard_entity);

                    overrides.X -= 16;
                    overrides.Y -= 16;
                }

                // When tiles and entities were both selected, the entity branch runs last and its
                // type wins. The tile list stays filled but Paste ignores it.
                m_clipboard_type = ClipboardType.Entities;
                m_clipboard_valid = true;
            }
        }

        public void Cut()
        {
            if (!m_selection_valid)
            {
                return;
            }

            // Copy runs before the delete because DeleteSelection clears the selected index lists
            // that Copy reads.
            Copy();
            DeleteSelection();
        }

        public void Paste()
        {
            if (!m_clipboard_valid)
            {
                return;
            }

            // A clipboard whose type does not match the current layer kind does nothing, and the
            // clipboard stays valid for a later paste.
            if (m_clipboard_type == ClipboardType.Tiles && m_cur_tile_layer != -1)
            {
                // The pasted items become the new selection. Each index is the layer's count just
                // before that item is appended.
                m_selected_tiles.Clear();
                int tile_count = m_clipboard_tiles.Count;
                for (int ii = 0; ii < tile_count; ii++)
                {
                    ClipboardTile clipboard_tile = m_clipboard_tiles[ii];

                    MapBuilderTile tile = new MapBuilderTile();
                    // The tile's sheet is loaded so its lookups exist, and the layer is given a
                    // reference to it once, as CreateTile does, so CreateMapData writes the tile.
                    LoadTileSheetTiles(clipboard_tile.TileSheetAsset);
                    AssetGameplayReference<TileSheetAsset> tile_sheet_ref = new AssetGameplayReference<TileSheetAsset>();
                    tile_sheet_ref.CreateReference(m_platform, clipboard_tile.TileSheetAsset);
                    if (m_tile_layers[m_cur_tile_layer].TileSheets.IndexOf(tile_sheet_ref) == -1)
                    {
                        m_tile_layers[m_cur_tile_layer].TileSheets.Add(tile_sheet_ref);
                    }
                    else
                    {
                        tile_sheet_ref.DestroyReference();
                    }
                    tile.TileSheetAssetId = SpriteHash.FileNameHash(clipboard_tile.TileSheetAsset);
                    // Adds back the current relative point and then rounds down to the 16-pixel
                    // grid, with the same correction for negative remainders as SetMousePos.
                    // Example: a stored X of 36 with a relative point of 205 gives 241, which
                    // snaps to 240.
                    tile.X = clipboard_tile.X + ClipboardRelativeX;
                    tile.Y = clipboard_tile.Y + ClipboardRelativeY;
                    tile.TileHash = clipboard_tile.TileHash;
                    tile.TileFlags = clipboard_tile.TileFlags;

                    int snap_x = tile.X % 16;
                    int snap_y = tile.Y % 16;
                    snap_x = snap_x < 0 ? snap_x + 16 : snap_x;
                    snap_y = snap_y < 0 ? snap_y + 16 : snap_y;
                    tile.X -= snap_x;
                    tile.Y -= snap_y;

                    m_selected_tiles.Add(m_tile_layers[m_cur_tile_layer].Tiles.Count);
                    m_tile_layers[m_cur_tile_layer].Tiles.Add(tile);
                }

                // The flag is set so the pasted tiles can be dragged, copied or deleted straight
                // away.
                m_selection_valid = true;
                CalculateExtents();
            }
            else if (m_clipboard_type == ClipboardType.Entities && m_cur_entity_layer != -1)
            {
                m_selected_entities.Clear();
                int entity_count = m_clipboard_entities.Count;
                for (int ii = 0; ii < entity_count; ii++)
                {
                    ClipboardEntity clipboard_entity = m_clipboard_entities[ii];

                    MapBuilderEntity entity = new MapBuilderEntity();
                    entity.EntityOverrideString = clipboard_entity.EntityOverridesString;
                    // Reuses the reference for this asset path or starts a new load of it.
                    entity.EntityLoadIndex = LoadEntity(clipboard_entity.EntityAsset);

                    EntityAsset entity_asset = m_loaded_entity_assets[entity.EntityLoadIndex].GetAsset();
                    // If the asset and everything it references have loaded, the JSON is applied
                    // over the defaults at once and moved by the change in relative point.
                    // Example: copied with RelX 100 and pasted with ClipboardRelativeX 300, an X
                    // of 150 in the JSON becomes 350.
                    if (entity_asset.AreReferencedAssetsLoaded())
                    {
                        entity.EntityOverrides = EntityManager.GetDefaultOverridesForUpdater(entity_asset.Props, 0, 0);
                        JsonReader reader = new JsonReader(entity.EntityOverrideString);
                        JsonMapper.ReadValue(entity.EntityOverrides.GetType(), reader, false, entity.EntityOverrides);
                        entity.EntityOverrides.X += ClipboardRelativeX - clipboard_entity.RelX;
                        entity.EntityOverrides.Y += ClipboardRelativeY - clipboard_entity.RelY;

                        // The size comes from the first frame of the "Idle" animation, or of
                        // animation 0 when there is no Idle, as in CreateEntity.
                        SpriteAsset sprite = AssetManager.SpriteAssets[entity_asset.SpriteIndex];
                        int anim_index = sprite.GetAnimIndex("Idle");
                        TextureFrame[] anim = anim_index != -1 ? sprite.GetAnim(anim_index) : sprite.GetAnim(0);
                        if (anim.Length > 0)
                        {
                            entity.TileWidth = anim[0].FrameWidth;
                            entity.TileHeight = anim[0].FrameHeight;
                        }

                        // A null string marks the entity as parsed. CreateMapData then serialises
                        // EntityOverrides instead of the raw string.
                        entity.EntityOverrideString = null;
                    }
                    else
                    {
                        // Otherwise the shift waits: RelX, RelY and SetRelativePos let
                        // EntityLoadCallback apply it later, using ClipboardRelativeX/Y as they
                        // are at that time.
                        entity.RelX = clipboard_entity.RelX;
                        entity.RelY = clipboard_entity.RelY;
                        entity.SetRelativePos = true;
                    }

                    // The entity is selected even while it is still loading, although it cannot be
                    // outlined until it has overrides.
                    m_selected_entities.Add(m_entity_layers[m_cur_entity_layer].Entities.Count);
                    m_entity_layers[m_cur_entity_layer].Entities.Add(entity);
                }

                CalculateExtents();
                m_selection_valid = true;
            }
        }

        private void StartSelection()
        {
            // Starts a zero-size rubber band at the mouse. The flag below makes the selection
            // valid even before anything falls inside it.
            m_selection_start_x = m_mouse_x;
            m_selection_start_y = m_mouse_y;

            m_selection_end_x = m_mouse_x;
            m_selection_end_y = m_mouse_y;

            m_selection_valid = true;
            m_is_selecting = true;

            m_highlighted_tile = -1;
            m_highlighted_entity = -1;

            m_selected_tiles.Clear();
            m_selected_entities.Clear();

            // Passing null clears whatever the property callback was showing.
            m_object_select_cb(null);
        }

        private void StopSelection()
        {
            // A press and release at the same point counts as a click. The selection becomes the
            // single object under the mouse, if any, found top-most first by
            // FindHighlightedObject.
            if (m_selection_start_x == m_selection_end_x && m_selection_start_y == m_selection_end_y)
            {
                m_selected_tiles.Clear();
                m_selected_entities.Clear();

                FindHighlightedObject();
                if (m_highlighted_tile != -1)
                {
                    m_selected_tiles.Add(m_highlighted_tile);
                }

                if (m_highlighted_entity != -1)
                {
                    m_selected_entities.Add(m_highlighted_entity);
                    // A single clicked entity is shown for editing. Selected tiles have nothing to
                    // show.
                    SetSelectedEntity();
                }
            }
            else
            {
                // After a box selection, the editing callback is updated only when exactly one
                // entity ended up inside the box.
                if (m_selected_entities.Count == 1)
                {
                    SetSelectedEntity();
                }
            }

            m_is_selecting = false;
        }

        private void StartDrag()
        {
            // The drag starts from the current mouse position, with no sub-cell movement stored
            // yet.
            m_is_dragging = true;
            m_drag_x = m_mouse_x;
            m_drag_y = m_mouse_y;
            m_drag_snap_x = 0;
            m_drag_snap_y = 0;
        }

        private void StopDrag()
        {
            m_is_dragging = false;
            // After a drag the single selected entity is shown again, so the editing panel
            // reflects its new position.
            if (m_selected_entities.Count == 1)
            {
                SetSelectedEntity();
            }
        }

        private void FindHighlightedObject()
        {
            m_highlighted_tile = -1;
            m_highlighted_entity = -1;

            // Hit testing runs only when a layer is current and no brush is set. With a brush,
            // both highlights stay cleared.
            if (m_cur_tile_layer != -1 && m_cur_tile_hash == -1)
            {
                List<MapBuilderTile> layer_tiles = m_tile_layers[m_cur_tile_layer].Tiles;
                int tile_count = layer_tiles.Count;
                // Walks from the end, so the last tile added, which is drawn last and therefore on
                // top, wins.
                for (int ii = tile_count - 1; ii >= 0; ii--)
                {
                    int width = 0;
                    int height = 0;
                    // Tiles whose size is not known yet, because their lookup is still loading,
                    // cannot be hit.
                    if (!GetTileExtents(layer_tiles[ii].TileHash, layer_tiles[ii].TileFlags, layer_tiles[ii].AnimFrame, out width, out height))
                    {
                        continue;
                    }

                    // Both edges are inclusive, so a 16-wide tile at X 0 is hit for mouse X values
                    // from 0 through 16.
                    if (m_mouse_x < layer_tiles[ii].X || m_mouse_y < layer_tiles[ii].Y || m_mouse_x > layer_tiles[ii].X + width || m_mouse_y > layer_tiles[ii].Y + height)
                    {
                        continue;
                    }

                    m_highlighted_tile = ii;
                    break;
                }
            }
            else if(m_cur_entity_layer != -1 && m_cur_entity_load_index == -1)
            {
                // Also walks from the end, so the entity added most recently wins.
                int tile_count = m_entity_layers[m_cur_entity_layer].Entities.Count;
                for (int ii = tile_count - 1; ii >= 0; ii--)
                {
                    MapBuilderEntity entity = m_entity_layers[m_cur_entity_layer].Entities[ii];
                    if (entity.EntityOverrides != null &&
                        (m_mouse_x < entity.EntityOverrides.X || m_mouse_y < entity.EntityOverrides.Y ||
                        m_mouse_x > entity.EntityOverrides.X + entity.TileWidth || m_mouse_y > entity.EntityOverrides.Y + entity.TileHeight))
                    {
                        continue;
                    }

                    m_highlighted_entity = ii;
                    break;
                }
            }
        }

        private void UpdateSelection()
        {
            m_selection_end_x = m_mouse_x;
            m_selection_end_y = m_mouse_y;

            // Taking the min and max lets the box be dragged in any direction from its start
            // point.
            int sel_min_x = Math.Min(m_selection_start_x, m_selection_end_x);
            int sel_min_y = Math.Min(m_selection_start_y, m_selection_end_y);
            int sel_max_x = Math.Max(m_selection_start_x, m_selection_end_x);
            int sel_max_y = Math.Max(m_selection_start_y, m_selection_end_y);

            // The selection is rebuilt from scratch on every mouse move, in ascending index order.
            m_selected_tiles.Clear();
            m_selected_entities.Clear();

            if (m_cur_tile_layer != -1)
            {
                List<MapBuilderTile> layer_tiles = m_tile_layers[m_cur_tile_layer].Tiles;
                int tile_count = layer_tiles.Count;
                for (int ii = 0; ii < tile_count; ii++)
                {
                    int width = 0;
                    int height = 0;
                    if (!GetTileExtents(layer_tiles[ii].TileHash, layer_tiles[ii].TileFlags, layer_tiles[ii].AnimFrame, out width, out height))
                    {
                        continue;
                    }

                    // Any overlap counts, including touching edges, not full containment. Tiles
                    // whose size is not known are never selected.
                    if (sel_max_x < layer_tiles[ii].X || sel_max_y < layer_tiles[ii].Y || sel_min_x > layer_tiles[ii].X + width || sel_min_y > layer_tiles[ii].Y + height)
                    {
                        continue;
                    }

                    m_selected_tiles.Add(ii);
                }
            }
            else if (m_cur_entity_layer != -1)
            {
                // Entities use the same overlap test with their overrides position and
                // TileWidth/TileHeight as the box.
                List<MapBuilderEntity> layer_entities = m_entity_layers[m_cur_entity_layer].Entities;
                int entity_count = layer_entities.Count;
                for (int ii = 0; ii < entity_count; ii++)
                {
                    if (layer_entities[ii].EntityOverrides != null &&
                        (sel_max_x < layer_entities[ii].EntityOverrides.X || sel_max_y < layer_entities[ii].EntityOverrides.Y ||
                        sel_min_x > layer_entities[ii].EntityOverrides.X + layer_entities[ii].TileWidth || sel_min_y > layer_entities[ii].EntityOverrides.Y + layer_entities[ii].TileHeight))
                    {
                        continue;
                    }

                    m_selected_entities.Add(ii);
                }
            }
        }

        private void UpdateDrag()
        {
            // dx and dy are the movement since the last mouse event. m_drag_x/y are moved on, so
            // each event counts only once.
            int dx = m_mouse_x - m_drag_x;
            int dy = m_mouse_y - m_drag_y;

            m_drag_x = m_mouse_x;
            m_drag_y = m_mouse_y;

            // Tiles move in whole 16-pixel steps: movement is accumulated, and only the whole-cell
            // part is applied, with the remainder kept. Example: moves of 10 and then 9 add up to
            // 19, of which 16 is applied and 3 is kept.
            m_drag_snap_x += dx;
            m_drag_snap_y += dy;

            if (m_cur_tile_layer != -1)
            {
                // While both axes are under one cell, nothing moves and the accumulated movement
                // is kept.
                if (Math.Abs(m_drag_snap_x) < 16 && Math.Abs(m_drag_snap_y) < 16)
                {
                    return;
                }

                // Integer division truncates toward zero, so -19 gives -16 and leaves a remainder
                // of -3 with the same sign as the motion.
                int snap_dx = m_drag_snap_x / 16 * 16;
                int snap_dy = m_drag_snap_y / 16 * 16;

                List<MapBuilderTile> layer_tiles = m_tile_layers[m_cur_tile_layer].Tiles;
                int tile_count = m_selected_tiles.Count;
                for (int ii = 0; ii < tile_count; ii++)
                {
                    MapBuilderTile tile = layer_tiles[m_selected_tiles[ii]];
                    tile.X += snap_dx;
                    tile.Y += snap_dy;
                    // The changed tile is written back into the list, which keeps the edit whether
                    // Tiles holds values or references.
                    layer_tiles[m_selected_tiles[ii]] = tile;
                }

                m_drag_snap_x -= snap_dx;
                m_drag_snap_y -= snap_dy;
                CalculateExtents();
            }
            else if(m_cur_entity_layer != -1)
            {
                List<MapBuilderEntity> layer_entities = m_entity_layers[m_cur_entity_layer].Entities;
                int entity_count = m_selected_entities.Count;
                for (int ii = entity_count - 1; ii >= 0; ii--)
                {
                    MapBuilderEntity entity = layer_entities[m_selected_entities[ii]];
                    if (entity.EntityOverrides != null)
                    {
                        // Entities follow the mouse pixel for pixel, with no grid snap. Entities
                        // without overrides yet stay where they are.
                        entity.EntityOverrides.X += dx;
                        entity.EntityOverrides.Y += dy;
                    }

                    layer_entities[m_selected_entities[ii]] = entity;
                }
                CalculateExtents();
            }
        }

        /// <summary>
        /// Decides in LeftClick between dragging the selection and starting a new one. Only the
        /// object under the mouse in the current layer counts.
        /// </summary>
        private bool IsHighlightPartOfSelection()
        {
            if(!m_selection_valid)
            {
                return false;
            }

            if(m_cur_tile_layer != -1 && m_highlighted_tile != -1)
            {
                return m_selected_tiles.IndexOf(m_highlighted_tile) != -1;
            }
            else if(m_cur_entity_layer != -1 && m_highlighted_entity != -1)
            {
                return m_selected_entities.IndexOf(m_highlighted_entity) != -1;
            }

            return false;
        }

        private void DeleteSelection()
        {
            if (m_cur_tile_layer != -1)
            {
                // Sorted and removed from the highest index down, so each RemoveAt leaves the
                // lower indices still pointing at their items. Example: {5, 2} sorts to {2, 5};
                // removing 5 first and then 2 is correct, whereas removing 2 first would shift the
                // old index 5 to 4.
                m_selected_tiles.Sort();
                int count = m_selected_tiles.Count;
                for (int ii = count - 1; ii >= 0; ii--)
                {
                    m_tile_layers[m_cur_tile_layer].Tiles.RemoveAt(m_selected_tiles[ii]);
                }

                m_selected_tiles.Clear();
                m_selection_valid = false;
                m_is_selecting = false;
                // The highlight is recomputed because every index after a removed item has
                // changed.
                FindHighlightedObject();
            }

            if (m_cur_entity_layer != -1)
            {
                m_selected_entities.Sort();
                int count = m_selected_entities.Count;
                for (int ii = count - 1; ii >= 0; ii--)
                {
                    m_entity_layers[m_cur_entity_layer].Entities.RemoveAt(m_selected_entities[ii]);
                }

                m_selected_entities.Clear();
                m_selection_valid = false;
                m_is_selecting = false;
                FindHighlightedObject();
            }

            // Extents are recalculated after either kind of delete, so they shrink again.
            CalculateExtents();
        }

        private void DrawSelectedObjects()
        {
            if(!m_selection_valid)
            {
                return;
            }

            // Outlines use the line shader: grey for the rubber band and blue for selected
            // objects.
            m_platform.SetShader(Shader.Line);

            if (m_is_selecting)
            {
                m_platform.SetShaderColor(0.5f, 0.5f, 0.5f, 1.0f);

                int sel_min_x = Math.Min(m_selection_start_x, m_selection_end_x);
                int sel_min_y = Math.Min(m_selection_start_y, m_selection_end_y);
                int sel_max_x = Math.Max(m_selection_start_x, m_selection_end_x);
                int sel_max_y = Math.Max(m_selection_start_y, m_selection_end_y);

                m_platform.DrawRectangle(sel_min_x, sel_min_y, sel_max_x, sel_max_y, 0.5f);
            }

            // Only the current layer's selection is outlined. Tiles whose size is unknown and
            // entities without overrides are skipped.
            if (m_cur_tile_layer != -1)
            {
                List<MapBuilderTile> layer_tiles = m_tile_layers[m_cur_tile_layer].Tiles;

                m_platform.SetShaderColor(0.3f, 0.3f, 0.7f, 1.0f);
                int tile_count = m_selected_tiles.Count;
                for (int ii = 0; ii < tile_count; ii++)
                {
                    int width = 0;
                    int height = 0;

                    MapBuilderTile tile = layer_tiles[m_selected_tiles[ii]];
                    if (GetTileExtents(tile.TileHash, tile.TileFlags, tile.AnimFrame, out width, out height))
                    {
                        m_platform.DrawRectangle(tile.X, tile.Y,
                            tile.X + width, tile.Y + height,
                            0.5f);
                    }
                }
            }
            else if(m_cur_entity_layer != -1)
            {
                List<MapBuilderEntity> layer_entities = m_entity_layers[m_cur_entity_layer].Entities;

                m_platform.SetShaderColor(0.3f, 0.3f, 0.7f, 1.0f);
                int entity_count = m_selected_entities.Count;
                for (int ii = 0; ii < entity_count; ii++)
                {
                    MapBuilderEntity entity = layer_entities[m_selected_entities[ii]];
                    if (entity.EntityOverrides != null)
                    {
                        m_platform.DrawRectangle(entity.EntityOverrides.X, entity.EntityOverrides.Y,
                            entity.EntityOverrides.X + entity.TileWidth, entity.EntityOverrides.Y + entity.TileHeight,
                            1.0f);
                    }
                }
            }
        }

        private void DrawHighlight()
        {
            // Highlights are hidden during a rubber-band selection, where the box itself is drawn
            // instead.
            if (m_highlighted_tile != -1 && m_cur_tile_layer != -1 && !m_is_selecting)
            {
                List<MapBuilderTile> layer_tiles = m_tile_layers[m_cur_tile_layer].Tiles;
                MapBuilderTile tile = layer_tiles[m_highlighted_tile];

                int width = 0;
                int height = 0;
                if (GetTileExtents(tile.TileHash, tile.TileFlags, tile.AnimFrame, out width, out height))
                {
                    m_platform.SetShader(Shader.Line);
                    m_platform.SetShaderColor(1.0f, 1.0f, 1.0f, 1.0f);
                    m_platform.DrawRectangle(tile.X, tile.Y,
                        tile.X + width, tile.Y + height,
                        1.0f);
                }
            }
            if (m_highlighted_entity != -1 && m_cur_entity_layer != -1 && !m_is_selecting)
            {
                MapBuilderEntity entity = m_entity_layers[m_cur_entity_layer].Entities[m_highlighted_entity];
                m_platform.SetShader(Shader.Line);
                m_platform.SetShaderColor(1.0f, 1.0f, 1.0f, 1.0f);
                if (entity.EntityOverrides != null)
                {
                    m_platform.DrawRectangle(entity.EntityOverrides.X, entity.EntityOverrides.Y,
                        entity.EntityOverrides.X + entity.TileWidth, entity.EntityOverrides.Y + entity.TileHeight,
                        1.0f);
                }
            }
        }

        private void SetSelectedEntity()
        {
            // Shows the first selected entity. The caller must have a current entity layer and a
            // non-empty m_selected_entities. A load index of -1 shows nothing.
            int load_index = m_entity_layers[m_cur_entity_layer].Entities[m_selected_entities[0]].EntityLoadIndex;
            if (load_index != -1)
            {
                EntityAsset entity_asset = m_loaded_entity_assets[load_index].GetAsset();
                EntitySelectInfo select_info = new EntitySelectInfo();
                select_info.EntityFile = entity_asset.AssetPath;
                // The callback receives the entity's current overrides object together with its
                // asset path.
                select_info.Overrides = m_entity_layers[m_cur_entity_layer].Entities[m_selected_entities[0]].EntityOverrides;

                m_object_select_cb(select_info);
            }
        }

        public MapBuilderTileLayer SelectedTileLayer => m_cur_tile_layer >= 0 ? m_tile_layers[m_cur_tile_layer] : null;

        /// <summary>
        /// Makes a single sheet frame the brush. The tile value is the frame key used by
        /// m_tile_lookup, and the sheet's lookups are loaded if this path has not been seen since
        /// the last Reset.
        /// </summary>
        public void SetTile(string tile_sheet_asset_path, long tile, byte flags)
        {
            // The previous brush sheet reference is released before a new one is made in the same
            // field.
            m_cur_tile_sheet.DestroyReference();
            m_cur_tile_sheet.CreateReference(m_platform, tile_sheet_asset_path);
            m_cur_tile_hash = tile;
            m_cur_tile_flags = flags;

            int asset_id = SpriteHash.FileNameHash(tile_sheet_asset_path);
            m_cur_tile_sheet_asset_id = asset_id;

            LoadTileSheetTiles(tile_sheet_asset_path);
        }

        public void SetAnimatedTile(string tile_sheet_asset_path, string anim_name, byte flags)
        {
            m_cur_tile_sheet.DestroyReference();
            m_cur_tile_sheet.CreateReference(m_platform, tile_sheet_asset_path);

            // An animation brush key packs the sheet path hash into the high 32 bits and the
            // animation name hash into the low 32 bits, the layout TileSheetLoadCallback uses for
            // m_anim_lookup. Masking with 0xFFFFFFFF stops a negative hash from sign-extending
            // into the high half: a hash of -1 becomes 0x00000000FFFFFFFF.
            int tile_sheet_file_hash = SpriteHash.FileNameHash(tile_sheet_asset_path);
            long sheet_id = (long)tile_sheet_file_hash & 0x0FFFFFFFF;

            int anim_id = SpriteHash.FileNameHash(anim_name);
            long anim_hash = (long)anim_id & 0x0FFFFFFFF;

            m_cur_tile_hash = sheet_id << 32 | anim_hash;
            // Adding the Animated flag makes drawing, sizes and placement go through m_anim_lookup
            // instead of m_tile_lookup.
            m_cur_tile_flags = (byte)(flags | (byte)SpriteFrameFlags.Animated);

            int asset_id = SpriteHash.FileNameHash(tile_sheet_asset_path);
            m_cur_tile_sheet_asset_id = asset_id;

            // The preview starts on the frame the global tick counter points at, with the delay
            // holding the ticks already spent in that frame.
            m_cur_tile_anim_frame = GetAnimFrame(m_cur_tile_hash, out m_cur_tile_anim_delay);

            LoadTileSheetTiles(tile_sheet_asset_path);
        }

        /// <summary>
        /// Only the brush is cleared. The current tile layer stays, so clicks select again.
        /// </summary>
        public void SetInvalidTile()
        {
            m_cur_tile_sheet.DestroyReference();
            m_cur_tile_hash = -1;
        }

        public void SetTileLayer(int layer)
        {
            SetInvalidLayer();
            m_cur_tile_layer = layer;
        }

        public void CreateTile()
        {
            if (m_cur_tile_layer == -1)
            {
                return;
            }

            // The tile is placed at the snapped mouse cell computed by SetMousePos.
            MapBuilderTile tile = new MapBuilderTile();
            tile.X = m_snap_x;
            tile.Y = m_snap_y;
            tile.TileHash = m_cur_tile_hash;
            tile.TileFlags = m_cur_tile_flags;
            tile.TileSheetAssetId = m_cur_tile_sheet_asset_id;
            // Animated tiles start in phase with m_total_anim_updates, so tiles of one animation
            // placed at different times show the same frame.
            if((tile.TileFlags & (byte)SpriteFrameFlags.Animated) != 0)
            {
                tile.AnimFrame = GetAnimFrame(tile.TileHash, out tile.AnimDelay);
            }

            bool replacing = false;
            int tile_count = m_tile_layers[m_cur_tile_layer].Tiles.Count;
            // Every tile whose top-left is exactly this cell is replaced. Only corners are
            // compared, so a larger tile elsewhere that overlaps the cell is kept.
            for (int ii = 0; ii < tile_count; ii++)
            {
                if(m_tile_layers[m_cur_tile_layer].Tiles[ii].X == m_snap_x && m_tile_layers[m_cur_tile_layer].Tiles[ii].Y == m_snap_y)
                {
                    m_tile_layers[m_cur_tile_layer].Tiles[ii] = tile;
                    replacing = true;
                }
            }

            if (!replacing)
            {
                m_tile_layers[m_cur_tile_layer].Tiles.Add(tile);
            }

            // The layer gets the brush's sheet reference when it holds none equal to it, so
            // CreateMapData writes this tile under its sheet.
            if(m_tile_layers[m_cur_tile_layer].TileSheets.IndexOf(m_cur_tile_sheet) == -1)
            {
                m_tile_layers[m_cur_tile_layer].TileSheets.Add(m_cur_tile_sheet);
            }
            
            // Extents grow in place here instead of running a full CalculateExtents.
            m_min_x = Math.Min(tile.X, m_min_x);
            m_min_y = Math.Min(tile.Y, m_min_y);
            m_max_x = Math.Max(tile.X, m_max_x);
            m_max_y = Math.Max(tile.Y, m_max_y);
        }

        /// <summary>
        /// Removes only the first tile whose top-left matches the snapped cell, and leaves the
        /// extents as they are.
        /// </summary>
        public void RemoveTile()
        {
            if (m_cur_tile_layer == -1)
            {
                return;
            }
            
            int tile_count = m_tile_layers[m_cur_tile_layer].Tiles.Count;
            for (int ii = 0; ii < tile_count; ii++)
            {
                if (m_tile_layers[m_cur_tile_layer].Tiles[ii].X == m_snap_x && m_tile_layers[m_cur_tile_layer].Tiles[ii].Y == m_snap_y)
                {
                    m_tile_layers[m_cur_tile_layer].Tiles.RemoveAt(ii);
                    return;
                }
            }
        }

        public bool CreateTileLayer(string name)
        {
            // Names must be unique among tile layers only. A layer of another kind may share the
            // name.
            for (int ii = 0; ii < m_tile_layers.Count; ii++)
            {
                if (name == m_tile_layers[ii].LayerName)
                {
                    return false;
                }
            }

            MapBuilderTileLayer layer = new MapBuilderTileLayer();
            layer.LayerName = name;
            // A new layer gets the next order, 1000 after the previous one, so it sorts after the
            // existing layers and is drawn over them.
            layer.LayerOrder = m_new_layer_order;
            m_new_layer_order += 1000;

            m_tile_layers.Add(layer);
            return true;
        }

        public bool RenameTileLayer(int layer_index, string name)
        {
            // Renaming to the current name succeeds without change. An empty name or a name held
            // by another tile layer fails.
            if (m_tile_layers[layer_index].LayerName == name)
            {
                return true;
            }
            
            if (name.Length == 0)
            {
                return false;
            }

            for (int ii = 0; ii < m_tile_layers.Count; ii++)
            {
                if(layer_index != ii && name == m_tile_layers[ii].LayerName)
                {
                    return false;
                }
            }

            m_tile_layers[layer_index].LayerName = name;
            return true;
        }

        /// <summary>
        /// Removing a layer moves later layers down by one index, the current one with them. Only
        /// removing the current layer clears the current-layer state.
        /// </summary>
        public void DestroyTileLayer(int layer_index)
        {
            // Layer indices held by the selection lists are not adjusted here; only the
            // current-layer index is.
            m_tile_layers.RemoveAt(layer_index);
            if(layer_index == m_cur_tile_layer)
            {
                SetInvalidLayer();
            }
            else if (layer_index < m_cur_tile_layer)
            {
                m_cur_tile_layer--;
            }
        }

        /// <summary>
        /// Derives the frame a new animated tile should show from the global tick counter: the tick
        /// modulo the cycle length is walked through the frame delays. Example: delays {4, 2, 6}
        /// give a total of 12, and tick 17 gives 17 % 12 = 5; 5 is at least 4, leaving 1, and 1
        /// &lt; 2 returns frame 1 with delay 1.
        /// </summary>
        public int GetAnimFrame(long tile_hash, out int delay)
        {
            delay = 0;

            MapBuilderTileSheetAnim tile_anim;
            if (m_anim_lookup.TryGetValue(tile_hash, out tile_anim))
            {
                // A cycle of total length 0 returns frame 0 at once, which also avoids a modulo by
                // zero.
                if (tile_anim.TotalDelay == 0)
                {
                    return 0;
                }

                delay = m_total_anim_updates % tile_anim.TotalDelay;

                for (int ii = 0; ii < tile_anim.FrameHashes.Length; ii++)
                {
                    if (delay >= tile_anim.AnimDelays[ii])
                    {
                        delay -= tile_anim.AnimDelays[ii];
                    }
                    else
                    {
                        return ii;
                    }
                }

                return tile_anim.FrameHashes.Length - 1;
            }

            // An animation key not in the lookup, for example while its sheet is still loading,
            // gives frame 0 and delay 0.
            return 0;
        }

        /// <summary>
        /// Advances one tick. Each animated tile counts up its own delay and moves to the next
        /// frame, wrapping to 0, once the delay reaches the current frame's length. The brush
        /// preview is stepped the same way.
        /// </summary>
        public void UpdateTileLayerAnims()
        {
            m_total_anim_updates++;
            for (int ii = 0; ii < m_tile_layers.Count; ii++)
            {
                MapBuilderTileLayer tile_layer = m_tile_layers[ii];
                int tile_count = tile_layer.Tiles.Count;
                for (int jj = 0; jj < tile_count; jj++)
                {
                    if((tile_layer.Tiles[jj].TileFlags & (byte)SpriteFrameFlags.Animated) != 0)
                    {
                        MapBuilderTile tile = tile_layer.Tiles[jj];
                        tile.AnimDelay += 1;

                        MapBuilderTileSheetAnim tile_anim;
                        if (m_anim_lookup.TryGetValue(tile.TileHash, out tile_anim))
                        {
                            // A frame index past the end leaves the tile unchanged, because
                            // continue also skips the write-back below.
                            if(tile.AnimFrame >= tile_anim.FrameHashes.Length)
                            {
                                continue;
                            }

                            if(tile.AnimDelay >= tile_anim.AnimDelays[tile.AnimFrame])
                            {
                                tile.AnimDelay = 0;
                                tile.AnimFrame += 1;
                                if(tile.AnimFrame >= tile_anim.FrameHashes.Length)
                                {
                                    tile.AnimFrame = 0;
                                }
                            }
                        }

                        // Written back even when the animation is not in the lookup, so the delay
                        // keeps counting while the sheet loads.
                        tile_layer.Tiles[jj] = tile;
                    }
                }
            }

            // The preview is stepped only while a tile layer is current and the brush is animated.
            if(m_cur_tile_layer != -1 && m_cur_tile_hash != 0 && (m_cur_tile_flags & (byte)SpriteFrameFlags.Animated) != 0)
            {
                MapBuilderTileSheetAnim tile_anim;
                if (m_anim_lookup.TryGetValue(m_cur_tile_hash, out tile_anim))
                {
                    if (m_cur_tile_anim_frame >= tile_anim.FrameHashes.Length)
                    {
                        return;
                    }

                    m_cur_tile_anim_delay += 1;
                    if (m_cur_tile_anim_delay >= tile_anim.AnimDelays[m_cur_tile_anim_frame])
                    {
                        m_cur_tile_anim_delay = 0;
                        m_cur_tile_anim_frame += 1;
                        if (m_cur_tile_anim_frame >= tile_anim.FrameHashes.Length)
                        {
                            m_cur_tile_anim_frame = 0;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the size of a tile key. Animated keys resolve to the size of their current frame
        /// by recursing with the Animated bit cleared, and plain keys come from m_tile_lookup. The
        /// result is false, with 0 x 0, while the lookup is missing or the frame index is out of
        /// range.
        /// </summary>
        public bool GetTileExtents(long tile_hash, byte tile_flags, int anim_frame, out int tile_width, out int tile_height)
        {
            tile_width = 0;
            tile_height = 0;
            if ((tile_flags & (byte)SpriteFrameFlags.Animated) != 0)
            {
                MapBuilderTileSheetAnim tile_anim;
                if (m_anim_lookup.TryGetValue(tile_hash, out tile_anim))
                {
                    if (anim_frame >= tile_anim.FrameHashes.Length)
                    {
                        return false;
                    }

                    // XOR clears the Animated bit, which is known to be set here, so the frame is
                    // looked up as a plain tile with the other flags kept.
                    GetTileExtents(tile_anim.FrameHashes[anim_frame], (byte)(tile_flags ^ (byte)SpriteFrameFlags.Animated), 0, out tile_width, out tile_height);
                    return true;
                }
            }
            else
            {
                MapBuilderTileSheetTileData tile_data;
                if (m_tile_lookup.TryGetValue(tile_hash, out tile_data))
                {
                    // AllowRotate swaps width and height, so a 16 x 32 frame reports 32 x 16.
                    if((tile_flags & (byte)SpriteFrameFlags.AllowRotate) != 0)
                    {
                        tile_width = tile_data.TileHeight;
                        tile_height = tile_data.TileWidth;
                    }
                    else
                    {
                        tile_width = tile_data.TileWidth;
                        tile_height = tile_data.TileHeight;
                    }
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Draws one tile at x, y. Animated keys recurse once with their current frame. Plain keys
        /// draw only once the frame lookup exists and its texture has finished loading.
        /// </summary>
        public void DrawTile(long tile_hash, byte tile_flags, int x, int y, int anim_frame)
        {
            if ((tile_flags & (byte)SpriteFrameFlags.Animated) != 0)
            {
                MapBuilderTileSheetAnim tile_anim;
                if(m_anim_lookup.TryGetValue(tile_hash, out tile_anim))
                {
                    if (anim_frame >= tile_anim.FrameHashes.Length)
                    {
                        return;
                    }

                    DrawTile(tile_anim.FrameHashes[anim_frame], (byte)(tile_flags ^ (byte)SpriteFrameFlags.Animated), x, y, 0);
                }
            }
            else
            {
                MapBuilderTileSheetTileData tile_data;
                if (m_tile_lookup.TryGetValue(tile_hash, out tile_data))
                {
                    int tile_texture_index = tile_data.TextureReference.GetAssetIndex();
                    // The draw is skipped while the texture reference is unresolved or the texture
                    // is still loading.
                    if(tile_texture_index == -1 || !AssetManager.TextureAssets[tile_texture_index].IsAssetLoadingComplete)
                    {
                        return;
                    }

                    // The flags byte indexes the eight vertex buffers built for each frame, so
                    // only flag values 0 to 7 can be drawn here. Each buffer was built by
                    // CreateQuadVertexBuffer with that flag value.
                    SpriteXnaVertexBuffer vb = tile_data.VertexBuffer[tile_flags];
                    SpriteXnaTexture texture = AssetManager.TextureAssets[tile_texture_index].Texture;

                    m_platform.BindVertexBuffer(vb);
                    m_platform.BindTexture(texture);
                    m_platform.CurrentShader.Parameters["SpriteFlip"].SetValue(new SpriteVector4(0.0f, 0.0f, 1.0f, 1.0f));
                    m_platform.CurrentShader.Parameters["SpritePosition"].SetValue(new SpriteVector2(x, y));
                    m_platform.CurrentShader.Techniques[0].Passes[m_platform.CurrentShaderPass].Apply();
                    // Two triangles in a strip draw the quad bound above, using the shader set by
                    // the caller.
                    m_platform.GraphicsDevice.DrawPrimitives(Microsoft.Xna.Framework.Graphics.PrimitiveType.TriangleStrip, 0, 2);
                }
            }
        }

        public void DrawTileLayer(MapBuilderTileLayer tile_layer)
        {
            // Tiles are drawn in list order, so later tiles cover earlier ones, which matches the
            // top-most choice in FindHighlightedObject.
            m_platform.SetShader(Shader.DefaultAlpha);
            m_platform.SetShaderColor(1.0f, 1.0f, 1.0f, 1.0f);

            foreach (MapBuilderTile tile in tile_layer.Tiles)
            {
                DrawTile(tile.TileHash, tile.TileFlags, tile.X, tile.Y, tile.AnimFrame);
            }

            // The brush preview appears only on the current tile layer, only while the mouse is
            // over the view, and at the snapped cell.
            if (m_cur_tile_layer != -1 && m_tile_layers.IndexOf(tile_layer) == m_cur_tile_layer)
            {
                if (m_mouse_over)
                {
                    m_platform.SetShader(Shader.DefaultAlpha);
                    m_platform.SetShaderColor(1.0f, 1.0f, 1.0f, 0.8f);

                    long tile_hash = m_cur_tile_hash;
                    // The preview is drawn twice at 0.8 alpha: once white with DepthNotEqual and
                    // once tinted red with DepthEqual. Which pass shows depends on the depth
                    // buffer at that spot.
                    m_platform.GraphicsDevice.DepthStencilState = m_platform.DepthNotEqual;
                    DrawTile(tile_hash, m_cur_tile_flags, m_snap_x, m_snap_y, m_cur_tile_anim_frame);

                    m_platform.GraphicsDevice.DepthStencilState = m_platform.DepthEqual;
                    m_platform.SetShaderColor(1.0f, 0.5f, 0.5f, 0.8f);
                    DrawTile(tile_hash, m_cur_tile_flags, m_snap_x, m_snap_y, m_cur_tile_anim_frame);
                }

                // Restored so the layers drawn after this one use the depth test Draw set.
                m_platform.GraphicsDevice.DepthStencilState = m_platform.DepthAlways;
            }
        }

        /// <summary>
        /// Starts loading a sheet's lookups once per path. The guard set holds the path's string
        /// hash, so repeated calls from SetTile, Paste and Load start only one load per path until
        /// Reset.
        /// </summary>
        public void LoadTileSheetTiles(string asset_path)
        {
            if (m_loaded_tile_sheets.Contains(asset_path.GetHashCode()))
            {
                return;
            }

            m_loaded_tile_sheets.Add(asset_path.GetHashCode());

            // This reference is kept in the load data and released by Reset.
            AssetGameplayReference<TileSheetAsset> tile_sheet_ref = new AssetGameplayReference<TileSheetAsset>();
            TileSheetAsset asset = tile_sheet_ref.CreateReference(m_platform, asset_path);

            MapBuilderTileSheetLoadData load_data = new MapBuilderTileSheetLoadData();
            load_data.TileSheetReference = tile_sheet_ref;
            load_data.TileSheetAnims = new List<long>();

            // The index of the new entry in m_loading_tile_sheets is what TileSheetLoadCallback
            // receives to find it.
            int load_index = m_loading_tile_sheets.Count;
            m_loading_tile_sheets.Add(load_data);

            asset.AddAssetLoadCallback(TileSheetLoadCallback, m_platform, load_index);
        }

        /// <summary>
        /// Can run more than once for the same index. It removes the animations it added last time,
        /// registers a texture callback for each texture of the sheet, and rebuilds the animation
        /// lookup.
        /// </summary>
        private void TileSheetLoadCallback(Asset asset, int asset_index, Platform platform, int index)
        {
            TileSheetAsset tile_sheet = asset as TileSheetAsset;
            // A reference that does not resolve leaves nothing to build.
            int tile_sheet_asset_index = m_loading_tile_sheets[index].TileSheetReference.GetAssetIndex();
            if(tile_sheet_asset_index == -1)
            {
                return;
            }

            int[] sheet_textures = tile_sheet.Textures;

            // Only keys recorded for this entry are removed, so other sheets' animations stay in
            // the lookup.
            foreach(long tile_anim in m_loading_tile_sheets[index].TileSheetAnims)
            {
                long tile_hash = tile_anim;
                m_anim_lookup.Remove(tile_hash);
            }
            m_loading_tile_sheets[index].TileSheetAnims.Clear();

            for (int ii = 0; ii < sheet_textures.Length; ii++)
            {
                int texture_data_index = -1;
                // Looks for an existing texture load entry for this sheet and texture, so a
                // repeated run reuses its index instead of adding another entry.
                for (int jj = 0; jj < m_loading_tile_textures.Count; jj++)
                {
                    if (m_loading_tile_textures[jj].TileSheetReference.GetAsset() == tile_sheet
                        && m_loading_tile_textures[jj].TextureReference.GetAssetIndex() == sheet_textures[ii])
                    {
                        texture_data_index = jj;
                        break;
                    }
                }

                if (texture_data_index == -1)
                {
                    MapBuilderTileSheetTextureLoadData texture_load_data = new MapBuilderTileSheetTextureLoadData();
                    texture_load_data.LocalTextureIndex = ii;
                    // Both references are made from asset indices, not paths, since the sheet and
                    // its textures are already known here.
                    texture_load_data.TileSheetReference.CreateReference(tile_sheet_asset_index);
                    texture_load_data.TextureReference.CreateReference(sheet_textures[ii]);
                    texture_load_data.TileSheetFrames = new List<long>();

                    texture_data_index = m_loading_tile_textures.Count;
                    m_loading_tile_textures.Add(texture_load_data);
                }

                // Removing before adding keeps a single TileSheetTextureLoadCallback per texture
                // and entry when this method runs again.
                AssetManager.TextureAssets[sheet_textures[ii]].RemoveAssetLoadCallback(TileSheetTextureLoadCallback, texture_data_index);
                AssetManager.TextureAssets[sheet_textures[ii]].AddAssetLoadCallback(TileSheetTextureLoadCallback, platform, texture_data_index);
            }

            int anim_count = tile_sheet.TileSheetData.Anims.Count;
            for (int ii = 0; ii < anim_count; ii++)
            {
                SpriteAnimation spriteAnim = tile_sheet.TileSheetData.Anims[ii];

                MapBuilderTileSheetAnim tile_anim = new MapBuilderTileSheetAnim();
                tile_anim.AnimDelays = new int[spriteAnim.Frames.Count];
                tile_anim.FrameHashes = new long[spriteAnim.Frames.Count];

                for(int jj = 0; jj < spriteAnim.Frames.Count; jj++)
                {
                    tile_anim.AnimDelays[jj] = spriteAnim.Frames[jj].FrameDelay;
                    tile_anim.FrameHashes[jj] = spriteAnim.Frames[jj].FrameHash;
                    // TotalDelay is the sum of the frame delays, the cycle length GetAnimFrame
                    // takes the modulo of.
                    tile_anim.TotalDelay += spriteAnim.Frames[jj].FrameDelay;
                }

                // The key holds the sheet's AssetId in the high 32 bits and the animation name
                // hash in the low 32 bits, both masked so that negative values do not sign-extend.
                long sheet_id = (long)tile_sheet.AssetId & 0x0FFFFFFFF;
                long anim_id = (long)SpriteHash.FileNameHash(spriteAnim.Name) & 0x0FFFFFFFF;
                long lookup_id = sheet_id << 32 | anim_id;

                // The indexer overwrites any entry with the same key instead of throwing, as Add
                // would.
                m_anim_lookup[lookup_id] = tile_anim;
                m_loading_tile_sheets[index].TileSheetAnims.Add(lookup_id);
            }
        }

        private void TileSheetTextureLoadCallback(Asset asset, int asset_index, Platform platform, int index)
        {
            TileSheetAsset tile_sheet = m_loading_tile_textures[index].TileSheetReference.GetAsset();
            TextureAsset tile_texture = m_loading_tile_textures[index].TextureReference.GetAsset();
            int local_texture_index = m_loading_tile_textures[index].LocalTextureIndex;

            // Frames built by an earlier run for this entry are torn down first: their eight
            // buffers are destroyed, their texture reference released and their keys removed.
            foreach(long tile_hash in m_loading_tile_textures[index].TileSheetFrames)
            {
                long lookup_index = tile_hash;
                MapBuilderTileSheetTileData tile_lookup;
                if(m_tile_lookup.TryGetValue(lookup_index, out tile_lookup))
                {
                    foreach(SpriteXnaVertexBuffer vb in tile_lookup.VertexBuffer)
                    {
                        platform.DestroyVertexBuffer(vb);
                    }
                    tile_lookup.TextureReference.DestroyReference();
                    m_tile_lookup.Remove(lookup_index);
                }
            }

            int tile_width = 0;
            int tile_height = 0;
            int texture_width = 0;
            int texture_height = 0;
            tile_sheet.GetTileInformationForTexture(local_texture_index, out tile_width, out tile_height, out texture_width, out texture_height);

            // At least one tile per axis, even when the texture is smaller than a tile. Example: a
            // 64 x 48 texture with 16 x 16 tiles gives 4 x 3 frames.
            int tiles_x = Math.Max(texture_width / tile_width, 1);
            int tiles_y = Math.Max(texture_height / tile_height, 1);

            // A frame key holds the texture's AssetId in the high 32 bits, the row in bits 16 to
            // 31 and the column in bits 0 to 15. Example: row 2, column 5 gives low bits
            // 0x00020005. The shift leaves the low 32 bits zero, so no mask is needed.
            long tile_texture_id = (long)tile_texture.AssetId << 32;
            for (int yy = 0; yy < tiles_y; yy++)
            {
                for (int xx = 0; xx < tiles_x; xx++)
                {
                    long tile_hash = tile_texture_id;
                    tile_hash |= ((long)yy) << 16;
                    tile_hash |= (long)xx;

                    MapBuilderTileSheetTileData tile_data = new MapBuilderTileSheetTileData();
                    tile_data.VertexBuffer = new object[8];

                    // One quad per flag value 0 to 7, each cut from the texture at pixel (xx *
                    // tile_width, yy * tile_height), which is the table DrawTile indexes by its
                    // flags.
                    for (byte ii = 0; ii < 8; ii++)
                    {
                        SpriteXnaVertexBuffer vb = platform.CreateQuadVertexBuffer(0, 0, tile_width, tile_height, xx * tile_width, yy * tile_height, texture_width, texture_height, ii);
                        tile_data.VertexBuffer[ii] = vb;
                    }
                    // Each frame gets its own texture reference, released in Reset or when this
                    // entry is rebuilt.
                    tile_data.TextureReference.CreateReference(tile_sheet.Textures[local_texture_index]);
                    tile_data.TileWidth = tile_width;
                    tile_data.TileHeight = tile_height;

                    m_tile_lookup[tile_hash] = tile_data;
                    // The key is recorded so that a later run for this entry can find and remove
                    // the frame.
                    m_loading_tile_textures[index].TileSheetFrames.Add(tile_hash);
                }
            }
        }

        /// <summary>
        /// Returns the index of an existing reference whose asset id equals the path hash, or adds
        /// a reference and registers EntityLoadCallback with the new index. Entities store these
        /// indices, and nothing removes entries before Reset.
        /// </summary>
        public int LoadEntity(string asset_path)
        {
            int load_index = GetLoadIndex(asset_path);
            if (load_index != -1)
            {
                return load_index;
            }

            AssetGameplayReference<EntityAsset> entity_ref = new AssetGameplayReference<EntityAsset>();
            EntityAsset asset = entity_ref.CreateReference(m_platform, asset_path);
            m_loaded_entity_assets.Add(entity_ref);

            load_index = m_loaded_entity_assets.Count - 1;
            asset.AddAssetLoadCallback(EntityLoadCallback, m_platform, load_index);
            return load_index;
        }

        /// <summary>
        /// Used by Load. Sets the entity's load index and adds it to entities. When the asset is
        /// already known and loaded, the stored JSON is applied at once; otherwise
        /// EntityLoadCallback applies it later.
        /// </summary>
        public int LoadEntity(string asset_path, ref MapBuilderEntity entity, List<MapBuilderEntity> entities)
        {
            int load_index = GetLoadIndex(asset_path);

            // A known asset that is still loading or failed to load leaves the JSON string in
            // place for later.
            if (load_index != -1)
            {
                entity.EntityLoadIndex = load_index;

                EntityAsset entity_asset = m_loaded_entity_assets[load_index].GetAsset();
                if (entity_asset.SuccessfullyLoaded)
                {
                    JsonReader reader = new JsonReader(entity.EntityOverrideString);
                    entity.EntityOverrides = EntityManager.GetDefaultOverridesForUpdater(entity_asset.Props, 0, 0);
                    // The JSON is read over the asset's default overrides, so fields the JSON
                    // leaves out keep their defaults.
                    JsonMapper.ReadValue(entity.EntityOverrides.GetType(), reader, false, entity.EntityOverrides);
                    entity.EntityOverrideString = null;

                    SpriteAsset sprite_asset = AssetManager.SpriteAssets[entity_asset.SpriteIndex];
                    // Sizes are set only when the sprite has loaded as well. Otherwise
                    // TextureLoadCallback fills them later.
                    if (sprite_asset.SuccessfullyLoaded)
                    {
                        int tile_width;
                        int tile_height;
                        GetEntityTileSizes(sprite_asset, out tile_width, out tile_height);
                        entity.TileWidth = tile_width;
                        entity.TileHeight = tile_height;
                    }
                }

                entities.Add(entity);
                return load_index;
            }
            else
            {
                // The entity is added before the callback is registered, so it is already in the
                // list whenever EntityLoadCallback scans for this index.
                AssetGameplayReference<EntityAsset> entity_ref = new AssetGameplayReference<EntityAsset>();
                EntityAsset asset = entity_ref.CreateReference(m_platform, asset_path);

                m_loaded_entity_assets.Add(entity_ref);
                load_index = m_loaded_entity_assets.Count - 1;

                entity.EntityLoadIndex = load_index;
                entities.Add(entity);
                asset.AddAssetLoadCallback(EntityLoadCallback, m_platform, load_index);

                return load_index;
            }
        }

        /// <summary>
        /// A linear search comparing the path hash with each resolved asset's AssetId. References
        /// whose GetAsset returns null are skipped, so a path whose earlier reference has not
        /// resolved yet gets a new one.
        /// </summary>
        public int GetLoadIndex(string asset_path)
        {
            int hash = SpriteHash.FileNameHash(asset_path);

            int loaded_entity_count = m_loaded_entity_assets.Count;
            for (int ii = 0; ii < loaded_entity_count; ii++)
            {
                EntityAsset entity_asset = m_loaded_entity_assets[ii].GetAsset();
                if (entity_asset != null)
                {
                    if (hash == entity_asset.AssetId)
                    {
                        return ii;
                    }
                }
            }

            return -1;
        }

        /// <summary>
        /// Fills in overrides for every entity that uses this asset. The stored JSON is read over
        /// the asset's defaults. If that fails or there is no JSON, defaults are used. Either is
        /// shifted by the paste offset for deferred pastes. Then it waits for the sprite to read
        /// sizes.
        /// </summary>
        private void EntityLoadCallback(Asset asset, int asset_index, Platform platform, int index)
        {
            EntityAsset entity_asset = asset as EntityAsset;

            int layer_count = m_entity_layers.Count;
            for (int jj = 0; jj < layer_count; jj++)
            {
                List<MapBuilderEntity> entities = m_entity_layers[jj].Entities;
                int entity_count = entities.Count;
                for (int ii = 0; ii < entity_count; ii++)
                {
                    // Every entity on every layer with this load index is updated, not only the
                    // one that started the load.
                    if (entities[ii].EntityLoadIndex == index)
                    {
                        // Exceptions from parsing are caught and ignored, and the null check below
                        // then decides whether defaults are needed.
                        try
                        {
                            JsonReader reader = new JsonReader(entities[ii].EntityOverrideString);
                            MapBuilderEntity temp = entities[ii];
                            temp.EntityOverrides = EntityManager.GetDefaultOverridesForUpdater(entity_asset.Props, 0, 0);
                            JsonMapper.ReadValue(temp.EntityOverrides.GetType(), reader, false, temp.EntityOverrides);
                            // A deferred paste is shifted here too, as in the fallback below.
                            if (temp.SetRelativePos)
                            {
                                temp.EntityOverrides.X += ClipboardRelativeX - temp.RelX;
                                temp.EntityOverrides.Y += ClipboardRelativeY - temp.RelY;
                            }
                            temp.EntityOverrideString = null;
                            entities[ii] = temp;
                        }
                        catch (Exception)
                        {
                        }

                        if(entities[ii].EntityOverrides == null)
                        {
                            MapBuilderEntity temp = entities[ii];
                            // Example: with ClipboardRelativeX 300 and RelX 100, the defaults are
                            // placed at X 200.
                            int rel_x = temp.SetRelativePos ? ClipboardRelativeX - temp.RelX : 0;
                            int rel_y = temp.SetRelativePos ? ClipboardRelativeY - temp.RelY : 0;
                            
                            temp.EntityOverrides = EntityManager.GetDefaultOverridesForUpdater(entity_asset.Props, rel_x, rel_y);
                            temp.EntityOverrideString = null;
                            entities[ii] = temp;
                        }
                    }
                }
            }

            // Extents are recalculated now that these entities have positions.
            CalculateExtents();
            // Chains on to the sprite with the same index: SpriteLoadCallback waits for the
            // texture of the first frame, and TextureLoadCallback then sets the sizes.
            AssetManager.SpriteAssets[entity_asset.SpriteIndex].AddAssetLoadCallback(SpriteLoadCallback, platform, index);
        }

        private void SpriteLoadCallback(Asset asset, int asset_index, Platform platform, int index)
        {
            SpriteAsset sprite_asset = asset as SpriteAsset;

            // Prefers the animation named "Idle" and falls back to animation 0, as the other size
            // lookups do.
            int anim_index = sprite_asset.GetAnimIndex("Idle");
            TextureFrame[] anim = anim_index != -1 ? sprite_asset.GetAnim(anim_index) : sprite_asset.GetAnim(0);
            
            // A sprite with no frames registers no texture callback, so its entities keep the
            // sizes they already have.
            if (anim != null && anim.Length > 0)
            {
                int texture_index = sprite_asset.GetGlobalTextureIndex(anim[0].TextureIndex);
                AssetManager.TextureAssets[texture_index].AddAssetLoadCallback(TextureLoadCallback, platform, index);
            }
        }

        /// <summary>
        /// Falls back to 16 x 16 when the chosen animation has no frames.
        /// </summary>
        private void GetEntityTileSizes(SpriteAsset sprite, out int tile_width, out int tile_height)
        {
            int anim_index = sprite.GetAnimIndex("Idle");
            TextureFrame[] anim = anim_index != -1 ? sprite.GetAnim(anim_index) : sprite.GetAnim(0);
            tile_width = 16;
            tile_height = 16;
            if (anim != null && anim.Length > 0)
            {
                tile_width = anim[0].FrameWidth;
                tile_height = anim[0].FrameHeight;
            }
        }

        /// <summary>
        /// Reads the sizes from the sprite's first frame once its texture has loaded, and gives
        /// them to every entity with this load index on every layer.
        /// </summary>
        private void TextureLoadCallback(Asset asset, int asset_index, Platform platform, int index)
        {
            EntityAsset entity_asset = m_loaded_entity_assets[index].GetAsset();
            SpriteAsset sprite = AssetManager.SpriteAssets[entity_asset.SpriteIndex];

            int tile_width;
            int tile_height;
            GetEntityTileSizes(sprite, out tile_width, out tile_height);

            int layer_count = m_entity_layers.Count;
            for (int jj = 0; jj < layer_count; jj++)
            {
                List<MapBuilderEntity> entities = m_entity_layers[jj].Entities;
                int entity_count = entities.Count;
                for (int ii = 0; ii < entity_count; ii++)
                {
                    if (entities[ii].EntityLoadIndex == index)
                    {
                        MapBuilderEntity temp = entities[ii];
                        temp.TileWidth = tile_width;
                        temp.TileHeight = tile_height;
                        entities[ii] = temp;
                    }
                }
            }
        }

        public MapBuilderEntityLayer SelectedEntityLayer => m_cur_entity_layer >= 0 ? m_entity_layers[m_cur_entity_layer] : null;

        public void SetEntity(string entity_asset_path)
        {
            // The asset may still be loading. CreateEntity does nothing until
            // IsAssetLoadingComplete is true.
            m_cur_entity_load_index = LoadEntity(entity_asset_path);
        }

        public void SetInvalidEntity()
        {
            // Only the brush is cleared. The current entity layer stays, so clicks select again.
            m_cur_entity_load_index = -1;
        }

        public void SetEntityLayer(int layer)
        {
            SetInvalidLayer();
            m_cur_entity_layer = layer;
        }

        public bool CreateEntityLayer(string name)
        {
            // Names must be unique among entity layers only.
            for (int ii = 0; ii < m_entity_layers.Count; ii++)
            {
                if (name == m_entity_layers[ii].LayerName)
                {
                    return false;
                }
            }

            MapBuilderEntityLayer layer = new MapBuilderEntityLayer();
            layer.LayerName = name;
            layer.LayerOrder = m_new_layer_order;
            m_new_layer_order += 1000;

            m_entity_layers.Add(layer);
            return true;
        }

        public bool RenameEntityLayer(int layer_index, string name)
        {
            if (m_entity_layers[layer_index].LayerName == name)
            {
                return true;
            }

            if (name.Length == 0)
            {
                return false;
            }

            for (int ii = 0; ii < m_entity_layers.Count; ii++)
            {
                if (layer_index != ii && name == m_entity_layers[ii].LayerName)
                {
                    return false;
                }
            }

            m_entity_layers[layer_index].LayerName = name;
            return true;
        }

        public void CreateEntity()
        {
            if (m_cur_entity_load_index == -1)
            {
                return;
            }

            EntityAsset asset = m_loaded_entity_assets[m_cur_entity_load_index].GetAsset();
            // Clicks made before the brush asset has loaded are ignored.
            if(!asset.IsAssetLoadingComplete)
            {
                return;
            }

            MapBuilderEntity entity = new MapBuilderEntity();
            entity.EntityLoadIndex = m_cur_entity_load_index;
            // The entity is placed at the raw mouse position, not snapped to the grid.
            entity.EntityOverrides = EntityManager.GetDefaultOverridesForUpdater(asset.Props, m_mouse_x, m_mouse_y);

            SpriteAsset sprite = AssetManager.SpriteAssets[asset.SpriteIndex];
            int anim_index = sprite.GetAnimIndex("Idle");
            TextureFrame[] anim = anim_index != -1 ? sprite.GetAnim(anim_index) : sprite.GetAnim(0);
            if(anim.Length > 0)
            {
                entity.TileWidth = anim[0].FrameWidth;
                entity.TileHeight = anim[0].FrameHeight;
            }

            // The caller must have a current entity layer. LeftMouseUp checks this before calling.
            m_entity_layers[m_cur_entity_layer].Entities.Add(entity);

            // Extents grow from the entity's corner only, like the tile case in CreateTile.
            m_min_x = Math.Min(m_mouse_x, m_min_x);
            m_min_y = Math.Min(m_mouse_y, m_min_y);
            m_max_x = Math.Max(m_mouse_x, m_max_x);
            m_max_y = Math.Max(m_mouse_y, m_max_y);
        }

        public void DestroyEntityLayer(int layer_index)
        {
            // The current index is moved down when an earlier layer is removed, so it still names
            // the same layer.
            m_entity_layers.RemoveAt(layer_index);
            if (layer_index == m_cur_entity_layer)
            {
                SetInvalidLayer();
            }
            else if (layer_index < m_cur_entity_layer)
            {
                m_cur_entity_layer--;
            }
        }

        public void DrawEntityLayer(MapBuilderEntityLayer entity_layer)
        {
            m_platform.SetShader(Shader.DefaultAlpha);
            m_platform.SetShaderColor(1.0f, 1.0f, 1.0f, 1.0f);

            int entity_count = entity_layer.Entities.Count;
            for (int ii = 0; ii < entity_count; ii++)
            {
                MapBuilderEntity entity = entity_layer.Entities[ii];
                // Entities still loading, with no overrides yet, are not drawn.
                if (entity.EntityOverrides != null && entity.EntityLoadIndex != -1)
                {
                    EntityAsset entity_asset = m_loaded_entity_assets[entity.EntityLoadIndex].GetAsset();
                    DrawEntityAsset(entity_asset, entity.EntityOverrides.X, entity.EntityOverrides.Y, entity.EntityOverrides.FlipX);
                }
            }

            // The brush preview is drawn at the raw mouse position, unflipped, while the mouse is
            // over the view.
            if(m_cur_entity_load_index != -1 && m_mouse_over)
            {
                DrawEntityAsset(m_loaded_entity_assets[m_cur_entity_load_index].GetAsset(), m_mouse_x, m_mouse_y, false);
            }
        }

        /// <summary>
        /// Draws only the first frame of "Idle", or of animation 0, and nothing until the asset and
        /// the assets it references have loaded. BindBucketId must succeed before DrawFrame is
        /// called.
        /// </summary>
        public void DrawEntityAsset(EntityAsset entity_asset, int x, int y, bool flip_x)
        {
            if (entity_asset != null && entity_asset.AreReferencedAssetsLoaded())
            {
                SpriteAsset sprite = AssetManager.SpriteAssets[entity_asset.SpriteIndex];
                int anim_index = sprite.GetAnimIndex("Idle");
                TextureFrame[] anim = anim_index != -1 ? sprite.GetAnim(anim_index) : sprite.GetAnim(0);
                if(anim == null || anim.Length == 0)
                {
                    return;
                }

                ulong bucket = sprite.GetBucketIdForFrame(ref anim[0]);
                if (sprite.BindBucketId(m_platform, bucket))
                {
                    DrawUtil.DrawFrame(m_platform, x, y, flip_x, false, ref anim[0]);
                }
            }
        }

        public MapBuilderEffectLayer SelectedEffectLayer => m_cur_effect_layer >= 0 ? m_effect_layers[m_cur_effect_layer] : null;

        public void SetEffectLayer(int layer)
        {
            SetInvalidLayer();
            m_cur_effect_layer = layer;
            // Records the layer's effect type so that EffectLayerModified can tell when it has
            // been changed.
            m_effect_layer_type = m_effect_layers[m_cur_effect_layer].EffectType;
        }

        public bool CreateEffectLayer(string name)
        {
            // Names must be unique among effect layers only.
            for (int ii = 0; ii < m_effect_layers.Count; ii++)
            {
                if (name == m_effect_layers[ii].LayerName)
                {
                    return false;
                }
            }

            MapBuilderEffectLayer layer = new MapBuilderEffectLayer();
            layer.LayerName = name;
            layer.LayerOrder = m_new_layer_order;
            m_new_layer_order += 1000;

            m_effect_layers.Add(layer);
            return true;
        }

        public bool RenameEffectLayer(int layer_index, string name)
        {
            if (m_effect_layers[layer_index].LayerName == name)
            {
                return true;
            }

            if (name.Length == 0)
            {
                return false;
            }

            for (int ii = 0; ii < m_effect_layers.Count; ii++)
            {
                if (layer_index != ii && name == m_effect_layers[ii].LayerName)
                {
                    return false;
                }
            }

            m_effect_layers[layer_index].LayerName = name;
            return true;
        }

        public void DestroyEffectLayer(int layer_index)
        {
            m_effect_layers.RemoveAt(layer_index);
            if (layer_index == m_cur_effect_layer)
            {
                SetInvalidLayer();
            }
            else if (layer_index < m_cur_effect_layer)
            {
                m_cur_effect_layer--;
            }
        }

        public void EffectLayerModified()
        {
            // Acts only when EffectType has changed since the layer became current. The old
            // overrides are dropped, a default instance of the new type's overrides is created,
            // and the refresh callback shows the layer again. An unknown type leaves the overrides
            // null and does not refresh. A current effect layer is required.
            if (m_effect_layer_type != m_effect_layers[m_cur_effect_layer].EffectType)
            {
                m_effect_layers[m_cur_effect_layer].EffectOverrides = null;
                m_effect_layer_type = m_effect_layers[m_cur_effect_layer].EffectType;

                for (int ii = 0; ii < MapEffects.MapEffectTypes.Count; ii++)
                {
                    if (m_effect_layers[m_cur_effect_layer].EffectType == MapEffects.MapEffectTypes[ii].ClassType.Name)
                    {
                        m_effect_layers[m_cur_effect_layer].EffectOverrides = Activator.CreateInstance(MapEffects.MapEffectTypes[ii].OverridesType) as MapEffectOverrides;
                        m_refresh_select_cb(m_effect_layers[m_cur_effect_layer]);
                        break;
                    }
                }
            }
        }

        public MapBuilderImageLayer SelectedImageLayer => m_cur_image_layer >= 0 ? m_image_layers[m_cur_image_layer] : null;

        public void SetImage(string image_asset_path)
        {
            // Sets the image the next click in the current image layer drops. Clearing the
            // selection flag hides any selection outline.
            m_cur_image_layer_info_index = LoadImageLayer(image_asset_path);
            m_selection_valid = false;
        }

        public void SetImageLayer(int index)
        {
            SetInvalidLayer();
            m_cur_image_layer = index;
        }

        /// <summary>
        /// Returns the info index for a path hash, or adds an entry, creates its texture reference
        /// and registers ImageLayerLoadCallback to build its quad. A newly added entry also becomes
        /// the current image.
        /// </summary>
        public int LoadImageLayer(string image_asset_path)
        {
            int hash = SpriteHash.FileNameHash(image_asset_path);

            for (int ii = 0; ii < m_image_layer_info.Count; ii++)
            {
                if (hash == m_image_layer_info[ii].AssetId)
                {
                    return ii;
                }
            }

            MapBuilderImageLayerInfo image_layer_info = new MapBuilderImageLayerInfo();
            image_layer_info.AssetId = hash;
            image_layer_info.FileName = image_asset_path;
            image_layer_info.TextureReference.CreateReference(m_platform, image_asset_path);

            // Load calls this too, so after a load the image of the last new entry is the one that
            // would be dropped.
            m_cur_image_layer_info_index = m_image_layer_info.Count;
            m_image_layer_info.Add(image_layer_info);

            TextureAsset asset = image_layer_info.TextureReference.GetAsset();
            asset.AddAssetLoadCallback(ImageLayerLoadCallback, m_platform, m_cur_image_layer_info_index);

            return m_cur_image_layer_info_index;
        }

        public bool CreateImageLayer(string name)
        {
            for (int ii = 0; ii < m_image_layers.Count; ii++)
            {
                if (name == m_image_layers[ii].LayerName)
                {
                    return false;
                }
            }

            MapBuilderImageLayer layer = new MapBuilderImageLayer();
            layer.LayerName = name;
            layer.LayerOrder = m_new_layer_order;
            // New image layers repeat on both axes and have no image (-1) until one is dropped in.
            layer.RepeatX = true;
            layer.RepeatY = true;
            layer.ImageLayerInfoIndex = -1;
            m_new_layer_order += 1000;

            m_image_layers.Add(layer);
            return true;
        }

        public void DestroyImageLayer(int layer_index)
        {
            m_image_layers.RemoveAt(layer_index);
            if (layer_index == m_cur_image_layer)
            {
                SetInvalidLayer();
            }
            else if (layer_index < m_cur_image_layer)
            {
                m_cur_image_layer--;
            }
        }

        public void DropImageIntoImageLayer()
        {
            if (m_cur_image_layer != -1)
            {
                // Uses m_placement_x/y as last computed by the DrawImageLayer preview, so the
                // image lands where the translucent preview was shown.
                m_image_layers[m_cur_image_layer].ImageLayerInfoIndex = m_cur_image_layer_info_index;
                m_image_layers[m_cur_image_layer].OffsetX = m_placement_x;
                m_image_layers[m_cur_image_layer].OffsetY = m_placement_y;

            }
        }

        public string GetImageLayerFile(int image_layer_info_index)
        {
            return m_image_layer_info[image_layer_info_index].FileName;
        }

        /// <summary>
        /// Builds one quad the full size of the image once the texture has loaded. DrawImageLayer
        /// skips an entry whose buffer is still null.
        /// </summary>
        private void ImageLayerLoadCallback(Asset asset, int asset_index, Platform platform, int index)
        {
            TextureAsset texture = asset as TextureAsset;
            SpriteXnaTexture image = texture.Texture;

            int image_width = platform.GetTextureWidth(image);
            int image_height = platform.GetTextureHeight(image);

            m_image_layer_info[index].VertexBuffer = platform.CreateQuadVertexBuffer(0, 0, image_width, image_height, 0, 0, image_width, image_height, 0);
        }

        public void DrawImageLayer(MapBuilderImageLayer image_layer, int res_width, int res_height, int camera_x, int camera_y)
        {
            // Nothing is drawn for a zero or negative view size.
            if (res_width <= 0 || res_height <= 0)
            {
                return;
            }

            // The current layer is drawn at 0.9 alpha while the mouse is over the view, with the
            // placement preview drawn on top of it.
            if (m_cur_image_layer != -1 && image_layer == m_image_layers[m_cur_image_layer] && m_mouse_over)
            {
                m_platform.SetShader(Shader.DefaultAlpha);
                m_platform.SetShaderColor(1.0f, 1.0f, 1.0f, 0.9f);
            }
            else
            {
                m_platform.SetShader(Shader.DefaultAlpha);
                m_platform.SetShaderColor(1.0f, 1.0f, 1.0f, 1.0f);
            }

            int offset_x = image_layer.OffsetX;
            int offset_y = image_layer.OffsetY;
            int info_index = image_layer.ImageLayerInfoIndex;
            DrawImageLayer(image_layer, res_width, res_height, camera_x, camera_y, offset_x, offset_y, info_index);

            if (m_cur_image_layer != -1 && image_layer == m_image_layers[m_cur_image_layer] && m_mouse_over && m_cur_image_layer_info_index != -1)
            {
                info_index = m_cur_image_layer_info_index;
                SpriteXnaTexture texture = m_image_layer_info[info_index].TextureReference.GetAsset().Texture;
                int texture_width = m_platform.GetTextureWidth(texture);
                int texture_height = m_platform.GetTextureHeight(texture);

                // Works in map pixels: the camera position plus half the view size is the centre
                // the parallax formula below uses.
                int camera_center_x = camera_x + res_width / 2;
                int camera_center_y = camera_y + res_height / 2;
                int horz_paralax = image_layer.RepeatX ? -image_layer.HorzParalax : -image_layer.HorzParalax;
                int vert_paralax = image_layer.RepeatY ? -image_layer.VertParalax : -image_layer.VertParalax;
                // Solves the position formula of the eight-argument DrawImageLayer for the offset
                // that puts the image's drawn position at the mouse. With zero parallax the offset
                // is just the mouse's distance from the camera centre, so a mouse at 260 with the
                // centre at 200 gives 60.
                m_placement_x = image_layer.HorzParalax == 0 ? m_mouse_x - camera_center_x : (((m_mouse_x - (camera_center_x + camera_center_x * 10 / horz_paralax)) * horz_paralax) + texture_width / 2 * 10) / (horz_paralax - 10);
                m_placement_y = image_layer.VertParalax == 0 ? m_mouse_y - camera_center_y : (((m_mouse_y - (camera_center_y + camera_center_y * 10 / vert_paralax)) * vert_paralax) + texture_height / 2 * 10) / (vert_paralax - 10);

                m_platform.SetShader(Shader.DefaultAlpha);
                m_platform.SetShaderColor(1.0f, 1.0f, 1.0f, 0.7f);
                // The preview is drawn at 0.7 alpha with the computed placement, which
                // DropImageIntoImageLayer copies on the next click.
                DrawImageLayer(image_layer, res_width, res_height, camera_x, camera_y, m_placement_x, m_placement_y, info_index);
            }
        }

        /// <summary>
        /// Draws one image at offset_x/offset_y, repeated across the view where RepeatX/RepeatY are
        /// set, with the shader and colour the caller set.
        /// </summary>
        public void DrawImageLayer(MapBuilderImageLayer image_layer, int res_width, int res_height, int camera_x, int camera_y, int offset_x, int offset_y, int info_index)
        {
            if (info_index == -1)
            {
                return;
            }

            // The texture and its buffer come from the shared info entry, so layers using the same
            // image share them.
            SpriteXnaTexture texture = m_image_layer_info[info_index].TextureReference.GetAsset().Texture;
            SpriteXnaVertexBuffer vb = m_image_layer_info[info_index].VertexBuffer;
            if (texture == null || vb == null)
            {
                return;
            }

            m_platform.BindVertexBuffer(vb);
            m_platform.BindTexture(texture);

            int texture_width = m_platform.GetTextureWidth(texture);
            int texture_height = m_platform.GetTextureHeight(texture);
            int camera_center_x = camera_x + res_width / 2;
            int camera_center_y = camera_y + res_height / 2;
            int sprite_center_x = offset_x + texture_width / 2;
            int sprite_center_y = offset_y + texture_height / 2;
            // The stored parallax is negated before use. A parallax of 0 keeps the image at a
            // fixed offset from the camera centre.
            int horz_paralax = image_layer.RepeatX ? -image_layer.HorzParalax : -image_layer.HorzParalax;
            int vert_paralax = image_layer.RepeatY ? -image_layer.VertParalax : -image_layer.VertParalax;
            // With HorzParalax 0, an offset of 40 and a camera centre of 200 draw at 240. With
            // HorzParalax -20, an offset of 0, a centre of 200 and a width of 100, the value is
            // 200 + (200 - 50) * 10 / 20 = 275.
            int sprite_position_x = image_layer.HorzParalax == 0 ? offset_x + camera_center_x : camera_center_x + (offset_x + (camera_center_x - sprite_center_x) * 10 / horz_paralax);
            int sprite_position_y = image_layer.VertParalax == 0 ? offset_y + camera_center_y : camera_center_y + (offset_y + (camera_center_y - sprite_center_y) * 10 / vert_paralax);

            if (image_layer.RepeatX && image_layer.RepeatY)
            {
                // When repeating, only the position modulo the texture size matters. Drawing
                // starts one texture before the camera's left edge and continues until past the
                // right edge. Example: a width of 100 and a relative position of 250 give a
                // remainder of 50, so drawing starts at camera_x - 50. A remainder of -30 is
                // corrected to 70.
                int offset_x_min = (sprite_position_x - camera_center_x) % texture_width;
                offset_x_min = offset_x_min < 0 ? texture_width + offset_x_min : offset_x_min;
                sprite_position_x = camera_x - texture_width + offset_x_min;

                int offset_y_min = (sprite_position_y - camera_center_y) % texture_height;
                offset_y_min = offset_y_min < 0 ? texture_height + offset_y_min : offset_y_min;
                sprite_position_y = camera_y - texture_height + offset_y_min;

                int camera_x_max = camera_x + res_width;
                int camera_y_max = camera_y + res_height;

                // Rows and columns step by the texture size until they pass the far edge of the
                // view, so partly visible copies at both ends are drawn as well.
                for (int yy = sprite_position_y; yy < camera_y_max; yy += texture_height)
                {
                    for (int xx = sprite_position_x; xx < camera_x_max; xx += texture_width)
                    {
                        m_platform.CurrentShader.Parameters["SpriteFlip"].SetValue(new SpriteVector4(0.0f, 0.0f, 1.0f, 1.0f));
                        m_platform.CurrentShader.Parameters["SpritePosition"].SetValue(new SpriteVector2(xx, yy));
                        m_platform.CurrentShader.Techniques[0].Passes[m_platform.CurrentShaderPass].Apply();
                        m_platform.GraphicsDevice.DrawPrimitives(Microsoft.Xna.Framework.Graphics.PrimitiveType.TriangleStrip, 0, 2);
                    }
                }
            }
            else if (image_layer.RepeatX)
            {
                // Only X repeats. Each copy sits on the single row given by the parallax position.
                int offset_x_min = (sprite_position_x - camera_center_x) % texture_width;
                offset_x_min = offset_x_min < 0 ? texture_width + offset_x_min : offset_x_min;
                sprite_position_x = camera_x - texture_width + offset_x_min;

                int camera_x_max = camera_x + res_width;

                for (int xx = sprite_position_x; xx < camera_x_max; xx += texture_width)
                {
                    m_platform.CurrentShader.Parameters["SpriteFlip"].SetValue(new SpriteVector4(0.0f, 0.0f, 1.0f, 1.0f));
                    m_platform.CurrentShader.Parameters["SpritePosition"].SetValue(new SpriteVector2(xx, sprite_position_y));
                    m_platform.CurrentShader.Techniques[0].Passes[m_platform.CurrentShaderPass].Apply();
                    m_platform.GraphicsDevice.DrawPrimitives(Microsoft.Xna.Framework.Graphics.PrimitiveType.TriangleStrip, 0, 2);
                }
            }
            else if (image_layer.RepeatY)
            {
                // Only Y repeats. Each copy sits in the single column given by the parallax
                // position.
                int offset_y_min = (sprite_position_y - camera_center_y) % texture_height;
                offset_y_min = offset_y_min < 0 ? texture_height + offset_y_min : offset_y_min;
                sprite_position_y = camera_y - texture_height + offset_y_min;

                int camera_y_max = camera_y + res_height;

                for (int yy = sprite_position_y; yy < camera_y_max; yy += texture_height)
                {
                    m_platform.CurrentShader.Parameters["SpriteFlip"].SetValue(new SpriteVector4(0.0f, 0.0f, 1.0f, 1.0f));
                    m_platform.CurrentShader.Parameters["SpritePosition"].SetValue(new SpriteVector2(sprite_position_x, yy));
                    m_platform.CurrentShader.Techniques[0].Passes[m_platform.CurrentShaderPass].Apply();
                    m_platform.GraphicsDevice.DrawPrimitives(Microsoft.Xna.Framework.Graphics.PrimitiveType.TriangleStrip, 0, 2);
                }
            }
            else
            {
                // No repeat: one copy at the parallax position, which may fall outside the view.
                m_platform.CurrentShader.Parameters["SpriteFlip"].SetValue(new SpriteVector4(0.0f, 0.0f, 1.0f, 1.0f));
                m_platform.CurrentShader.Parameters["SpritePosition"].SetValue(new SpriteVector2(sprite_position_x, sprite_position_y));
                m_platform.CurrentShader.Techniques[0].Passes[m_platform.CurrentShaderPass].Apply();
                m_platform.GraphicsDevice.DrawPrimitives(Microsoft.Xna.Framework.Graphics.PrimitiveType.TriangleStrip, 0, 2);
            }
        }

        /// <summary>
        /// The object handed to the selection callback for a single entity. ReadOnly on EntityFile
        /// makes a property grid show the path without allowing it to be edited.
        /// </summary>
        public class EntitySelectInfo
        {
            [ReadOnly(true)]
            public string EntityFile { get; set; }

            public EntityOverrides Overrides { get; set; }
        }

        /// <summary>
        /// Rubber-band corners in map pixels, in the order they were dragged. Readers take the min
        /// and max.
        /// </summary>
        private int m_selection_start_x;
        private int m_selection_start_y;
        private int m_selection_end_x;
        private int m_selection_end_y;
        /// <summary>
        /// True once a selection has begun, even an empty one. It guards Copy, Cut, Delete,
        /// dragging and the outline drawing.
        /// </summary>
        private bool m_selection_valid = false;
        private bool m_is_selecting = false;
        private bool m_is_dragging = false;
        private int m_drag_x;
        private int m_drag_y;
        /// <summary>
        /// Movement not yet applied to dragged tiles, always under one 16-pixel cell on each axis
        /// after UpdateDrag.
        /// </summary>
        private int m_drag_snap_x;
        private int m_drag_snap_y;

        private SpritePlatformWin.WinPlatform m_platform;
        private SelectObjectCB m_object_select_cb;
        private RefreshSelectCB m_refresh_select_cb;
        /// <summary>
        /// Created lazily, either by SelectMapProperties or by Load when a properties type is
        /// registered.
        /// </summary>
        private object m_map_properties;

        private int m_mouse_x;
        private int m_mouse_y;
        /// <summary>
        /// The mouse position rounded down to the 16-pixel grid, where tiles are placed and
        /// removed.
        /// </summary>
        private int m_snap_x;
        private int m_snap_y;

        private int m_min_x;
        private int m_min_y;
        private int m_max_x;
        private int m_max_y;

        /// <summary>
        /// Entries are found by the index passed to their load callbacks, so they are only appended
        /// and are replaced as a whole in Reset.
        /// </summary>
        private List<MapBuilderTileSheetLoadData> m_loading_tile_sheets = new List<MapBuilderTileSheetLoadData>();
        private List<MapBuilderTileSheetTextureLoadData> m_loading_tile_textures = new List<MapBuilderTileSheetTextureLoadData>();
        /// <summary>
        /// Holds string.GetHashCode of each sheet path whose load has started.
        /// </summary>
        private HashSet<int> m_loaded_tile_sheets = new HashSet<int>();
        /// <summary>
        /// An index into this list is what MapBuilderEntity.EntityLoadIndex and
        /// m_cur_entity_load_index hold.
        /// </summary>
        private List<AssetGameplayReference<EntityAsset>> m_loaded_entity_assets = new List<AssetGameplayReference<EntityAsset>>();

        /// <summary>
        /// Indices into the current layer's list, or -1 when nothing is under the mouse.
        /// </summary>
        private int m_highlighted_tile = -1;
        private int m_highlighted_entity = -1;
        /// <summary>
        /// Indices into the current layer's list, in the order they were added. DeleteSelection
        /// sorts them.
        /// </summary>
        private List<int> m_selected_tiles = new List<int>();
        private List<int> m_selected_entities = new List<int>();

        private List<MapBuilderTileLayer> m_tile_layers = new List<MapBuilderTileLayer>();
        /// <summary>
        /// Maps a frame key (texture id, row, column) to the frame's eight vertex buffers, texture
        /// reference and size.
        /// </summary>
        private Dictionary<long, MapBuilderTileSheetTileData> m_tile_lookup = new Dictionary<long, MapBuilderTileSheetTileData>();
        /// <summary>
        /// Maps an animation key (sheet id, name hash) to its frame keys, delays and total delay.
        /// </summary>
        private Dictionary<long, MapBuilderTileSheetAnim> m_anim_lookup = new Dictionary<long, MapBuilderTileSheetAnim>();
        private AssetGameplayReference<TileSheetAsset> m_cur_tile_sheet;
        private int m_cur_tile_layer = -1;
        /// <summary>
        /// -1 means no brush. Animated brushes hold a packed sheet and animation key.
        /// </summary>
        private long m_cur_tile_hash = -1;
        private byte m_cur_tile_flags = 0;
        private int m_cur_tile_anim_delay = 0;
        private int m_cur_tile_anim_frame = 0;
        private int m_cur_tile_sheet_asset_id = 0;
        /// <summary>
        /// The global tick counter that GetAnimFrame uses to start new animated tiles in phase.
        /// </summary>
        private int m_total_anim_updates = 0;

        /// <summary>
        /// A copied tile, with its sheet as a path so Paste can load and reference the sheet, and
        /// its position relative to ClipboardRelativeX/Y plus 16.
        /// </summary>
        private struct ClipboardTile
        {
            public long TileHash;
            public string TileSheetAsset;
            public byte TileFlags;
            public int X;
            public int Y;
        }

        /// <summary>
        /// A copied entity, with its asset path, its override JSON and the relative point at copy
        /// time.
        /// </summary>
        private struct ClipboardEntity
        {
            public string EntityAsset;
            public string EntityOverridesString;
            public int RelX;
            public int RelY;
        }

        private enum ClipboardType
        {
            Tiles,
            Entities
        };

        private List<ClipboardTile> m_clipboard_tiles = new List<ClipboardTile>();
        private List<ClipboardEntity> m_clipboard_entities = new List<ClipboardEntity>();
        private ClipboardType m_clipboard_type;
        private bool m_clipboard_valid = false;

        /// <summary>
        /// The next LayerOrder to hand out. It starts at -100000 and climbs by 1000 for each new
        /// layer, and Load moves it past orders already in use.
        /// </summary>
        public int m_new_layer_order = -100000;
        /// <summary>
        /// Always part of GetOrderedLayers. Only its LayerOrder affects anything here.
        /// </summary>
        public MapBuilderHeroLayer m_hero_layer = new MapBuilderHeroLayer();

        private bool m_mouse_over = false;

        private List<MapBuilderEffectLayer> m_effect_layers = new List<MapBuilderEffectLayer>();
        private int m_cur_effect_layer = -1;
        /// <summary>
        /// The effect type the current effect layer had when it was made current or last changed.
        /// </summary>
        private string m_effect_layer_type;

        private List<MapBuilderImageLayer> m_image_layers = new List<MapBuilderImageLayer>();
        private List<MapBuilderImageLayerInfo> m_image_layer_info = new List<MapBuilderImageLayerInfo>();
        private int m_cur_image_layer = -1;
        private int m_cur_image_layer_info_index = -1;
        /// <summary>
        /// Computed while the image preview is drawn and copied into the layer by
        /// DropImageIntoImageLayer.
        /// </summary>
        private int m_placement_x;
        private int m_placement_y;

        private List<MapBuilderEntityLayer> m_entity_layers = new List<MapBuilderEntityLayer>();
        private int m_cur_entity_layer = -1;
        /// <summary>
        /// The entity brush: an index into m_loaded_entity_assets, or -1 for none.
        /// </summary>
        private int m_cur_entity_load_index = -1;
    }
}
