/*
 * Draws one frame's region of its bitmap stretched over the whole control. When metadata display
 * is on and a sprite is set, it then fills each box of the frame's metadata with a hatched brush.
 * Every setter stores its value and calls Invalidate, so the properties can be set in any order.
 */
namespace Sprite {

	using System;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Drawing;
	using System.Drawing.Drawing2D;

	public partial class FramePreview : UserControl
	{
		public SpriteDataContainer Sprite
		{
			set
			{
				m_sprite_data = value;
				Invalidate();
			}
		}

		public FrameData Frame
		{
			set
			{
				m_frame_data = value;
				Invalidate();
			}
		}

		public bool ShowMetaDataForFrame
		{
			set
			{
				m_show_metadata_for_frame = value;
				Invalidate();
			}
		}

		public uint ShowMetaDataTypes
		{
			set
			{
				m_shop_metadata_types = value;
				Invalidate();
			}
		}


		private bool m_show_metadata_for_frame = false;
		/// <summary>
		/// Bit mask indexed by box-list type; with all bits set, every type is shown.
		/// </summary>
		private uint m_shop_metadata_types = 0xffffffff;

		public FramePreview()
		{
			InitializeComponent();

			m_box_brush = new HatchBrush( HatchStyle.Percent30, Color.FromArgb( 192, 100, 200, 00 ), Color.FromArgb( 128, 0x00, 0x00, 0x00 ) );
		}

		private void framePreview_Paint( object sender, PaintEventArgs e )
		{
			if ( m_frame_data == null || m_frame_data.Bitmap == null )
			{
				return;
			}

			// Nearest-neighbor scaling keeps enlarged pixels sharp instead of blurred.
			e.Graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;

			Rectangle rect2 = new Rectangle( 0, 0, Width, Height );
			Rectangle rect1 = new Rectangle( m_frame_data.FrameX, m_frame_data.FrameY, m_frame_data.FrameWidth, m_frame_data.FrameHeight );
			e.Graphics.DrawImage( m_frame_data.Bitmap, rect2, rect1, GraphicsUnit.Pixel );

			if ( m_show_metadata_for_frame && m_sprite_data != null )
			{
				Int64 hash = m_frame_data.FrameHash;
				SpriteFrameMetaData meta_data;

				if ( m_sprite_data.SpriteSave.FrameMetaData.TryGetValue( hash, out meta_data ) == false )
				{
					return;
				}

				foreach ( var box_list in meta_data.BoxLists )
				{
					// Shift binds tighter than &, so this tests the mask bit for Type: Type 2 is
					// drawn only when bit 0x4 is set.
					if ( ( 1 << (int)box_list.Type & m_shop_metadata_types ) == 0 )
					{
						continue;
					}

					foreach ( var box in box_list.Boxes )
					{
						// Box coordinates are inclusive and relative to the frame's top-left, so
						// the end is scaled from EndX + 1. With FrameWidth 16 and Width 92, StartX
						// 4 and EndX 7 give x = 23 and w = 46 - 23 = 23.
						int x = box.StartX * Width / m_frame_data.FrameWidth;
						int y = box.StartY * Height / m_frame_data.FrameHeight;
						int w = ( box.EndX + 1 ) * Width / m_frame_data.FrameWidth - x;
						int h = ( box.EndY + 1 ) * Height / m_frame_data.FrameHeight - y;

						Rectangle rect = new Rectangle( x, y, w, h );

						e.Graphics.FillRectangle( m_box_brush, rect );
					}
				}
			}
		}

		private SpriteDataContainer m_sprite_data;
		private FrameData m_frame_data;
		private Brush m_box_brush;
		private IContainer components = null;
	}
}
