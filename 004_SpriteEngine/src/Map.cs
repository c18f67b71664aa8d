using LitJson;
using System;
using System.Collections.Generic;

#pragma warning disable 0675

namespace SpriteEngine
{
    /// <summary>
    /// Map class holds all layer data and Map properties.  One Map object is instantiated for each map in the world being loaded.
    /// </summary>
    public class Map
    {
        private List<MapBackgroundLayer> m_backround_layers = new List<MapBackgroundLayer>();
        private List<MapTileLayer> m_tile_layers = new List<MapTileLayer>();
        private List<MapEffectLayer> m_effect_layers = new List<MapEffectLayer>();
        private List<EntityReference> m_entities = new List<EntityReference>();
        private SpatialDB m_static_collision = new SpatialDB();

        private object m_map_properties = null;
        private int m_map_asset_index = -1;

        /// <summary>
        /// Returns a reference to the map's properties object.  You must cast the returned object to the correct type.
        /// </summary>
        public object MapProperties
        {
            get
            {
                return m_map_properties;
            }
        }

        /// <summary>
        /// Create a map from the given map asset
        /// </summary>
        /// <param name="map_asset_index">Index of the map asset in the AssetManager</param>
        public void CreateMap(int map_asset_index, Platform platform)
        {
            // Save the index of the map asset.
            m_map_asset_index = map_asset_index;

            // Everything below reads from this asset, so map_asset_index must be a valid index
            // into AssetManager.MapAssets.
            MapAsset map_asset = AssetManager.MapAssets[map_asset_index];

            // Extract all the entity related information for all the layers we need to instantiate.
            List<MapAssetTileSheet> tile_sheets = map_asset.TileSheets;
            int num_tile_sheets = tile_sheets.Count;

            // The static collision database is sized from the map bounds before any tile layer
            // adds boxes to it.
            m_static_collision.Init(map_asset.MapData.MapBounds);

            // Next up create the tile layers.  Each entry in the TileSheets list
            // allows us to create a layer.
            for (int i = 0; i < num_tile_sheets; i++)
            {
                MapAssetTileSheet map_tile_sheet = tile_sheets[i];

                List<Sprite.MapDataTile> tiles = map_asset.MapData.TileLayers[map_tile_sheet.TileSheetLayerIndex].TileSheets[map_tile_sheet.TileSheetIndex].Tiles;
                TileSheetAsset tile_sheet_asset = AssetManager.TileSheetAssets[map_tile_sheet.TileSheetAssetIndex];

                // Collision boxes are added to m_static_collision while each layer is built, so
                // this loop has to stay after Init and before the list is registered.
                MapTileLayer tile_layer = CreateTileLayer(tiles, i, tile_sheet_asset, platform, map_tile_sheet.LayerOrder);

                m_tile_layers.Add(tile_layer);

                // In addition to creating the tile layer, register a load callback onto the asset
                // so that we can finish creating things when the tile sheet asset is done loading.
                tile_sheet_asset.AddAssetLoadCallback(new AssetLoadCallback(TileSheetLoadCallback), platform, 0);
            }

            // Registration happens after every tile layer has put its boxes in.
            Collision.RegisterStaticCollisionList(m_static_collision);

            // Now create the drawing resources for the background image layers of the map.
            // Background layers are different from the background layers at app level.  All
            // a background layer is is a quad and an image index.
            List<int> image_indexes = map_asset.Images;
            int num_images = image_indexes.Count;

            for (int i = 0; i < num_images; i++)
            {
                MapBackgroundLayer bg_layer = new MapBackgroundLayer();

                // An image index of -1 means a color-only layer, which gets no vertex buffer.
                if (image_indexes[i] != -1)
                {
                    int tex_width = AssetManager.TextureAssets[image_indexes[i]].Width;
                    int tex_height = AssetManager.TextureAssets[image_indexes[i]].Height;

                    bg_layer.VertexBuffer = platform.CreateQuadVertexBuffer(0, 0, tex_width, tex_height, 0, 0, tex_width, tex_height, 0);
                    // This stores the position in map_asset.Images, not the texture asset index.
                    // DrawBackgroundLayer resolves it through Images again.
                    bg_layer.ImageIndex = i;
                }
                else
                {
                    bg_layer.VertexBuffer = null;
                    bg_layer.ImageIndex = -1;
                }

                // BackgroundLayers in the map data is indexed in parallel with map_asset.Images.
                bg_layer.LayerOrder = map_asset.MapData.BackgroundLayers[i].LayerOrder;

                m_backround_layers.Add(bg_layer);
            }

            // Create all the effect layers for later use.
            int num_effects = map_asset.MapData.EffectLayers.Count;
            for (int i = 0; i < num_effects; i++)
            {
                Sprite.MapDataEffectLayer asset_layer = map_asset.MapData.EffectLayers[i];

                // The factory can return null, for example for an unknown type. Such layers are
                // skipped, so effect layer indexes can differ from map data indexes.
                MapEffect effect = MapEffects.CreateMapEffect(asset_layer.Type, asset_layer.Overrides, this, platform);

                if (effect != null)
                {
                    MapEffectLayer layer = new MapEffectLayer();
                    layer.Effect = effect;
                    layer.LayerOrder = asset_layer.LayerOrder;

                    m_effect_layers.Add(layer);
                }
            }

            // Lastly create the properties class given the raw JSON source in the asset.
            if (MapManager.MapPropertiesType != null)
            {
                // The properties object is only created when a type has been registered. If the
                // map has no JSON, the object keeps its default field values.
                m_map_properties = Activator.CreateInstance(MapManager.MapPropertiesType);

                if (map_asset.MapData.MapProperties != null)
                {
                    JsonReader json = new JsonReader(map_asset.MapData.MapProperties);
                    // The JSON is read into the existing instance rather than a new one.
                    LitJson.JsonMapper.ReadValue(MapManager.MapPropertiesType, json, false, m_map_properties);
                }
            }

            // Create all the entities for the map.
            CreateMapEntities(platform);
        }

