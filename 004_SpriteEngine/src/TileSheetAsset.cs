/*
 * Loads a tile sheet description from JSON, loads the textures it lists, and builds one vertex
 * buffer per animation once every texture is ready. Load parses the file into SpriteData.
 * FinalizeLoad requests each texture through AssetLoader and registers a callback on each one, and
 * the callback builds the animation buffers only after all textures report success. Texture
 * references are kept as indices into AssetManager.TextureAssets, so RemapTextures must run when
 * those indices shift. Frame hashes pack a texture file hash in the upper 32 bits and a tile
 * column and row in the low 32 bits.
 */
namespace SpriteEngine
{
    public class TileSheetAsset : Asset
    {
        public int[] Textures { get { return m_textures; } }
        public int TextureCount { get { return m_textures.Length; } }
        public Sprite.SpriteData TileSheetData { get { return m_sprite_data; } }

        /// <summary>
        /// Maps a texture asset id to this sheet's local texture position, 0 up to TextureCount
        /// minus 1, or returns -1 when the sheet does not use that texture.
        /// </summary>
        public int GetLocalTextureIndexForAssetId(int asset_id)
        {
            for (int i = 0, clen = m_textures.Length; i < clen; ++i)
            {
                if (AssetManager.TextureAssets[m_textures[i]].AssetId == asset_id)
                {
                    return i;
                }
            }
            return -1;
        }

        // return the tile size for a texture
        public int GetTileInformationForTexture(int local_texture_index, out int tile_width, out int tile_height, out int tex_width, out int tex_height)
        {
            // Tile size comes from the sheet's JSON entry, while texture size comes from the
            // loaded texture asset; the return value is the global texture asset index.
            tile_width = m_sprite_data.Textures[local_texture_index].TileWidth;
            tile_height = m_sprite_data.Textures[local_texture_index].TileHeight;
            int asset_index = m_textures[local_texture_index];
            tex_width = AssetManager.TextureAssets[asset_index].Width;
            tex_height = AssetManager.TextureAssets[asset_index].Height;
            return asset_index;
        }

        // anim tiles
        public int GetAnimIndex(int anim_hash)
        {
            // Compares against AnimHash, the FileNameHash of the animation name set in
            // SetupAnimatedTiles, and returns -1 when nothing matches; only usable after that
            // setup has filled m_anim_info.
            for (int i = 0, clen = m_anim_info.Length; i < clen; ++i)
            {
                if (m_anim_info[i].AnimHash == anim_hash)
                {
                    return i;
                }
            }

            return -1;
        }

        public object GetAnimVertexBuffer(int anim_index)
        {
            // The buffer holds 32 vertices per frame: four corners for each of eight rotations,
            // stored in frame order.
            return m_anim_info[anim_index].VertexBuffer;
        }

        public int GetAnimFrameCount(int anim_index)
        {
            // Counts frames from the per-animation index array built during setup, not from the
            // JSON.
            return m_anim_info[anim_index].FrameTextureIndex.Length;
        }

        public int GetAnimFrameDelay(int anim_index, int frame_index)
        {
            // Read straight from the parsed JSON, so it works as soon as Load succeeds, even
            // before the textures finish loading.
            return m_sprite_data.Anims[anim_index].Frames[frame_index].FrameDelay;
        }

        public int GetAnimTextureIndex(int anim_index, int frame_index)
        {
            // FrameTextureIndex holds the local texture position found during setup, or -1 when
            // the frame's file hash matched no listed texture; a position that was found is turned
            // into the global texture asset index.
            int tex_index = m_anim_info[anim_index].FrameTextureIndex[frame_index];
            if (tex_index == -1)
            {
                return -1;
            }
            else
            {
                return m_textures[tex_index];
            }
        }


        public void RemapTextures(int[] remap_array)
        {
            // Returns early for a sheet whose textures were never set up; otherwise each entry is
            // replaced by the value remap_array holds at its old index.
            if(m_textures == null)
            {
                return;
            }
            for (int i = 0, clen = m_textures.Length; i < clen; ++i)
            {
                m_textures[i] = remap_array[m_textures[i]];
            }
        }

        public override void Load(string asset_path, Platform platform)
        {
            // Load only parses the JSON; the textures are requested later, in FinalizeLoad.
            base.Load(asset_path, platform);

            try
            {
                string file_data = platform.ReadAllText(asset_path);

                // load the sprite data
                m_sprite_data = LitJson.JsonMapper.ToObject<Sprite.SpriteData>(file_data);
                if (null != m_sprite_data)
                {
                    m_asset_state = AssetState.kLoaded;
                }
                else
                {
                    m_asset_state = AssetState.kLoadingFailed;
                }
            }
            catch (System.Exception)
            {
                m_asset_state = AssetState.kLoadingFailed;
            }
        }

