/*
 * Loads an entity's sprite preview and paints it at double size. LoadEntity reads the entity
 * properties, parses the sprite JSON they point to, chooses an animation, finds the texture its
 * first frame uses, and stores that texture's bitmap and tile size. The Paint handler then draws
 * the top-left tile of that bitmap.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using LitJson;
using SpriteGame;
using SpriteEngine;

namespace SpriteMapEditor
{
	public partial class EntitySelector : UserControl
	{
		public EntitySelector()
		{
			InitializeComponent();
		}

		// Handle the Paint event for this control.
		private void EntitySelector_Paint(object sender, PaintEventArgs e)
		{
			if (m_bitmap != null)
			{
				Rectangle r = new Rectangle(0, 0, m_tile_width * 2, m_tile_height * 2);
				// Nearest neighbour keeps the enlarged preview sharp and quick to redraw.
				e.Graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
				e.Graphics.DrawImage(m_bitmap, r, 0, 0, m_tile_width, m_tile_height, GraphicsUnit.Pixel);
			}
		}

		public void LoadEntity(string file_name)
		{
			// destroy any old bitmap
			if (m_bitmap != null)
			{
				m_bitmap.Dispose();
				m_bitmap = null;
				// Repaint now, so a load that fails or returns early leaves the control blank
				// instead of showing the old image.
				Invalidate();
			}

			try
			{
				EntityProperties ep = PropertiesReader.ReadProperties(file_name) as EntityProperties;

				string all_text = System.IO.File.ReadAllText(ep.Sprite);

				Sprite.SpriteData data = JsonMapper.ToObject<Sprite.SpriteData>(all_text);

				// Animation choice: "Idle" first, then "Anim", then index 0; with no animations
				// the load stops and nothing is shown.
				int anim = -1;
				for (int i = 0; i < data.Anims.Count; ++i)
				{
					if (data.Anims[i].Name == "Idle")
					{
						anim = i;
						break;
					}
				}
				if (anim == -1)
				{
					for (int i = 0; i < data.Anims.Count; ++i)
					{
						if (data.Anims[i].Name == "Anim")
						{
							anim = i;
							break;
						}
					}

					if (anim == -1)
					{
						// no anim
						if (data.Anims.Count == 0)
							return;

						anim = 0;
					}
				}

				if (data.Anims[anim].Frames.Count == 0)
					return;

				// The upper 32 bits of the frame hash identify the texture file and are compared
				// with FileNameHash of each texture; if several match, the last one wins.
				int texture_name_hash = (int)(data.Anims[anim].Frames[0].FrameHash >> 32);

				int texture = -1;
				for (int i = 0; i < data.Textures.Count; ++i)
				{
					if (texture_name_hash == Sprite.SpriteHash.FileNameHash(data.Textures[i].TextureFile))
						texture = i;
				}
				if (texture == -1)
					return;

				// Backslashes in the stored path become the platform separator before the file is
				// opened.
				m_bitmap = new Bitmap(data.Textures[texture].TextureFile.Replace('\\', System.IO.Path.DirectorySeparatorChar));
				m_tile_width = data.Textures[texture].TileWidth;
				m_tile_height = data.Textures[texture].TileHeight;

				Invalidate();
			}
			catch (Exception e)
			{
				// Any exception from reading, parsing or opening files is shown in a message box
				// instead of propagating.
				MessageBox.Show(e.ToString());
			}
		}

		private Bitmap m_bitmap;
		private int m_tile_width;
		private int m_tile_height;
	}
}