        /// <summary>
        /// Creates one entity per map entity and keeps a reference to it, so the map can destroy it
        /// later. Calling this twice without DestroyMapEntities in between creates duplicates.
        /// </summary>
        public void CreateMapEntities(Platform platform)
        {
            MapAsset map_asset = AssetManager.MapAssets[m_map_asset_index];

            int num_entity_layers = map_asset.MapData.EntityLayers.Count;
            for (int i = 0; i < num_entity_layers; i++)
            {
                Sprite.MapDataEntityLayer map_entity_layer = map_asset.MapData.EntityLayers[i];

                int num_entities_in_layer = map_entity_layer.Entities.Count;
                for (int j = 0; j < num_entities_in_layer; j++)
                {
                    Sprite.MapDataEntity entity = map_entity_layer.Entities[j];

                    EntityState entity_state = EntityManager.CreateEntity(
                        entity.EntityType,
                        map_entity_layer.LayerOrder,
                        entity.EntityOverrides,
                        platform);

                    EntityReference entity_ref = new EntityReference();
                    entity_ref.CreateReference(entity_state);
                    m_entities.Add(entity_ref);
                }
            }
        }

        public void DestroyMapEntities(Platform platform)
        {
            int num_entities = m_entities.Count;
            for (int i = 0; i < num_entities; i++)
            {
                m_entities[i].DestroyEntity(platform);
            }

            // Only destroys entities and clears the list. Unlike Destroy, it does not call
            // DestroyReference.
            m_entities.Clear();
        }

