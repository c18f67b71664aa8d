/*
 * Lets the user view one sprite anchor's default position over a magnified frame and drag it to a
 * new place. Setting Sprite or SelectedIndex calls UpdateFrame, which picks the frame to show and
 * repaints. The paint handler calls the base grid painter, then draws a box with a crosshair at
 * the anchor. A 300 ms timer toggles m_blink so the box flashes. MouseDown, MouseMove and MouseUp
 * form a drag that writes straight into the anchor's DefaultX and DefaultY.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Sprite
{
	public partial class AnchorEditor : FrameEditorBaseControl
	{
		public SpriteDataContainer Sprite
		{
			set
			{
				m_sprite_data = value;
				UpdateFrame();
			}
		}

		public int SelectedIndex
		{
			set
			{
				m_anchor_index = value;
				UpdateFrame();
			}
		}

		public AnchorEditor()
		{
			InitializeComponent();

			m_blink_timer = new Timer();
			m_blink_timer.Interval = 300;
			m_blink_timer.Tick += new EventHandler( AnchorEditor_BlinkUpdate );
			m_blink_timer.Start();
		}

		/// <summary>
		/// With no sprite, no frames or no selected anchor, the shown frame is cleared, so the
		/// paint, blink and mouse-down handlers return early. Otherwise frame 0 is shown, whatever
		/// frame is current elsewhere.
		/// </summary>
		public void UpdateFrame()
		{
			if ( m_sprite_data == null || m_sprite_data.GetFrameCount() == 0 || m_anchor_index < 0 )
			{
				m_frame_data = null;
				Invalidate();
				return;
			}

			if ( m_sprite_data.GetFrameCount() > 0 )
			{
				m_frame_data = m_sprite_data.GetFrameData( 0 );
				FrameEditorBaseControl_Resize( null, null );
				Invalidate();
			}
		}

		private void AnchorEditor_Paint( object sender, PaintEventArgs e )
		{
			if ( m_frame_data == null || m_sprite_data == null )
			{
				return;
			}

			FrameEditorBaseControl_PaintGrid( sender, e );

			if ( m_anchor_index < 0 )
			{
				return;
			}

			int x = m_sprite_data.SpriteSave.Anchors[ m_anchor_index ].DefaultX;
			int y = m_sprite_data.SpriteSave.Anchors[ m_anchor_index ].DefaultY;
			int mag = magnification;

			// Anchor units scale by magnification and shift by the scroll offset: DefaultX 12,
			// magnification 4 and HScroll 10 give ax = 38.
			int ax = -HScroll.Value + x * mag;
			int ay = -VScroll.Value + y * mag;

			Rectangle rect = new Rectangle( ax - 5, ay - 5, 10, 10 );

			if ( m_blink )
			{
				e.Graphics.FillRectangle( m_box_brush, rect );
			}

			e.Graphics.DrawRectangle( m_blink ? m_border_pen : m_edge_pen, rect );

			e.Graphics.DrawLine( m_frame_border_pen, ax - 30, ay, ax + 30, ay );
			e.Graphics.DrawLine( m_frame_border_pen, ax, ay - 30, ax, ay + 30 );
		}

		

		private void AnchorEditor_MouseDown( object sender, MouseEventArgs e )
		{
			if ( m_frame_data == null || m_sprite_data == null )
			{
				return;
			}

			if ( m_anchor_index < 0 )
			{
				return;
			}

			m_anchor_start_x = m_sprite_data.SpriteSave.Anchors[ m_anchor_index ].DefaultX;
			m_anchor_start_y = m_sprite_data.SpriteSave.Anchors[ m_anchor_index ].DefaultY;

			// A drag only starts when m_mouseover_x/y lie within 10 units of DefaultX/DefaultY on
			// both axes, since the two are compared directly.
			if ( Math.Abs( m_anchor_start_x - m_mouseover_x ) > 10 || Math.Abs( m_anchor_start_y - m_mouseover_y ) > 10 )
			{
				return;
			}

			m_dragging		= true;
			m_drag_start_x	= m_mouseover_x;
			m_drag_start_y	= m_mouseover_y;

			// Capturing the mouse keeps MouseMove and MouseUp coming to this control even if the
			// pointer leaves it during the drag.
			Capture			= true;
		}

		private void AnchorEditor_MouseUp( object sender, MouseEventArgs e )
		{
			m_dragging	= false;
			Capture		= false;
		}

		private void AnchorEditor_MouseMove( object sender, MouseEventArgs e )
		{
			if ( !m_dragging )
			{
				return;
			}

			// Moves by the pointer's offset since the grab, so the anchor keeps its distance from
			// the grab point: anchor start 12, grab at 14 and pointer at 20 give 18.
			m_sprite_data.SpriteSave.Anchors[ m_anchor_index ].DefaultX = m_anchor_start_x + ( m_mouseover_x - m_drag_start_x );
			m_sprite_data.SpriteSave.Anchors[ m_anchor_index ].DefaultY = m_anchor_start_y + ( m_mouseover_y - m_drag_start_y );
			m_sprite_data.SetDataChanged();

			Invalidate();
		}

		private Timer			m_blink_timer;
		/// <summary>
		/// -1 means no anchor is selected; it blocks painting, blinking and dragging.
		/// </summary>
		private int				m_anchor_index = -1;
		private bool			m_blink = false;

		private bool			m_dragging = false;
		private int				m_drag_start_x;
		private int				m_drag_start_y;
		private int				m_anchor_start_x;
		private int				m_anchor_start_y;

		void AnchorEditor_BlinkUpdate( object sender, EventArgs e )
		{
			if ( m_frame_data == null || m_sprite_data == null )
			{
				return;
			}

			if ( m_anchor_index < 0 )
			{
				return;
			}

			m_blink = !m_blink;

			int x = m_sprite_data.SpriteSave.Anchors[ m_anchor_index ].DefaultX;
			int y = m_sprite_data.SpriteSave.Anchors[ m_anchor_index ].DefaultY;
			int mag = magnification;

			// Repaints only a 50 by 50 area around the anchor's screen point, which holds the
			// flashing 10 by 10 box, rather than the whole control.
			Rectangle rect = new Rectangle( -HScroll.Value + x * mag - 20, -VScroll.Value + y * mag - 20, 50, 50 );

			Invalidate( rect );
		}
	}
}
