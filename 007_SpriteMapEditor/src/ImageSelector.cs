using System;
using System.Drawing;
using System.Windows.Forms;

namespace SpriteMapEditor
{
	/// <summary>
	/// Preview of the image chosen in the data selector, drawn at its own size from the top left.
	/// </summary>
	public class ImageSelector : UserControl
	{
		public ImageSelector()
		{
			this.Paint += new PaintEventHandler(this.ImageSelector_Paint);
		}

		private void ImageSelector_Paint(object sender, PaintEventArgs e)
		{
			if (m_bitmap != null)
			{
				e.Graphics.DrawImage(m_bitmap, 0, 0, m_bitmap.Width, m_bitmap.Height);
			}
		}

		public void LoadBitmap(string file_name)
		{
			// destroy any old bitmap
			if (m_bitmap != null)
			{
				m_bitmap.Dispose();
				m_bitmap = null;
			}

			try
			{
				// Stored paths use backslashes; Bitmap takes the path as this system writes it.
				m_bitmap = new Bitmap(file_name.Replace('\\', System.IO.Path.DirectorySeparatorChar));
				Invalidate();
			}
			catch (Exception e)
			{
				MessageBox.Show(e.ToString());
			}
		}

		private Bitmap m_bitmap;
	}
}