        /// <summary>
        /// Builds one vertex buffer for each texture of the sheet that has at least one static
        /// tile. Animated tiles are kept apart and drawn one quad at a time.
        /// </summary>
        private MapTileLayer CreateTileLayer(List<Sprite.MapDataTile> tiles, int map_tilesheet_index, TileSheetAsset asset, Platform platform, int layer_order)
        {
            List<MapAnimatedTile> animated_tiles = new List<MapAnimatedTile>();

            int num_textures = asset.TextureCount;

            // First separate all the tiles based on the texture they come from.
            List<Sprite.MapDataTile>[] texture_tiles = new List<Sprite.MapDataTile>[num_textures];

            for (int i = 0; i < num_textures; i++)
            {
                texture_tiles[i] = new List<Sprite.MapDataTile>();
            }

            // Also setup a quick count of textures that we will be drawing tiles on.
            int num_drawing_textures = 0;

            // First separate tiles into a collection that is per texture
            int num_tiles = tiles.Count;
            for (int i = 0; i < num_tiles; i++)
            {
                // Animated tiles get no vertex data or collision here. Their AnimIndex of -1 keeps
                // them from drawing until the sheet's load callback fills it in.
                if ((tiles[i].FrameFlags & (byte)SpriteFrameFlags.Animated) != 0)
                {
                    MapAnimatedTile tile;
                    tile.AnimFrame = 0;
                    tile.AnimDelay = 0;
                    tile.AnimIndex = -1;
                    tile.TileSheetIndex = map_tilesheet_index;
                    tile.FrameHash = tiles[i].FrameHash;
                    tile.X = tiles[i].X;
                    tile.Y = tiles[i].Y;

                    animated_tiles.Add(tile);
                }
                else
                {
                    // The upper 32 bits of FrameHash hold the texture asset id. The lower bits
                    // hold the frame column (bits 0 to 15) and frame row (bits 16 to 31).
                    int tex_asset_id = (int)(tiles[i].FrameHash >> 32);
                    int texture_index = asset.GetLocalTextureIndexForAssetId(tex_asset_id);

                    // Tiles whose texture is not part of this sheet are dropped, so they get
                    // neither drawing nor collision.
                    if (texture_index == -1)
                    {
                        continue;
                    }
                    else
                    {
                        // The first tile found for a texture is what counts that texture as a
                        // drawing texture. This count sizes LayerElements, and dr_indx fills it
                        // below.
                        if (texture_tiles[texture_index].Count == 0)
                        {
                            // If the number of tiles in this has hit zero then we have found
                            // a number of tiles on one of this page's texture.
                            num_drawing_textures++;
                        }

                        texture_tiles[texture_index].Add(tiles[i]);
                    }
                }
            }

            MapTileLayer layer = new MapTileLayer();
            layer.LayerOrder = layer_order;
            layer.LayerElements = new MapTileLayerElement[num_drawing_textures];
            layer.AnimatedTiles = animated_tiles;

            int dr_indx = 0;

            // Now that we have all tiles separated per drawing texture, make a vertex buffer
            // for each texture.
            for (int i = 0; i < num_textures; i++)
            {
                if (texture_tiles[i].Count == 0)
                {
                    continue;
                }

                // Setup the data needed for this drawing texture layer element
                MapTileLayerElement layer_element = new MapTileLayerElement();
                layer_element.NumTiles = texture_tiles[i].Count;

                int frame_width = 0;
                int frame_height = 0;
                int origin_x = 0;
                int origin_y = 0;

                int texture_asset_index = asset.GetTileInformationForTexture(i, out frame_width, out frame_height, out origin_x, out origin_y);

                // origin_x and origin_y are used as the texture's width and height in texels when
                // dividing to get UVs.
                float tex_width = origin_x;
                float tex_height = origin_y;
                float fframe_width = frame_width;
                float fframe_height = frame_height;

                // Now for each tile we need two triangles in the vertex buffer, and each one
                // has 3 vertices to make it, with a position and uv each.  So that is 2 * 3 = 6
                // ordered pairs of position and uv per tile.
                float[] positions = new float[texture_tiles[i].Count * 12];
                float[] uvs = new float[texture_tiles[i].Count * 12];

                num_tiles = texture_tiles[i].Count;
                int index = 0;
                for (int j = 0; j < num_tiles; j++)
                {
                    // Frame column and row within the texture grid. For example, a column of 3
                    // with a frame width of 16 starts at texel 48.
                    int frame_x = (int)(texture_tiles[i][j].FrameHash & 0xFFFF);
                    int frame_y = (int)((texture_tiles[i][j].FrameHash >> 16) & 0xFFFF);

                    // Collision
                    Sprite.SpriteFrameMetaData metadata;
                    if (asset.GetFrameMetadata(texture_tiles[i][j].FrameHash, out metadata))
                    {
                        int num_box_lists = metadata.BoxLists.Count;
                        for (int k = 0; k < num_box_lists; k++)
                        {
                            Sprite.SpriteFrameDataBoxList list = metadata.BoxLists[k];

                            if (list.Type == SpriteFrameDataType.Collision)
                            {
                                for (int l = 0; l < list.Boxes.Count; l++)
                                {
                                    SpatialDBBox box = new SpatialDBBox();

                                    box.Box.StartX = list.Boxes[l].StartX;
                                    box.Box.StartY = list.Boxes[l].StartY;
                                    box.Box.EndX = list.Boxes[l].EndX;
                                    box.Box.EndY = list.Boxes[l].EndY;

                                    // The box is rotated in tile-local space first and only then
                                    // moved by the tile's map position, so the rotation pivots
                                    // inside the frame.
                                    TileRotater.RotateCollisionBox(ref box.Box, frame_width, frame_height, texture_tiles[i][j].FrameFlags);

                                    box.Box.StartX += texture_tiles[i][j].X;
                                    box.Box.StartY += texture_tiles[i][j].Y;
                                    box.Box.EndX += texture_tiles[i][j].X;
                                    box.Box.EndY += texture_tiles[i][j].Y;

                                    m_static_collision.AddBox(ref box);
                                }
                            }
                        }
                    }

                    // Compute the base UVs given the frame, then rotate them appropriately.
                    // Add 0.5 to the character start to move the uv's to the center of the texels.
                    float x_frame_size = (float)(frame_x * frame_width) + 0.5f;
                    float y_frame_size = (float)(frame_y * frame_height) + 0.5f;
                    float left_u = x_frame_size / tex_width;
                    float top_v = y_frame_size / tex_height;
                    float right_u = ((float)(frame_x * frame_width) + fframe_width) / tex_width;
                    float bottom_v = ((float)(frame_y * frame_height) + fframe_height) / tex_height;

                    // The explicit order of the float variables is glyph UV order
                    // Top Left
                    float u_tl = left_u;
                    float v_tl = top_v;

                    // Bottom left
                    float u_bl = left_u;
                    float v_bl = bottom_v;

                    // Top Right
                    float u_tr = right_u;
                    float v_tr = top_v;

                    // Bottom Right
                    float u_br = right_u;
                    float v_br = bottom_v;

                    // The tile size is passed by ref and gets swapped for 90-degree tiles, so the
                    // quad extents below use the rotated size. A copy is passed, so the next tile
                    // in this loop starts from the texture's own frame size.
                    int tile_width = frame_width;
                    int tile_height = frame_height;
                    TileRotater.RotateTextureCoords(texture_tiles[i][j].FrameFlags, ref tile_width, ref tile_height, ref u_tl, ref v_tl, ref u_bl, ref v_bl, ref u_tr, ref v_tr, ref u_br, ref v_br);

                    // Build the first triangle
                    float tile_start_x = texture_tiles[i][j].X;
                    float tile_start_y = texture_tiles[i][j].Y;
                    float tile_end_x = texture_tiles[i][j].X + tile_width;
                    float tile_end_y = texture_tiles[i][j].Y + tile_height;

                    // Positions and UVs share one index. Each step writes one x or y component
                    // into both arrays at once.
                    positions[index] = tile_start_x;
                    uvs[index++] = u_tl;
                    positions[index] = tile_start_y;
                    uvs[index++] = v_tl;

                    // Left
                    positions[index] = tile_start_x;
                    uvs[index++] = u_bl;
                    positions[index] = tile_end_y;
                    uvs[index++] = v_bl;

                    // Right
                    positions[index] = tile_end_x;
                    uvs[index++] = u_tr;
                    positions[index] = tile_start_y;
                    uvs[index++] = v_tr;

                    // Build the second triangle
                    // Right
                    positions[index] = tile_end_x;
                    uvs[index++] = u_tr;
                    positions[index] = tile_start_y;
                    uvs[index++] = v_tr;

                    // Left
                    positions[index] = tile_start_x;
                    uvs[index++] = u_bl;
                    positions[index] = tile_end_y;
                    uvs[index++] = v_bl;

                    // Bottom right
                    positions[index] = tile_end_x;
                    uvs[index++] = u_br;
                    positions[index] = tile_end_y;
                    uvs[index++] = v_br;
                }

                layer_element.TileSheetIndex = map_tilesheet_index;
                layer_element.TileSheetTextureIndex = i;
                // num_tiles was set to this texture's tile count above, so the buffer holds 6
                // vertices per tile.
                layer_element.VertexBuffer = platform.CreateVertexBuffer(positions, uvs, num_tiles * 6);

                // dr_indx only advances for non-empty textures, so it matches the
                // num_drawing_textures count used to size LayerElements.
                layer.LayerElements[dr_indx] = layer_element;

                dr_indx++;
            }

            return layer;
        }