        public override void FinalizeLoad(Platform platform)
        {
            base.FinalizeLoad(platform);

            // Sized from the JSON texture list, so position k here lines up with entry k of
            // m_sprite_data.Textures, which SetupAnimatedTiles relies on.
            m_textures = new int[m_sprite_data.Textures.Count];
            int index = 0;
            foreach (Sprite.SpriteTextureFile texture_file in m_sprite_data.Textures)
            {
                // Stores the index LoadAsset returns into AssetManager.TextureAssets; Destroy
                // later calls DecRef once for each stored index.
                int texture_asset_index = AssetLoader.LoadAsset(platform, texture_file.TextureFile);
                m_textures[index] = texture_asset_index;
                ++index;
            }

            // setup for callbacks
            for (int i = 0; i < index; ++i)
            {
                // Callbacks are registered only after every index is stored, because the callback
                // reads the whole m_textures array; the local position i is passed as the
                // callback's last argument.
                TextureAsset tex_asset = AssetManager.TextureAssets[m_textures[i]];
                tex_asset.AddAssetLoadCallback(TextureLoadCallback, platform, i);
            }
        }

        public override void Destroy(Platform platform)
        {
            base.Destroy(platform);
            // A sheet that failed loading or was never finalized holds no textures.
            if (m_textures == null)
            {
                return;
            }
            // DecRef is called once per stored index, so a texture listed twice is released twice.
            foreach(int texture_asset_id in m_textures)
            {
                AssetManager.TextureAssets[texture_asset_id].DecRef();
            }
        }

        public bool GetFrameMetadata(long frame_hash, out Sprite.SpriteFrameMetaData meta_data)
        {
            // Returns false with a default value when the hash has no metadata entry.
            return m_sprite_data.FrameMetaData.TryGetValue(frame_hash, out meta_data);
        }

        public override void Dereferenced()
        {
            AssetManager.TileSheetAssets.DeleteObject(this);
        }

