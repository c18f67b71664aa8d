/*
 * Loads a sprite description from JSON and turns its animations into frames that can be bound for
 * drawing. Load reads the data and the move box. FinalizeLoad builds the frame tables and loads
 * each texture as a dependency, registering TextureLoadCallback. Once a texture is ready, that
 * callback builds its per-tile vertex buffer and fills in the texture and tile indices of the
 * frames that use it. Drawing goes through GetBucketIdForFrame and BindBucketId;
 * AssetManager.UpdateAssets calls RemapTextures when the texture list is compacted, and Destroy
 * releases the texture references and buffers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using LitJson;
using System.Linq;

using Sprite;

namespace SpriteEngine
{
	public class SpriteAsset : Asset
	{
		SpriteData m_sprite_data;
		/// <summary>
		/// -1 marks a null texture; TextureFrame.TextureIndex and bucket ids hold the position in
		/// this array, not the global index.
		/// </summary>
		int[] m_textures; // index into AssetManger.TextureAssets array
		/// <summary>
		/// An entry stays null until that texture's load callback runs, and BindBucketId returns
		/// false while it is.
		/// </summary>
		object[] m_vertex_buffers; // one for each m_textures array
		TestBox m_move_box;
		public TestBox MoveBox { get { return m_move_box; } }
		TextureFrame[][] m_anim_frames;
		/// <summary>
		/// Maps String.GetHashCode of an animation name to its row in m_anim_frames.
		/// </summary>
		Dictionary<int, int> m_anim_index_lookup;

		/// <summary>
		/// Rewrites each global texture index through the list's remap array; a removed texture
		/// becomes -1 and is then treated as a null texture.
		/// </summary>
		public void RemapTextures(int[] remap_array)
		{
			if (m_textures == null)
				return;
			int count = m_textures.Length;
			for (int i = 0; i < count; ++i)
			{
				if (m_textures[i] != -1) // -1 is null texture
					m_textures[i] = remap_array[m_textures[i]];
			}
		}

		public TextureFrame[] GetAnim(String anim_name)
		{
			if (m_anim_index_lookup != null)
			{
				int value = -1;
				// An unknown name returns null, as GetAnimIndex returns -1.
				if (!m_anim_index_lookup.TryGetValue(anim_name.GetHashCode(), out value))
					value = -1;
				return value == -1 ? null : m_anim_frames[value];
			}
			return null;
		}

		/// <summary>
		/// Returns -1 for an unknown name, or before FinalizeLoad has built the lookup.
		/// </summary>
		public int GetAnimIndex(String anim_name)
		{
			if (m_anim_index_lookup != null)
			{
				int value = -1;
				if (!m_anim_index_lookup.TryGetValue(anim_name.GetHashCode(), out value))
					value = -1;
				return value;
			}
			return -1;
		}

		public TextureFrame[] GetAnim(int anim_index)
		{
			return anim_index == -1 ? null : m_anim_frames[anim_index];
		}

		public bool IsLoopFrame(int anim_index, int frame_index)
		{
			return m_sprite_data.Anims[anim_index].Frames[frame_index].LoopFrame;
		}

		public bool IsHoldFrame(int anim_index, int frame_index)
		{
			return m_sprite_data.Anims[anim_index].Frames[frame_index].HoldFrame;
		}

		/// <summary>
		/// Packs AssetId into the top 32 bits, the local texture index into bits 16 to 31, and the
		/// tile index into the low 16 bits. For example, asset 5, texture 1 and tile 19 give
		/// 0x0000000500010013. A frame still unresolved gives 0.
		/// </summary>
		public UInt64 GetBucketIdForFrame(ref TextureFrame frame)
		{
			if (frame.TextureIndex == -1 || frame.FrameIndex == -1)
				return 0;
			UInt64 sprite_id = ((UInt64)AssetId) << 32;
			UInt64 texture_id = ((UInt64)frame.TextureIndex) << 16;
			UInt64 frame_id = (UInt64)frame.FrameIndex;
			return sprite_id | texture_id | frame_id;
		}

		/// <summary>
		/// Reads the local texture index back from bits 16 to 31. Returns false and binds nothing
		/// while that texture's vertex buffer is not built; a null texture binds the default
		/// texture.
		/// </summary>
		public bool BindBucketId(Platform platform, UInt64 bucket_id)
		{
			int texture_index = (int)((bucket_id & 0x00000000FFFF0000) >> 16);
			if (m_vertex_buffers[texture_index] == null)
				return false;
			platform.BindVertexBuffer(m_vertex_buffers[texture_index]);
			int texture_asset_index = m_textures[texture_index];
			if (texture_asset_index != -1) // -1 is null texture
				platform.BindTexture(AssetManager.TextureAssets[texture_asset_index].Texture);
			else
				platform.BindDefaultTexture();
			return true;
		}

		public int BindAnimFrame(Platform platform, string anim, int frame)
		{
			int anim_index = GetAnimIndex(anim);
			return BindAnimFrame(platform, anim_index, frame);
		}


		/// <summary>
		/// Returns the tile index of the bound frame, or -1 for a missing animation or a frame past
		/// the end; the tile index is also -1 while the frame's texture is unresolved.
		/// </summary>
		public int BindAnimFrame(Platform platform, int anim_index, int frame)
		{
			if (anim_index == -1)
				return -1;
			TextureFrame[] anim_frames = GetAnim(anim_index);
			if (frame >= anim_frames.Length)
				return -1;
			BindBucketId(platform, GetBucketIdForFrame(ref anim_frames[frame]));
			return anim_frames[frame].FrameIndex;
		}

		public int GetGlobalTextureIndex(int local_texture_index)
		{
			return m_textures[local_texture_index];
		}

		/// <summary>
		/// Looks up the frame's metadata by frame hash and returns the first box list of the given
		/// type, or null when either is missing.
		/// </summary>
		public List<SpriteFrameDataBox> GetMetaDataBoxList(long frame_hash, SpriteFrameDataType type)
		{
			SpriteFrameMetaData data;
			if (!m_sprite_data.FrameMetaData.TryGetValue(frame_hash, out data))
				return null;
			for(int i=0; i<data.BoxLists.Count; ++i)
			{
				if (data.BoxLists[i].Type == type)
					return data.BoxLists[i].Boxes;
			}
			return null;
		}

		/// <summary>
		/// Starts from the anchor's default position and overrides it with the frame's entry for
		/// that anchor; if several entries match, the last one wins. Returns false for an unknown
		/// anchor name, or an animation or frame index past the end.
		/// </summary>
		public bool GetAnchorPosition(string anchor_name, ref int x, ref int y, int anim_index, int anim_frame)
		{
			int anchor_index = -1;
			for (int j = 0; j < m_sprite_data.Anchors.Count; ++j)
			{
				if (m_sprite_data.Anchors[j].Name == anchor_name)
				{
					anchor_index = j;
					break;
				}
			}

			if (anchor_index == -1)
				return false;

			if (anim_index >= m_anim_frames.Length)
				return false;
			if (anim_frame >= m_anim_frames[anim_index].Length)
				return false;

			long frame_hash = m_anim_frames[anim_index][anim_frame].FrameHash;

			//setup default positions
			x = m_sprite_data.Anchors[anchor_index].DefaultX;
			y = m_sprite_data.Anchors[anchor_index].DefaultY;

			// overload positions if we have an anchor map for the current frame index
			SpriteFrameMetaData data;
			if (m_sprite_data.FrameMetaData.TryGetValue(frame_hash, out data))
			{
				for (int j = 0; j < data.AnchorList.Count; ++j)
				{
					if (data.AnchorList[j].AnchorIndex == anchor_index)
					{
						x = data.AnchorList[j].X;
						y = data.AnchorList[j].Y;
					}
				}
			}
			return true;
		}

		public bool GetAnchorPosition(string anchor_name, EntityState state, ref int x, ref int y)
		{
			int anim_index = state.AnimIndex;
			int anim_frame = state.AnimFrame;
			if (!GetAnchorPosition(anchor_name, ref x, ref y, anim_index, anim_frame))
				return false;
			// Flip anchor sprite if sprite is flipped
			if (state.FlipX)
			{
				// Mirrors within the frame before the entity position is added: with FrameWidth
				// 32, an anchor at x 10 moves to 22.
				x = m_anim_frames[anim_index][anim_frame].FrameWidth - x; // need to get width of anim frame
			}
			x += state.XPos;
			y += state.YPos;
			return true;
		}

		/// <summary>
		/// A null result from the mapper, or any exception while opening or parsing, marks the
		/// asset kLoadingFailed instead of throwing.
		/// </summary>
		public override void Load(String asset_path, Platform platform)
		{
			base.Load(asset_path, platform);
			// Open file and check that we can read from it
			try
			{ 
				using (StreamReader reader = platform.OpenText(asset_path))
				{
					m_sprite_data = JsonMapper.ToObject<SpriteData>(reader);
				}
				if (m_sprite_data != null)
				{
					m_move_box.StartX = m_sprite_data.MoveBox.StartX;
					m_move_box.StartY = m_sprite_data.MoveBox.StartY;
					m_move_box.EndX = m_sprite_data.MoveBox.EndX;
					m_move_box.EndY = m_sprite_data.MoveBox.EndY;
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

		/// <summary>
		/// Frames start with FrameIndex -1, so they bind nothing until TextureLoadCallback resolves
		/// them.
		/// </summary>
		public override void FinalizeLoad(Platform platform)
		{
			base.FinalizeLoad(platform);

			m_textures = new int[m_sprite_data.Textures.Count]; // This contains the index to the actual used textures
			m_vertex_buffers = new object[m_sprite_data.Textures.Count]; // every texture gets a vertex buffer that we use at runtime
			m_anim_frames = new TextureFrame[m_sprite_data.Anims.Count][];
			m_anim_index_lookup = new Dictionary<int, int>();

			Dictionary<int, int> index_lookup = new Dictionary<int, int>(); // look up for file name hash to index
			int anim_index = 0;
			foreach (SpriteAnimation anim in m_sprite_data.Anims)
			{
				m_anim_frames[anim_index] = new TextureFrame[anim.Frames.Count];
				int frame_index = 0;
				foreach (SpriteAnimationFrame frame in anim.Frames)
				{
					// The top 32 bits of a frame hash are the file name hash of the texture the
					// frame comes from.
					int hashed_name = (int)(frame.FrameHash >> 32);
					TextureFrame texture_frame = new TextureFrame();
					texture_frame.TextureIndex = -1;
					texture_frame.FrameIndex = -1;
					texture_frame.FrameDelay = frame.FrameDelay;
					texture_frame.FrameHash = frame.FrameHash;
					index_lookup.TryGetValue(hashed_name, out texture_frame.TextureIndex);
					m_anim_frames[anim_index][frame_index] = texture_frame;
					++frame_index;
				}
				// Dictionary.Add throws on a repeated key, so two animations whose names have
				// equal hash codes cannot coexist.
				m_anim_index_lookup.Add(anim.Name.GetHashCode(), anim_index);
				++anim_index;
			}

			int texture_index = 0;
			foreach (SpriteTextureFile texture in m_sprite_data.Textures)
			{
				// add dependency to textures
				int global_texture_index = AssetLoader.LoadAsset(platform, texture.TextureFile);
				m_textures[texture_index] = global_texture_index;
				// Removing first keeps a reload from registering the same callback twice. A null
				// texture (-1) has no asset to wait for.
				if (global_texture_index != -1)
				{
					AssetManager.TextureAssets[global_texture_index].RemoveAssetLoadCallback(TextureLoadCallback, texture_index);
					AssetManager.TextureAssets[global_texture_index].AddAssetLoadCallback(TextureLoadCallback, platform, texture_index);
				}
				
				int hashed_name = SpriteHash.FileNameHash(texture.TextureFile);
				// Two texture entries whose file names hash alike make this Add throw.
				index_lookup.Add(hashed_name, global_texture_index);
				++texture_index;
			}
		}

		public override void Destroy(Platform platform)
		{
			base.Destroy(platform);
			// A sprite that failed loading or was never finalized holds no textures.
			if (m_textures == null)
				return;
			// release references to textures
			foreach (int texture in m_textures)
			{
				if (texture != -1) // -1 is null texture
					AssetManager.TextureAssets[texture].DecRef();
			}
			// free vertex buffers
			foreach (object buffer in m_vertex_buffers)
			{
				// A null texture, or one not loaded, built no buffer.
				if (buffer != null)
					platform.DestroyVertexBuffer(buffer);
			}
		}

		/// <summary>
		/// index is the local texture index given at registration. Builds four vertices per tile at
		/// (0,0), (0,h), (w,0) and (w,h) of tile size, with texture coordinates for that tile; the
		/// near edges are inset by half a texel.
		/// </summary>
		private void TextureLoadCallback(Asset asset, int asset_index, Platform platform, int index)
		{
			if (m_textures != null)
			{
				int global_texture = m_textures[index];
				object texture = AssetManager.TextureAssets[global_texture].Texture;
				int texture_width = platform.GetTextureWidth(texture);
				int texture_height = platform.GetTextureHeight(texture);
				int tile_width = m_sprite_data.Textures[index].TileWidth;
				int tile_height = m_sprite_data.Textures[index].TileHeight;
				// At least one tile per axis, so a texture smaller than a tile still gets one.
				int tile_x_count = Math.Max(texture_width / tile_width, 1);
				int tile_y_count = Math.Max(texture_height / tile_height, 1);

				int image_count = tile_x_count * tile_y_count;
				// bytes counts vertices, four per tile, and each array holds two floats per
				// vertex. For example, a 256x128 texture with 32x32 tiles has 8x4 = 32 tiles, 128
				// vertices and 256 floats per array.
				int bytes = 4 * image_count; // x4 for x, y, u, v componements
				
				float[] vertexes = new float[bytes * 2]; // xy for 4 bytes
				float[] texcoords = new float[bytes * 2]; // uv for 4 bytes

				// create and a vertex buffer for each texture asset
				int index_counter = 0;
				for (int h = 0; h < tile_y_count; ++h)
				{
					for (int w = 0; w < tile_x_count; ++w)
					{
						vertexes[index_counter] = 0;
						vertexes[index_counter + 1] = 0;
						texcoords[index_counter] = (w * tile_width + .5f) / texture_width;
						texcoords[index_counter + 1] = (h * tile_height + .5f) / texture_height;
						index_counter += 2;
						vertexes[index_counter] = 0;
						vertexes[index_counter + 1] = tile_height;
						texcoords[index_counter] = (w * tile_width + .5f) / texture_width;
						texcoords[index_counter + 1] = ((h + 1) * tile_height) / (float)texture_height;
						index_counter += 2;
						vertexes[index_counter] = tile_width;
						vertexes[index_counter + 1] = 0;
						texcoords[index_counter] = ((w + 1) * tile_width) / (float)texture_width;
						texcoords[index_counter + 1] = (h * tile_height + .5f) / texture_height;
						index_counter += 2;
						vertexes[index_counter] = tile_width;
						vertexes[index_counter + 1] = tile_height;
						texcoords[index_counter] = ((w + 1) * tile_width) / (float)texture_width;
						texcoords[index_counter + 1] = ((h + 1) * tile_height) / (float)texture_height;
						index_counter += 2;

					}
				}

				object vertex_buffer = platform.CreateVertexBuffer(vertexes, texcoords, bytes);
				m_vertex_buffers[index] = vertex_buffer;

				int file_hash = SpriteHash.FileNameHash(m_sprite_data.Textures[index].TextureFile);
				//fixup animation frames with the texure index and frame index of the associated frame
				
				int anim_counter = 0;
				foreach (SpriteAnimation anim in m_sprite_data.Anims)
				{
					int frame_counter = 0;
					foreach (SpriteAnimationFrame frame in anim.Frames)
					{
						long frame_hash = frame.FrameHash;
						int hashed_name = (int)(frame_hash >> 32);
						// Only frames cut from this texture are resolved here; other frames wait
						// for their own texture's callback.
						if (file_hash == hashed_name)
						{
							// The low 16 bits are the tile column and bits 16 to 31 the row,
							// turned into a row-major tile index: with 8 tiles per row, row 2
							// column 3 gives 19.
							int frame_value = (int)(frame_hash & 0x00000000FFFF);
							int framey_value = (int)((frame_hash & 0x00000000FFFF0000) >> 16);
							m_anim_frames[anim_counter][frame_counter].TextureIndex = index;
							m_anim_frames[anim_counter][frame_counter].FrameIndex = framey_value * tile_x_count + frame_value;
							m_anim_frames[anim_counter][frame_counter].FrameWidth = tile_width;
							m_anim_frames[anim_counter][frame_counter].FrameHeight = tile_height;
						}
						++frame_counter;
					}
					++anim_counter;
				}
			}
		}

		public override int GetAssetIndex()
		{
			// Linear search by AssetId; gives -1 if the sprite is not in the list.
			return AssetManager.SpriteAssets.FindAsset(AssetId);
		}

		public override void Dereferenced()
		{
			// Only flags the sprite list; the sprite leaves it at the next
			// AssetManager.UpdateAssets once it reports IsDead.
			AssetManager.SpriteAssets.DeleteObject(this);
		}

		/// <summary>
		/// Returns false until this sprite's own loading is complete; after that, each non-null
		/// texture is checked in turn.
		/// </summary>
		public override bool AreReferencedAssetsLoaded()
		{
			if (!IsAssetLoadingComplete)
				return false;
			int global_texture_count = m_textures.Length;
			for (int i=0; i<global_texture_count; ++i)
			{
				if (m_textures[i] != -1 && !AssetManager.TextureAssets[m_textures[i]].AreReferencedAssetsLoaded())
					return false;
			}
			return true;
		}
	}
}