        /// <summary>
        /// Draw a single background layer
        /// </summary>
        /// <param name="layer_index">Index of the background layer to draw.</param>
        /// <param name="camera_x">Top left camera x.</param>
        /// <param name="camera_y">Top left camera y.</param>
        /// <param name="res_width">Width of drawing surface.</param>
        /// <param name="res_height">Height of drawing surface.</param>
        /// <param name="platform">Platform for drawing</param>
        public void DrawBackgroundLayer(int layer_index, int camera_x, int camera_y, int res_width, int res_height, Platform platform)
        {
            platform.SetShader(Shader.Background);

            // The vertex buffer is bound before the color-only check, so a color layer still binds
            // its null buffer.
            platform.BindVertexBuffer(m_backround_layers[layer_index].VertexBuffer);

            int image_index = m_backround_layers[layer_index].ImageIndex;

            if (image_index == -1)
            {
                // Assume that the color has been set by the app using platform.SetShaderColor.  Just
                // draw the color with a fill.
                return;
            }
            else
            {
                int asset_index = AssetManager.MapAssets[m_map_asset_index].Images[image_index];
                object texture = AssetManager.TextureAssets[asset_index].Texture;

                // If the texture is in a bad state due to load error or out of memory, don't try to draw
                if (texture == null)
                {
                    return;
                }

                platform.BindTexture(texture);

                int tex_width = platform.GetTextureWidth(texture);
                int tex_height = platform.GetTextureHeight(texture);

                Sprite.MapDataImageLayer map_layer = AssetManager.MapAssets[m_map_asset_index].MapData.BackgroundLayers[layer_index];

                int offset_x = map_layer.OffsetX;
                int offset_y = map_layer.OffsetY;

                // Parallax is worked out between screen centers: the camera center against the
                // center of the image at its offset.
                int camera_x_center = camera_x + res_width / 2;
                int camera_y_center = camera_y + res_height / 2;

                int img_x_center = offset_x + tex_width / 2;
                int img_y_center = offset_y + tex_height / 2;

                int paralax_x = map_layer.RepeatX ? -map_layer.HorzParalax : -map_layer.HorzParalax;
                int paralax_y = map_layer.RepeatY ? -map_layer.VertParalax : -map_layer.VertParalax;

                // A parallax of 0 keeps the image fixed relative to the camera. Otherwise the
                // center difference is scaled by 10 and divided by the negated parallax. For
                // example, a difference of 100 with HorzParalax 20 gives 1000 / -20 = -50 pixels
                // of shift.
                int start_x = (map_layer.HorzParalax == 0
                 ? offset_x + camera_x_center
                 : camera_x_center + (offset_x + (((camera_x_center - img_x_center) * 10) / paralax_x)));

                int start_y = (map_layer.VertParalax == 0
                  ? offset_y + camera_y_center
                  : camera_y_center + (offset_y + (((camera_y_center - img_y_center) * 10) / paralax_y)));

                if (map_layer.RepeatX == true && map_layer.RepeatY == true)
                {
                    // The C# remainder can be negative, so it is moved into the range 0 to
                    // tex_width. Tiling then starts one texture width left of the camera, which
                    // keeps the left edge covered. For example, -30 % 256 = -30, which becomes
                    // 226.
                    int clamped_x_base = ((start_x - camera_x_center) % tex_width);
                    clamped_x_base = (clamped_x_base < 0) ? (tex_width + clamped_x_base) : clamped_x_base;
                    start_x = camera_x - tex_width + clamped_x_base;

                    int clamped_y_base = ((start_y - camera_y_center) % tex_height);
                    clamped_y_base = (clamped_y_base < 0) ? (tex_height + clamped_y_base) : clamped_y_base;
                    start_y = camera_y - tex_height + clamped_y_base;

                    // We need to repeat along the vertical and horizontal.  Paint a mess of backrounds
                    int paint_end_x = camera_x + res_width;
                    int paint_end_y = camera_y + res_height;

                    for (int y_iter = start_y; y_iter < paint_end_y; y_iter += tex_height)
                    {
                        for (int x_iter = start_x; x_iter < paint_end_x; x_iter += tex_width)
                        {
                            platform.DrawBackground(x_iter, y_iter);
                        }
                    }
                }
                else if (map_layer.RepeatX == true)
                {
                    int clamped_x_base = ((start_x - camera_x_center) % tex_width);
                    clamped_x_base = (clamped_x_base < 0) ? (tex_width + clamped_x_base) : clamped_x_base;
                    start_x = camera_x - tex_width + clamped_x_base;

                    int paint_end_x = camera_x + res_width;

                    for (int x_iter = start_x; x_iter < paint_end_x; x_iter += tex_width)
                    {
                        platform.DrawBackground(x_iter, start_y);
                    }
                }
                else if (map_layer.RepeatY == true)
                {
                    int clamped_y_base = ((start_y - camera_y_center) % tex_height);
                    clamped_y_base = (clamped_y_base < 0) ? (tex_height + clamped_y_base) : clamped_y_base;
                    start_y = camera_y - tex_height + clamped_y_base;

                    int paint_end_y = camera_y + res_height;

                    for (int y_iter = start_y; y_iter < paint_end_y; y_iter += tex_height)
                    {
                        platform.DrawBackground(start_x, y_iter);
                    }
                }
                else
                {
                    platform.DrawBackground(start_x, start_y);
                }
            }
        }

