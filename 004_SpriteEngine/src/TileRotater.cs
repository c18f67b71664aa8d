namespace SpriteEngine
{
    /// <summary>
    /// Defines a class that can rotate tiles' uv's etc so that editor placed tiles can be rotated
    /// or flipped.  When flipping tiles, we first flip the collision, so that when we rotate the
    /// uv's, the collision is rotated along with it.
    /// </summary>
    public static class TileRotater
    {
        /// <summary>
        /// Given gameplay collision box data, rotate it based on the flag settings.  Assumes that the box
        /// is between 0, 0 and frame_width, frame_height and rotates it such that it will fit around the new
        /// rotated tile.
        /// </summary>
        public static void RotateCollisionBox(ref TestBox box, int frame_width, int frame_height, byte flags)
        {
            // Rotate 90 first so that it is easier to use flip and flop instead of 
            // doing that and rotating that and flipping, flopping etc.
            // This way all the X stuff can come out as never changing (flip is flip.)
            if ((flags & (byte)(SpriteFrameFlags.AllowRotate)) != 0)
            {
                TestBox box_tmp;

                box_tmp.StartX = box.StartY;
                box_tmp.StartY = frame_width - (box.EndX + 1);
                box_tmp.EndX = box.EndY;
                box_tmp.EndY = frame_width - (box.StartX + 1);

                box = box_tmp;

                // After a 90-degree rotation the width and height trade places, so the following
                // flips mirror within the rotated frame size.
                int tmp_size = frame_width;
                frame_width = frame_height;
                frame_height = tmp_size;
            }

            // Now test the flip xor
            if ((flags & (byte)(SpriteFrameFlags.MirrorHorz)) != 0)
            {
                int tmp = box.StartX;
                box.StartX = frame_width - (box.EndX + 1);
                box.EndX = frame_width - (tmp + 1);
            }

            // Now flip or flop as needed.
            if ((flags & (byte)(SpriteFrameFlags.MirrorVert)) != 0)
            {
                int tmp = box.StartY;
                box.StartY = frame_height - (box.EndY + 1);
                box.EndY = frame_height - (tmp + 1);
            }
        }

        /// <summary>
        /// Given a set of uv's and a tile size, rotate the uv's so that the tile will be rotated in tile sheet space
        /// when its tile is rendered.
        /// </summary>
        public static void RotateTextureCoords(byte tile_flags, ref int tile_width, ref int tile_height,
            ref float tl_x, ref float tl_y,
            ref float bl_x, ref float bl_y,
            ref float tr_x, ref float tr_y,
            ref float br_x, ref float br_y)
        {
            // Rotate 90 first so that it is easier to use flip and flop instead of 
            // doing that and rotating that and flipping, flopping etc.
            // This way all the X stuff can come out as never changing (flip is flip.)
            if ((tile_flags & (byte)(SpriteFrameFlags.AllowRotate)) != 0)
            {
                // Corners move one place clockwise: the top-right UV goes to top-left,
                // bottom-right to top-right, bottom-left to bottom-right, and top-left to
                // bottom-left.
                float x_tmp, y_tmp;
                x_tmp = tl_x;
                y_tmp = tl_y;

                tl_x = tr_x;
                tl_y = tr_y;

                tr_x = br_x;
                tr_y = br_y;

                br_x = bl_x;
                br_y = bl_y;

                bl_x = x_tmp;
                bl_y = y_tmp;

                // The sizes are swapped by ref, so the caller's quad size comes out rotated as
                // well.
                int tmp_size = tile_width;
                tile_width = tile_height;
                tile_height = tmp_size;
            }

            // Now test the flip xor
            if ((tile_flags & (byte)(SpriteFrameFlags.MirrorVert)) != 0)
            {
                // Swap top left and bottom left, top right and bottom right
                float x_tmp, y_tmp;
                x_tmp = tl_x;
                y_tmp = tl_y;

                tl_x = bl_x;
                tl_y = bl_y;

                bl_x = x_tmp;
                bl_y = y_tmp;

                x_tmp = tr_x;
                y_tmp = tr_y;

                tr_x = br_x;
                tr_y = br_y;

                br_x = x_tmp;
                br_y = y_tmp;
            }

            // Now flip or flop as needed.
            if ((tile_flags & (byte)(SpriteFrameFlags.MirrorHorz)) != 0)
            {
                // Swap top left and top right, bottom left and bottom right.
                float x_tmp, y_tmp;
                x_tmp = tl_x;
                y_tmp = tl_y;

                tl_x = tr_x;
                tl_y = tr_y;

                tr_x = x_tmp;
                tr_y = y_tmp;

                x_tmp = bl_x;
                y_tmp = bl_y;

                bl_x = br_x;
                bl_y = br_y;

                br_x = x_tmp;
                br_y = y_tmp;
            }
        }
    }
}
