/*
 * Stores axis-aligned boxes with inclusive ends in a grid of 1024-pixel square buckets over a
 * fixed bounds, and answers whether a query box overlaps any stored box. Init sizes the grid and
 * must run before AddBox or CheckCollision. Buckets 0 to 3 hold boxes that cross the left, top,
 * right and bottom edges, and grid buckets start at index 4 in row-major order. AddBox and
 * CheckCollision walk the same buckets for a box, so a query only tests boxes that share a bucket
 * with it.
 */
using System.Collections.Generic;

namespace SpriteEngine
{
	/// <summary>
	/// Very simple axis aligned bounding box spatial database
	/// </summary>
	public class SpatialDB
	{
		public TestBox Bounds;
		public List<SpatialDBBox>[] Buckets; // independent buckets that are overlap tested for a larger total bounds
		public int Width;
		public int Height;
		public int WidthInBuckets;
		public int HeightInBuckets;

		public void Init(Sprite.SpriteFrameDataBox bounds) // largest bounds
		{
			Bounds.StartX = bounds.StartX;
			Bounds.StartY = bounds.StartY;
			Bounds.EndX = bounds.EndX;
			Bounds.EndY = bounds.EndY;

			// Ends are inclusive, hence the +1. For example, bounds 0..2999 by 0..1499 give
			// 3000x1500, a 3x2 grid after rounding up, and 10 buckets counting the four edge ones.
			Width = (Bounds.EndX - bounds.StartX) + 1;
			Height = (Bounds.EndY - bounds.StartY) + 1;

			WidthInBuckets = (Width + 1023) / 1024;
			HeightInBuckets = (Height + 1023) / 1024;

			int num_buckets = (WidthInBuckets * HeightInBuckets) + 4;

			Buckets = new List<SpatialDBBox>[num_buckets];
			for (int i = 0; i < num_buckets; ++i)
			{
				Buckets[i] = new List<SpatialDBBox>();
			}
		}

		public void AddBox(ref SpatialDBBox box)
		{
			int start_x = box.Box.StartX - Bounds.StartX;
			int start_y = box.Box.StartY - Bounds.StartY;
			int box_width = box.Box.EndX - box.Box.StartX + 1;
			int box_height = box.Box.EndY - box.Box.StartY + 1;
			// A box that crosses an edge goes into that edge's bucket; if it lies wholly outside
			// the bounds on that side it stops there and never reaches the grid.
			if (start_x < 0)
			{
				// add to out of bounds bucket 
				Buckets[0].Add(box);
				if (box.Box.EndX < Bounds.StartX)
					return;
			}
			if (start_y < 0)
			{
				Buckets[1].Add(box);
				if (box.Box.EndY < Bounds.StartY)
					return;
			}
			if (start_x + box_width > Width)
			{
				Buckets[2].Add(box);
				if (box.Box.StartX > Bounds.EndX)
					return;
			}
			if (start_y + box_height > Height)
			{
				Buckets[3].Add(box);
				if (box.Box.StartY > Bounds.EndY)
					return;
			}
			int bucket_start_x = System.Math.Max(start_x, 0) / 1024;
			int bucket_start_y = System.Math.Max(start_y, 0) / 1024;
			// Start and end are kept inside the grid, so a box crossing an edge stays in the first
			// or last bucket of its row or column; the end uses the last pixel.
			int bucket_end_x = System.Math.Min((start_x + box_width - 1) / 1024, WidthInBuckets - 1);
			int bucket_end_y = System.Math.Min((start_y + box_height - 1) / 1024, HeightInBuckets - 1);
			int	bucket_index = (bucket_start_x + bucket_start_y * WidthInBuckets) + 4; // 4 offset for edge buckets
			// Added after each row, so the index moves from past the row's last covered column to
			// the next row's first. For example, with 3 columns and a box on columns 1 to 2 of
			// rows 0 to 1, row 0 uses 5 and 6 and the index ends at 7. The jump of 1 then makes 8,
			// and row 1 uses 8 and 9.
			int bucket_jump = WidthInBuckets - (bucket_end_x - bucket_start_x + 1);
			for (int y = bucket_start_y; y <= bucket_end_y; ++y, bucket_index += bucket_jump)
			{
				for (int x = bucket_start_x; x <= bucket_end_x; ++x, ++bucket_index)
				{
					Buckets[bucket_index].Add(box);
				}
			}
		}