        public void DrawTileLayer(int layer_index, Platform platform)
        {
            platform.SetShader(Shader.DefaultAlpha);
            platform.SetShaderColor(1.0f, 1.0f, 1.0f, 1.0f);

            int num_tilesheets = m_tile_layers.Count;
            // Only elements whose sheet and texture are finalized are drawn. Others are skipped
            // each frame until loading completes.
            int num_textures = m_tile_layers[layer_index].LayerElements.Length;

            MapTileLayerElement[] dr_elements = m_tile_layers[layer_index].LayerElements;

            for (int j = 0; j < num_textures; j++)
            {
                MapTileLayerElement dr_element = dr_elements[j];

                int sheet_asset_index = AssetManager.MapAssets[m_map_asset_index].TileSheets[dr_element.TileSheetIndex].TileSheetAssetIndex;
                if (sheet_asset_index == -1)
                {
                    continue;
                }

                int texture_asset_index = AssetManager.TileSheetAssets[sheet_asset_index].Textures[dr_element.TileSheetTextureIndex];

                if (texture_asset_index == -1)
                {
                    continue;
                }

                // Only attempt to draw if the texture is finalized.
                if (AssetManager.TextureAssets[texture_asset_index].State != Asset.AssetState.kFinalized)
                {
                    continue;
                }

                platform.BindVertexBuffer(dr_element.VertexBuffer);
                platform.BindTexture(AssetManager.TextureAssets[texture_asset_index].Texture);

                platform.DrawTileSheet(dr_element.OriginX, dr_element.OriginY, dr_element.NumTiles);
            }

            List<MapAnimatedTile> anim_tiles = m_tile_layers[layer_index].AnimatedTiles;
            int num_anims = anim_tiles.Count;

            for (int i = 0; i < num_anims; i++)
            {
                int sheet_asset_index = AssetManager.MapAssets[m_map_asset_index].TileSheets[anim_tiles[i].TileSheetIndex].TileSheetAssetIndex;

                // A tile stays unassigned (AnimIndex -1) until its sheet's load callback runs. The
                // sheet index read above is only used after this check.
                if (anim_tiles[i].AnimIndex == -1)
                {
                    continue;
                }

                TileSheetAsset tile_sheet_asset = AssetManager.TileSheetAssets[sheet_asset_index];

                // Draw a small quad using the correct draw method, the platform will clamp
                // the uv's to a single frame based on UV rotation.
                object animation_vertex_buffer = tile_sheet_asset.GetAnimVertexBuffer(anim_tiles[i].AnimIndex);
                platform.BindVertexBuffer(animation_vertex_buffer);

                int animation_texture_asset = tile_sheet_asset.GetAnimTextureIndex(anim_tiles[i].AnimIndex, anim_tiles[i].AnimFrame);

                if (animation_texture_asset == -1)
                {
                    continue;
                }

                platform.BindTexture(AssetManager.TextureAssets[animation_texture_asset].Texture);

                // The last argument is AnimFrame * 8, which is passed as a frame offset into the
                // animation vertex buffer.
                platform.DrawFrame(anim_tiles[i].X, anim_tiles[i].Y, 1.0f, 0.0f, 1.0f, 0.0f, anim_tiles[i].AnimFrame * 8);
            }
        }