        public override bool AreReferencedAssetsLoaded()
        {
            // True only once this sheet has finished loading and each listed texture reports its
            // own referenced assets as loaded; it does not check whether the animation buffers
            // exist.
            if(false == IsAssetLoadingComplete)
            {
                return false;
            }

            for (int i = 0, tlen = m_textures.Length; i < tlen; ++i)
            {
                if(false == AssetManager.TextureAssets[m_textures[i]].AreReferencedAssetsLoaded())
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Runs as each texture finishes loading. Calls return early while any texture is still
        /// unloaded, and a call that finds all of them loaded builds the animations. The null check
        /// on m_anim_info keeps later callbacks from building them again.
        /// </summary>
        void TextureLoadCallback(Asset asset, int asset_index, Platform platform, int index)
        {
            // only setup anims if they haven't been setup
            if (null == m_anim_info)
            {
                // if we have all the references setupthen setup this one.
                for (int i = 0; i < m_textures.Length; ++i)
                {
                    TextureAsset tex_asset = AssetManager.TextureAssets[m_textures[i]];
                    if (false == tex_asset.SuccessfullyLoaded)
                    {
                        // sprite is NOT loaded, this callback is meaningless, a refernced asset is still loading.
                        return;
                    }
                }

                // now that we know
                SetupAnimatedTiles(platform);
            }
        }

        /// <summary>
        /// For each JSON animation, builds one vertex buffer that holds every frame's quad in all
        /// eight rotations, and records the largest tile size and the name hash. Animations with no
        /// frames are skipped, and their entries are left as created.
        /// </summary>
        void SetupAnimatedTiles(Platform platform)
        {
            // setup the vertex buffers for the animated maps
            int anim_count = m_sprite_data.Anims.Count;
            m_anim_info = new TileSheetAnimInfo[anim_count];
            for (int i = 0; i < anim_count; ++i)
            {
                int frame_count = m_sprite_data.Anims[i].Frames.Count;
                if(frame_count == 0)
                {
                    continue;
                }

                // each frame becomes 8 quads because it can be 8 different rotations
                int vertices = frame_count * 4 * 8;
                // For example, a 3-frame animation gives 3 * 4 * 8 = 96 vertices, and each array
                // holds 192 floats as x,y pairs.
                float[] vertex_cache = new float[vertices * 2];
                float[] tex_cache = new float[vertices * 2];

                // Starting at 1 keeps the maximum above zero even when no frame matches a texture.
                int max_width = 1;
                int max_height = 1;

                int array_index = 0;

                // these are the common size of the tiles for this texture,
                // but because we can scale tiles arbitrarily we need the 
                // max size used in all the tiles used for the animated tiles.
                m_anim_info[i].FrameTextureIndex = new int[frame_count];
                for (int j = 0; j < frame_count; ++j)
                {
                    // need to know the frame size of the texture that
                    // the asset references.
                    int asset_tile_width = 1;
                    int asset_tile_height = 1;
                    int tex_width = 1;
                    int tex_height = 1;
                    long frame_hash = m_sprite_data.Anims[i].Frames[j].FrameHash;
                    // Unpacks the frame hash: the upper 32 bits are the texture file hash, bits 0
                    // to 15 the tile column and bits 16 to 31 the tile row. For example, low bits
                    // 0x00020005 give column 5 and row 2.
                    int tex_file_hash = (int)(frame_hash >> 32);
                    int tex_x = (int)frame_hash & 0xffff;
                    int tex_y = (int)((frame_hash >> 16) & 0xffff);

                    // The value stays -1 when no listed texture's file name hashes to the frame's
                    // file hash.
                    m_anim_info[i].FrameTextureIndex[j] = -1;
                    // find the animated file hash to properly reference the loaded texture
                    for (int k = 0; k < m_sprite_data.Textures.Count; ++k)
                    {
                        // The matching k is the local texture position, so m_textures[k] is the
                        // texture that FinalizeLoad loaded for that entry.
                        if (Sprite.SpriteHash.FileNameHash(m_sprite_data.Textures[k].TextureFile) == tex_file_hash)
                        {
                            asset_tile_width = m_sprite_data.Textures[k].TileWidth;
                            asset_tile_height = m_sprite_data.Textures[k].TileHeight;
                            TextureAsset asset = AssetManager.TextureAssets[m_textures[k]];
                            tex_width = asset.Width;
                            tex_height = asset.Height;
                            m_anim_info[i].FrameTextureIndex[j] = k;
                            break;
                        }
                    }

                    // Keeps the largest tile size across frames, since frames can come from
                    // textures with different tile sizes.
                    max_width = System.Math.Max(asset_tile_width, max_width);
                    max_height = System.Math.Max(asset_tile_height, max_height);

                    // For example, column 5 and row 2 on 16 by 16 tiles in a 128 by 64 texture
                    // give u from 80/128 = 0.625 to 96/128 = 0.75 and v from 32/64 = 0.5 to 48/64
                    // = 0.75.
                    float u = tex_x * asset_tile_width;
                    float v = tex_y * asset_tile_height;
                    float w = asset_tile_width;
                    float h = asset_tile_height;
                    float u0 = u / tex_width;
                    float v0 = v / tex_height;
                    float u1 = (u + w) / tex_width;
                    float v1 = (v + h) / tex_height;

                    // generate 8 rotations of the same quads
                    for (byte rotation = 0; rotation < 8; ++rotation)
                    {
                        // save off
                        float ou0 = u0;
                        // Each rotation starts from fresh copies of the unrotated corners, so one
                        // rotation's changes do not carry into the next.
                        float ov0 = v0;
                        float ou0_v1 = u0;
                        float ov0_v1 = v1;
                        float ou1_v0 = u1;
                        float ov1_v0 = v0;
                        float ou1 = u1;
                        float ov1 = v1;
                        // i dont need a copy but i really dont want to code a special version variation
                        // of TileRotater:RotateVertexCoords
                        int rot_width = asset_tile_width;
                        int rot_height = asset_tile_height;

                        // Rewrites the four corner UVs by ref for rotation 0 to 7; rot_width and
                        // rot_height are passed in but not read afterwards.
                        TileRotater.RotateTextureCoords(rotation, ref rot_width, ref rot_height,
                                                                   ref ou0, ref ov0,
                                                                   ref ou0_v1, ref ov0_v1,
                                                                   ref ou1_v0, ref ov1_v0,
                                                                   ref ou1, ref ov1);
                        // Corner positions are written as (0,0), (0,h), (w,0), (w,h) in tile-size
                        // units, each paired with the matching rotated UV.
                        vertex_cache[array_index + 0] = 0;
                        vertex_cache[array_index + 1] = 0;
                        tex_cache[array_index + 0] = ou0;
                        tex_cache[array_index + 1] = ov0;
                        array_index += 2;
                        vertex_cache[array_index + 0] = 0;
                        vertex_cache[array_index + 1] = h;
                        tex_cache[array_index + 0] = ou0_v1;
                        tex_cache[array_index + 1] = ov0_v1;
                        array_index += 2;
                        vertex_cache[array_index + 0] = w;
                        vertex_cache[array_index + 1] = 0;
                        tex_cache[array_index + 0] = ou1_v0;
                        tex_cache[array_index + 1] = ov1_v0;
                        array_index += 2;
                        vertex_cache[array_index + 0] = w;
                        vertex_cache[array_index + 1] = h;
                        tex_cache[array_index + 0] = ou1;
                        tex_cache[array_index + 1] = ov1;
                        array_index += 2;
                    }
                }

                // One buffer holds all frames of the animation, so frame j at rotation r occupies
                // vertices (j * 8 + r) * 4 through three past that.
                var vert_buffer = platform.CreateVertexBuffer(vertex_cache, tex_cache, vertices);
                m_anim_info[i].VertexBuffer = vert_buffer;
                m_anim_info[i].MaxWidth = max_width;
                m_anim_info[i].MaxHeight = max_height;
                // The name is hashed with FileNameHash, so GetAnimIndex callers must pass a hash
                // made the same way for the lookup to succeed.
                m_anim_info[i].AnimHash = Sprite.SpriteHash.FileNameHash(m_sprite_data.Anims[i].Name);
            }
        }

        // the loaded file data of the tilesheet
        private Sprite.SpriteData m_sprite_data;
        // an array of indices into the texture asses array which references the textures that this sheet uses
        private int[] m_textures;

        // some metric data for rendering
        private TileSheetAnimInfo[] m_anim_info;
    }
}