		/// <summary>
		/// Returns true at the first overlapping box; a stored box found in several buckets may be
		/// tested more than once.
		/// </summary>
		public bool CheckCollision(ref TestBox box)
		{
			int start_x = box.StartX - Bounds.StartX;
			int start_y = box.StartY - Bounds.StartY;
			int box_width = box.EndX - box.StartX + 1;
			int box_height = box.EndY - box.StartY + 1;
			if (start_x < 0)
			{
				if (CheckBoxList(ref box, Buckets[0]))
					return true;
				if (box.EndX < Bounds.StartX)
					return false;
			}
			if (start_y < 0)
			{
				if (CheckBoxList(ref box, Buckets[1]))
					return true;
				if (box.EndY < Bounds.StartY)
					return false;
			}
			if (start_x + box_width > Width)
			{
				if (CheckBoxList(ref box, Buckets[2]))
					return true;
				if (box.StartX > Bounds.EndX)
					return false;
			}
			if (start_y + box_height > Height)
			{
				if (CheckBoxList(ref box, Buckets[3]))
					return true;
				if (box.StartY > Bounds.EndY)
					return false;
			}
			int bucket_start_x = System.Math.Max(start_x, 0) / 1024;
			int bucket_start_y = System.Math.Max(start_y, 0) / 1024;
			int bucket_end_x = System.Math.Min((start_x + box_width - 1) / 1024, WidthInBuckets - 1);
			int bucket_end_y = System.Math.Min((start_y + box_height - 1) / 1024, HeightInBuckets - 1);
			int bucket_index = (bucket_start_x + bucket_start_y * WidthInBuckets) + 4; // 4 offset for edge buckets
			int bucket_jump = WidthInBuckets - (bucket_end_x - bucket_start_x + 1);
			for (int y = bucket_start_y; y <= bucket_end_y; ++y, bucket_index += bucket_jump)
			{
				for (int x = bucket_start_x; x <= bucket_end_x; ++x, ++bucket_index)
				{
					if (CheckBoxList(ref box, Buckets[bucket_index]))
						return true;
				}
			}

			return false;
		}

		public static bool CheckBoxList(ref TestBox box, List<SpatialDBBox> bucket)
		{
			int num_boxes = bucket.Count;
			for (int i = 0; i < num_boxes; ++i)
			{
				// Boxes that only touch count as overlapping because ends are inclusive: a stored
				// EndX of 10 and a query StartX of 10 hit.
				bool misses = bucket[i].Box.StartX > box.EndX ||
								bucket[i].Box.StartY > box.EndY ||
								bucket[i].Box.EndX < box.StartX ||
								bucket[i].Box.EndY < box.StartY;
				if (!misses)
					return true;
			}
			return false;
		}

		/// <summary>
		/// A box stored in several buckets is drawn once per bucket; 1 is added to each end to
		/// cover the inclusive last pixel.
		/// </summary>
		public void DrawBuckets(Platform platform)
		{
			platform.SetShader(Shader.Quad);
			platform.SetShaderColor(.5f, .5f, .5f, 1f);
			int num_buckets = Buckets.Length;
			for (int b = 0; b < num_buckets; ++b)
			{
				int count = Buckets[b].Count;
				for (int i = 0; i < count; ++i)
				{
					platform.DrawQuad(Buckets[b][i].Box.StartX, Buckets[b][i].Box.StartY, Buckets[b][i].Box.EndX + 1, Buckets[b][i].Box.EndY + 1);
				}
			}
		}
	}

}