        /// <summary>
        /// Draw a single effect layer
        /// </summary>
        /// <param name="layer_index">The index of the layer to draw.</param>
        /// <param name="camera_x">Camera position x</param>
        /// <param name="camera_y">Camera position y</param>
        /// <param name="res_width">Resolution width</param>
        /// <param name="res_height">Resolution height</param>
        public void DrawEffectLayer(int layer_index, int camera_x, int camera_y, int res_width, int res_height, Platform platform)
        {
            // layer_index follows m_effect_layers, which leaves out effects the factory did not
            // create.
            m_effect_layers[layer_index].Effect.Draw(this, camera_x, camera_y, res_width, res_height, platform);
        }

        /// <summary>
        /// Draw a single layer of the given type and index.
        /// </summary>
        /// <param name="type">Type of the layer</param>
        /// <param name="layer_index">Index of the layer to be drawn</param>
        /// <param name="camera_x">Top level camera x position</param>
        /// <param name="camera_y">Top level camera y position</param>
        /// <param name="res_width">Resolution width</param>
        /// <param name="res_height">Resolution height</param>
        public void DrawLayer(MapLayerType type, int layer_index, int camera_x, int camera_y, int res_width, int res_height, Platform platform)
        {
            switch (type)
            {
                case MapLayerType.Tile:
                    DrawTileLayer(layer_index, platform);
                    break;

                case MapLayerType.Background:
                    DrawBackgroundLayer(layer_index, camera_x, camera_y, res_width, res_height, platform);
                    break;

                case MapLayerType.Effect:
                    DrawEffectLayer(layer_index, camera_x, camera_y, res_width, res_height, platform);
                    break;
            }
        }

