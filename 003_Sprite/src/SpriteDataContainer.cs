/*
 * Holds the editable sprite save data, the frames keyed by hash, the loaded bitmaps, and flags for
 * unsaved changes and tile-sheet mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using Sprite;

namespace Sprite
{
	public class SpriteDataContainer
	{
		private Sprite.SpriteData m_sprite_data = new Sprite.SpriteData();

		public Sprite.SpriteData SpriteSave
		{
			get { return m_sprite_data; }
			set { m_sprite_data = value; }
		}

		//Set when the user changes the animation/frame data
		public bool m_data_changed = false;
		public bool TileSheetMode = false;

		public void SetDataChanged()
		{
			m_data_changed = true;
		}

		public List<Bitmap> Bitmaps = new List<Bitmap>();	//Index to bitmap

		public Dictionary<long, FrameData> Frames = new Dictionary<long, FrameData>();

		/// <summary>
		/// Walks the dictionary to return the entry at that enumeration position; a negative index
		/// never reaches zero and also yields null.
		/// </summary>
		public FrameData GetFrameData(int index)
		{
			if(index >= Frames.Count)
				return null;
			foreach(KeyValuePair<long, FrameData> kvp in Frames)
			{
				if(index == 0)
					return kvp.Value;
				index--;
			}
			return null;
		}

		public int GetFrameCount()
		{
			return Frames.Count;
		}
	}
}
