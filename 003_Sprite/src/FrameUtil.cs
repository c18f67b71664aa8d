/*
 * Maps between pixel positions, frame indices and 64-bit frame hashes for sprite sheets cut into
 * fixed-size tiles, and converts box lists to and from per-cell byte masks. Frames are numbered
 * row by row, and the column count comes from rounding the bitmap width up to whole tiles. A frame
 * hash packs a file name hash with the frame's column and row.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Sprite
{
	class FrameUtil
	{
		/// <summary>
		/// Rounds up so a partial tile at an edge counts as a frame: a width of 100 with 32-pixel
		/// tiles gives (100 + 31) / 32 = 4. A null bitmap, a zero tile size or a zero-sized bitmap
		/// gives 1.
		/// </summary>
		public static void GetBitmapDimensions( Bitmap bitmap, int tile_width, int tile_height, out int width_in_frames, out int height_in_frames )
		{
			width_in_frames = 1;
			height_in_frames = 1;
			if ( bitmap == null )
			{
				return;
			}

			if ( tile_width == 0 || tile_height == 0 )
			{
				return;
			}

			width_in_frames = (bitmap.Width + ( tile_width - 1 )) / tile_width;
			if ( width_in_frames == 0 )
			{
				width_in_frames = 1;
			}

			height_in_frames = (bitmap.Height + ( tile_height - 1 )) / tile_height;
			if ( height_in_frames == 0 )
			{
				height_in_frames = 1;
			}
		}

		/// <summary>
		/// Returns the overlap of the box with the frame, with frame_x + tile_width itself counted
		/// as inside. With no overlap it returns false and out_box stays a new box. A box spanning
		/// 10 to 50 against a frame at 32 with width 16 becomes 32 to 48.
		/// </summary>
		public static bool ClampBoxToFrame( SpriteFrameDataBox in_box, out SpriteFrameDataBox out_box, int frame_x, int frame_y, int tile_width, int tile_height )
		{
			out_box = new SpriteFrameDataBox();

			if ( in_box.EndX < frame_x || in_box.StartX > frame_x + tile_width )
			{
				return false;
			}

			if ( in_box.EndY < frame_y || in_box.StartY > frame_y + tile_height )
			{
				return false;
			}

			out_box.StartX = Math.Max( frame_x, in_box.StartX );
			out_box.StartY = Math.Max( frame_y, in_box.StartY );
			out_box.EndX   = Math.Min( frame_x + tile_width, in_box.EndX );
			out_box.EndY   = Math.Min( frame_y + tile_height, in_box.EndY );

			return true;
		}

		/// <summary>
		/// Returns the parts of the box outside the frame. With no overlap, the array holds one
		/// copy of the box. Otherwise up to four strips (left, top, right, bottom) fill the array
		/// in that order, unused slots stay null and the count is returned. Side strips span the
		/// box's full height and top and bottom strips its full width, so corners can repeat. A box
		/// wholly inside gives 0.
		/// </summary>
		public static int ClampBoxOutsideOfFrame( SpriteFrameDataBox in_box, out SpriteFrameDataBox[] out_boxes, int frame_x, int frame_y, int tile_width, int tile_height )
		{
			if ( in_box.EndX < frame_x || in_box.StartX > frame_x + tile_width )
			{
				out_boxes       = new SpriteFrameDataBox[1];
				out_boxes[ 0 ] = new SpriteFrameDataBox();
				out_boxes[ 0 ].StartX = in_box.StartX;
				out_boxes[ 0 ].StartY = in_box.StartY;
				out_boxes[ 0 ].EndX   = in_box.EndX;
				out_boxes[ 0 ].EndY   = in_box.EndY;
				return 1;
			}

			if ( in_box.EndY < frame_y || in_box.StartY > frame_y + tile_height )
			{
				out_boxes      = new SpriteFrameDataBox[1];
				out_boxes[ 0 ] = new SpriteFrameDataBox();
				out_boxes[ 0 ].StartX = in_box.StartX;
				out_boxes[ 0 ].StartY = in_box.StartY;
				out_boxes[ 0 ].EndX   = in_box.EndX;
				out_boxes[ 0 ].EndY   = in_box.EndY;
				return 1;
			}

			int count = 0;

			out_boxes = new SpriteFrameDataBox[4];

			if ( in_box.StartX < frame_x )
			{
				out_boxes[ count ] = new SpriteFrameDataBox();
				out_boxes[ count ].StartX = in_box.StartX;
				out_boxes[ count ].StartY = in_box.StartY;
				out_boxes[ count ].EndX = frame_x - 1;
				out_boxes[ count ].EndY = in_box.EndY;
				count++;
			}

			if ( in_box.StartY < frame_y )
			{
				out_boxes[ count ] = new SpriteFrameDataBox();
				out_boxes[ count ].StartX = in_box.StartX;
				out_boxes[ count ].StartY = in_box.StartY;
				out_boxes[ count ].EndX = in_box.EndX;
				out_boxes[ count ].EndY = frame_y - 1;
				count++;
			}

			if ( in_box.EndX >= frame_x + tile_width )
			{
				out_boxes[ count ] = new SpriteFrameDataBox();
				out_boxes[ count ].StartX = frame_x + tile_width;
				out_boxes[ count ].StartY = in_box.StartY;
				out_boxes[ count ].EndX = in_box.EndX;
				out_boxes[ count ].EndY = in_box.EndY;
				count++;
			}

			if ( in_box.EndY >= frame_y + tile_height )
			{
				out_boxes[ count ] = new SpriteFrameDataBox();
				out_boxes[ count ].StartX = in_box.StartX;
				out_boxes[ count ].StartY = frame_y + tile_height;
				out_boxes[ count ].EndX = in_box.EndX;
				out_boxes[ count ].EndY = in_box.EndY;
				count++;
			}

			return count;
		}

		public static int GetFrameForPosition( int tile_width, int tile_height, Bitmap bitmap, int x, int y )
		{
			if ( bitmap == null )
			{
				return -1;
			}

			if ( tile_width == 0 || tile_height == 0 )
			{
				return -1;
			}

			if ( x < 0 || x >= bitmap.Width )
			{
				return -1;
			}

			if ( y < 0 || y >= bitmap.Height )
			{
				return -1;
			}

			// With 32-pixel tiles on a bitmap 100 pixels wide there are 4 columns, so pixel (70,
			// 40) is column 2, row 1, frame 6.
			int width_in_frames = ( bitmap.Width + ( tile_width - 1 ) ) / tile_width;
			if ( width_in_frames == 0 )
			{
				width_in_frames = 1;
			}

			int xx = x / tile_width;
			int yy = y / tile_height;

			return xx + ( yy * width_in_frames );
		}

		public static void GetPositionForFrame( int tile_width, int tile_height, Bitmap bitmap, int frame, out int x, out int y )
		{
			x = 0;
			y = 0;
			if ( bitmap == null )
			{
				return;
			}

			if ( tile_width == 0 || tile_height == 0 )
			{
				return;
			}

			int width_in_frames = ( bitmap.Width + ( tile_width - 1 ) ) / tile_width;
			if ( width_in_frames == 0 )
			{
				width_in_frames = 1;
			}

			int height_in_frames = ( bitmap.Height + ( tile_height - 1 ) ) / tile_height;
			if ( height_in_frames == 0 )
			{
				height_in_frames = 1;
			}

			// Inverse of GetFrameForPosition: frame 6 with 4 columns and 32-pixel tiles gives
			// pixel (64, 32).
			x = ( frame % width_in_frames ) * tile_width;
			y = ( frame / width_in_frames ) * tile_height;
		}

		public static Int64 GetFrameHashForFrameIndex( SpriteTextureFile sprite_texture_file, Bitmap bmp, int frame_index )
		{
			Int64 hs = SpriteHash.FileNameHash( sprite_texture_file.TextureFile );

			int width_in_frames, height_in_frames;

			FrameUtil.GetBitmapDimensions( bmp, sprite_texture_file.TileWidth, sprite_texture_file.TileHeight, out width_in_frames, out height_in_frames );

			Int64 i = frame_index % width_in_frames;
			Int64 j = frame_index / width_in_frames;

			// Puts the name hash in the upper 32 bits, the row in bits 16 to 31 and the column in
			// the low 16 bits. Frame 6 with 4 columns is row 1, column 2, giving a low word of
			// 0x00010002.
			Int64 result = ( hs << 32 ) | ( j << 16 ) | i;

			return result;
		}

		public static int GetFrameIndexForFrameHash( SpriteDataContainer sprite_data, Bitmap bmp, Int64 frame_hash )
		{
			if ( bmp == null )
			{
				return 0;
			}
			// Bitmaps and SpriteSave.Textures are indexed in parallel, so the bitmap's position
			// selects its tile sizes. A null or unknown bitmap returns 0, the same as frame 0.
			int index = sprite_data.Bitmaps.IndexOf( bmp );
			if ( index == -1 )
			{
				return 0;
			}

			SpriteTextureFile file = sprite_data.SpriteSave.Textures[ index ];

			int width_in_frames, height_in_frames;

			FrameUtil.GetBitmapDimensions( bmp, file.TileWidth, file.TileHeight, out width_in_frames, out height_in_frames );

			Int64 lower_word = frame_hash & 0xffffffff;

			// Unpacks column and row from the low word and renumbers them with the bitmap's
			// present column count.
			int fi = (int)( lower_word & 0xffff );
			int fj = (int)( lower_word & 0xffff0000 ) >> 16;

			return fj * width_in_frames + fi;
		}

		public static Int64 GetFrameHashForFramePosition( SpriteTextureFile sprite_texture_file, int x, int y )
		{
			Int64 hs = SpriteHash.FileNameHash( sprite_texture_file.TextureFile );
			// x and y go into the column and row fields unchanged, so the result matches
			// GetFrameHashForFrameIndex only when they are a tile column and row.
			Int64 i = x;
			Int64 j = y;

			Int64 result = ( hs << 32 ) | ( j << 16 ) | i;

			return result;
		}

		public static string GetImageNameForBitmap( SpriteDataContainer sprite_data, Bitmap bmp )
		{
			if ( bmp == null )
			{
				return "";
			}

			int index = sprite_data.Bitmaps.IndexOf( bmp );
			if ( index == -1 )
			{
				return "";
			}

			return sprite_data.SpriteSave.Textures[ index ].TextureFile;
		}

		/// <summary>
		/// Grows a box from (x, y) by alternately adding a column on the right and a row below,
		/// only when every cell of that slice is set in byte_array and not yet claimed in
		/// box_array. Claimed cells are marked so later boxes cannot overlap. Growth stops when
		/// neither side can grow, so the box need not be the largest possible. A 3 by 2 block of
		/// ones seeded at its corner gives width 3 and height 2.
		/// </summary>
		public static void GetBiggestBoxSizeForByteArray( int x, int y, int array_width, int array_height, byte[,] byte_array, byte[,] box_array, out int box_width, out int box_height )
		{
			box_width = 1;
			box_height = 1;

			box_array[ x, y ] = 1;

			bool cont = true;

			while ( cont )
			{
				cont = false;

				// check horizontal slice

				if ( x + box_width < array_width )
				{
					bool incr = true;
					for ( int j = 0; j < box_height; ++j )
					{
						if ( byte_array[ x + box_width, y + j ] == 0 || box_array[ x + box_width, y + j ] == 1 )
						{
							incr = false;
							break;
						}
					}

					if ( incr )
					{
						for ( int j = 0; j < box_height; ++j )
						{
							box_array[ x + box_width, y + j ] = 1;
						}
						box_width++;
						cont = true;
					}
				}

				// check vertical slice

				if ( y + box_height < array_height )
				{
					bool incr = true;
					for ( int i = 0; i < box_width; ++i )
					{
						if ( byte_array[ x + i, y + box_height ] == 0 || box_array[ x + i, y + box_height ] == 1 )
						{
							incr = false;
							break;
						}
					}

					if ( incr )
					{
						for ( int i = 0; i < box_width; ++i )
						{
							box_array[ x + i, y + box_height ] = 1;
						}
						box_height++;
						cont = true;
					}
				}
			}
		}

		public static void ConvertBoxListToByteAttray( int array_width, int array_height, int offset_x, int offset_y, byte[,] byte_array, SpriteFrameDataBoxList box_list )
		{
			foreach ( var box in box_list.Boxes )
			{
				// Skips boxes lying wholly outside the array after the offset; boxes partly
				// outside are clipped cell by cell below. Cells are only ever set, never cleared.
				if ( box.StartX - offset_x >= array_width || box.EndX - offset_x < 0 )
				{
					continue;
				}

				if ( box.StartY - offset_y >= array_height || box.EndY - offset_y < 0 )
				{
					continue;
				}

				for ( int i = box.StartX; i <= box.EndX; ++i )
				{
					for ( int j = box.StartY; j <= box.EndY; ++j )
					{
						int x = i - offset_x;
						int y = j - offset_y;

						if ( x < 0 || x >= array_width )
						{
							continue;
						}

						if ( y < 0 || y >= array_height )
						{
							continue;
						}

						byte_array[ x, y ] = 1;
					}
				}
			}
		}

		public static void ConvertByteArrayToBoxList( int array_width, int array_height, int offset_x, int offset_y, byte[,] byte_array, SpriteFrameDataBoxList box_list )
		{
			byte[,] box_array = new byte[ array_width, array_height ];

			// Scans column by column, and each set cell not yet covered seeds a new box, so the
			// boxes cover every set cell exactly once. Each box is appended with the offset added
			// back and inclusive ends; box_list is not cleared first.
			for ( int i = 0; i < array_width; ++i )
			{
				for ( int j = 0; j < array_height; ++j )
				{
					if ( byte_array[ i, j ] == 1 && box_array[ i, j ] == 0 )
					{
						int box_width, box_height;

						GetBiggestBoxSizeForByteArray( i, j, array_width, array_height, byte_array, box_array, out box_width, out box_height );

						SpriteFrameDataBox box = new SpriteFrameDataBox();

						box.StartX = i + offset_x;
						box.StartY = j + offset_y;
						box.EndX = box.StartX + box_width - 1;
						box.EndY = box.StartY + box_height - 1;

						box_list.Boxes.Add( box );
					}
				}
			}
		}

	}
}