        /// <summary>
        /// Update the map from a map significant asset change.
        /// </summary>
        /// <param name="remap_array"></param>
        public void RemapAsset(int[] remap_array)
        {
            // remap_array is indexed by the old asset index and gives the new one, so it must
            // cover the current index.
            m_map_asset_index = remap_array[m_map_asset_index];
        }

        /// <summary>
        /// Clears the map.  Assumes that the camera has not yet been set on the
        /// map and therefore does not need its entities cleared.
        /// </summary>
        public void Destroy(Platform platform)
        {
            int num_background_layers = m_backround_layers.Count;
            for (int i = 0; i < num_background_layers; i++)
            {
                if (m_backround_layers[i].VertexBuffer != null)
                {
                    platform.DestroyVertexBuffer(m_backround_layers[i].VertexBuffer);
                }
            }

            int num_tile_layers = m_tile_layers.Count;
            for (int i = 0; i < num_tile_layers; i++)
            {
                int num_tile_sheet_layers = m_tile_layers[i].LayerElements.Length;
                for (int j = 0; j < num_tile_sheet_layers; j++)
                {
                    platform.DestroyVertexBuffer(m_tile_layers[i].LayerElements[j].VertexBuffer);
                }
            }

            // Each entity is destroyed first and its reference released after.
            int num_entities = m_entities.Count;
            for (int i = 0; i < num_entities; i++)
            {
                m_entities[i].DestroyEntity(platform);
                m_entities[i].DestroyReference();
            }

            int num_effect_layers = m_effect_layers.Count;
            for (int i = 0; i < num_effect_layers; i++)
            {
                m_effect_layers[i].Effect.Destroy(this, platform);
            }

            // Unregistration comes last and matches the registration in CreateMap.
            Collision.UnregisterStaticCollisionList(m_static_collision);
        }

        /// <summary>
        /// On this map, populate the given list with all the layer info.
        /// </summary>
        /// <param name="layers">List of layer descriptors to populate</param>
        /// <param name="map_index">Index of the map, used to populate the descriptors.</param>
        public void GetAllLayers(List<MapLayerOrder> layers, int map_index)
        {
            // Each descriptor's Index points into the list for its own layer type. This is the
            // index DrawLayer expects together with the matching type.
            int num_back_layers = m_backround_layers.Count;
            for (int i = 0; i < num_back_layers; i++)
            {
                MapLayerOrder layer_order;

                layer_order.Type = MapLayerType.Background;
                layer_order.MapIndex = map_index;
                layer_order.Index = i;
                layer_order.Order = m_backround_layers[i].LayerOrder;

                layers.Add(layer_order);
            }

            int num_tile_layers = m_tile_layers.Count;
            for (int i = 0; i < num_tile_layers; i++)
            {
                MapLayerOrder layer_order;

                layer_order.Type = MapLayerType.Tile;
                layer_order.MapIndex = map_index;
                layer_order.Index = i;
                layer_order.Order = m_tile_layers[i].LayerOrder;

                layers.Add(layer_order);
            }

            int num_effect_layers = m_effect_layers.Count;
            for (int i = 0; i < num_effect_layers; i++)
            {
                MapLayerOrder layer_order;

                layer_order.Type = MapLayerType.Effect;
                layer_order.MapIndex = map_index;
                layer_order.Index = i;
                layer_order.Order = m_effect_layers[i].LayerOrder;

                layers.Add(layer_order);
            }
        }

