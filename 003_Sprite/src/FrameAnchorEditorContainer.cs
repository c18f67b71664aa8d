/*
 * Pairs a list of the sprite's anchor names with an anchor editor. Init hands the sprite and frame
 * to the editor and fills the list, and picking an entry passes its index to the editor's
 * SelectedIndex. ChangeFrame swaps the frame, and the zoom methods forward to the editor.
 */
using System;
using System.Windows.Forms;

namespace Sprite
{
	public partial class FrameAnchorEditorContainer : UserControl
	{
		public FrameAnchorEditorContainer()
		{
			InitializeComponent();
		}

		public void Init( FrameData frame_data, SpriteDataContainer sprite_data )
		{
			m_sprite_data = sprite_data;
			m_frame_data = frame_data;
			frameAnchorEditor.Sprite	= m_sprite_data;
			frameAnchorEditor.Frame		= frame_data;

			for ( int i = 0; i < m_sprite_data.SpriteSave.Anchors.Count; ++i )
			{
				anchorList.Items.Add( m_sprite_data.SpriteSave.Anchors[ i ].Name );
			}

			// Selecting entry 0 raises SelectedIndexChanged, which pushes index 0 to the editor.
			// The list is not cleared first, so each call appends the names again.
			if ( sprite_data.SpriteSave.Anchors.Count > 0 )
			{
				anchorList.SelectedIndex = 0;
			}
		}

		private void FrameAnchorEditorContainer_Resize( object sender, EventArgs e )
		{
			// Stretches the editor to the container's right and bottom edges while keeping its
			// location.
			frameAnchorEditor.Width		= ClientRectangle.Width  - frameAnchorEditor.Left;
			frameAnchorEditor.Height	= ClientRectangle.Height - frameAnchorEditor.Top;
		}

		public void IncreaseZoom()
		{
			frameAnchorEditor.IncreaseZoom();
		}

		public void DecreaseZoom()
		{
			frameAnchorEditor.DecreaseZoom();
		}

		public void ChangeFrame( FrameData frame_data )
		{
			m_frame_data				= frame_data;
			frameAnchorEditor.Frame		= frame_data;
		}

		private void anchorList_SelectedIndexChanged( object sender, EventArgs e )
		{
			frameAnchorEditor.SelectedIndex		= anchorList.SelectedIndex;
		}

		private SpriteDataContainer	m_sprite_data;
		private FrameData			m_frame_data;
	}
}