        /// <summary>
        /// Update all animated tiles in every layer of the map.
        /// </summary>
        public void UpdateAnimatedTiles()
        {
            int num_tile_layers = m_tile_layers.Count;
            for (int i = 0; i < num_tile_layers; i++)
            {
                List<MapAnimatedTile> tile_layer_anim_tiles = m_tile_layers[i].AnimatedTiles;

                int num_anim_tiles = tile_layer_anim_tiles.Count;

                for (int j = 0; j < num_anim_tiles; j++)
                {
                    int tile_sheet_asset = AssetManager.MapAssets[m_map_asset_index].TileSheets[tile_layer_anim_tiles[j].TileSheetIndex].TileSheetAssetIndex;

                    if (tile_layer_anim_tiles[j].AnimIndex == -1)
                    {
                        continue;
                    }

                    TileSheetAsset tile_sheet = AssetManager.TileSheetAssets[tile_sheet_asset];

                    // MapAnimatedTile is a struct, so the copy is changed and then written back
                    // below.
                    MapAnimatedTile tile = tile_layer_anim_tiles[j];
                    tile.AnimDelay++;

                    // Delay is counted in calls to this method. The frame advances once the count
                    // reaches that frame's delay, and wraps to 0 after the last frame.
                    if (tile.AnimDelay >= tile_sheet.GetAnimFrameDelay(tile.AnimIndex, tile.AnimFrame))
                    {
                        tile.AnimDelay = 0;
                        tile.AnimFrame++;

                        if (tile.AnimFrame >= tile_sheet.GetAnimFrameCount(tile.AnimIndex))
                        {
                            tile.AnimFrame = 0;
                        }
                    }

                    tile_layer_anim_tiles[j] = tile;
                }
            }
        }

        /// <summary>
        /// Callback from when the tile_sheet that has been used to generate the tile layers is done loading.
        /// </summary>
        /// <param name="asset">The tile sheet that has finished loading</param>
        /// <param name="asset_index">The index of the asset in the Asset manager</param>
        /// <param name="platform">Ignored in case of this callback.</param>
        /// <param name="index">Ignored in case of this callback.</param>
        private void TileSheetLoadCallback(Asset asset, int asset_index, Platform platform, int index)
        {
            // Only the low 32 bits of the id are compared, which matches the upper half of each
            // tile's FrameHash.
            long asset_id = asset.AssetId & 0x00000000FFFFFFFF;

            TileSheetAsset load_asset = asset as TileSheetAsset;

            // Go through all tile layers, seeing if we need to do some anim based assignments
            int num_tile_layers = m_tile_layers.Count;
            for (int i = 0; i < num_tile_layers; i++)
            {
                int num_anim_tiles = m_tile_layers[i].AnimatedTiles.Count;

                for (int j = 0; j < num_anim_tiles; j++)
                {
                    if (((m_tile_layers[i].AnimatedTiles[j].FrameHash >> 32) & 0x0FFFFFFFF) == asset_id)
                    {
                        MapAnimatedTile ani_tile = m_tile_layers[i].AnimatedTiles[j];

                        int frame_local_id = (int)(m_tile_layers[i].AnimatedTiles[j].FrameHash & 0x00000000FFFFFFFF);

                        // The lower 32 bits of FrameHash are taken here as the frame's local id
                        // within the sheet.
                        ani_tile.AnimIndex = load_asset.GetAnimIndex(frame_local_id);
                        m_tile_layers[i].AnimatedTiles[j] = ani_tile; // Assign the changed version back into the array since it is a struct.
                    }
                }
            }
        }
    }
}
