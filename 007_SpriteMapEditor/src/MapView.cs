using System;
using System.Linq;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;
using SpriteGame;

namespace SpriteMapEditor
{
	public partial class MapView : DockContent
	{
		public MapView()
		{
			InitializeComponent();
		}
		
		public void SetMapBuilder(MapBuilder map_builder, DataSelector data_selector)
		{
			m_map_builder = map_builder;
			mapViewControl.SetMapBuilder(map_builder, data_selector);
		}

		// Handle the Load event, initialise the scrollbars and get things ready to rumble.
		private void MapView_Load(object sender, EventArgs e)
		{
			// Both ranges span MapSize either side of the origin, scaled by the zoom, so the view
			// can scroll equally far in every direction before any map extents are known.
			vScrollBar.Minimum = (-MapSize) * mapViewControl.Magnification;
			vScrollBar.Maximum = (MapSize) * mapViewControl.Magnification;
			vScrollBar.Value = 0;
			hScrollBar.Minimum = (-MapSize) * mapViewControl.Magnification;
			hScrollBar.Maximum = (MapSize) * mapViewControl.Magnification;
			hScrollBar.Value = 0;

			stop.Enabled = false;
			pause.Enabled = false;
			playFromCenterOfScreenToolStripMenuItem.Checked = true;
			keepScreenPositionToolStripMenuItem.Checked = true;
			// The wheel is hooked on the inner control because that is the one that takes focus,
			// so wheel events reach it rather than this window.
			mapViewControl.MouseWheel += new MouseEventHandler(MapView_MouseWheel);

			hideOverlayToolStripMenuItem.Checked = true;
			showCollisionToolStripMenuItem.Checked = false;
		}

		// Handle SizeChanged event. It's here that we move the scrollbars around.
		private void MapView_SizeChanged(object sender, EventArgs e)
		{
			// if we're minimised, leave.
			if (ClientRectangle.Width == 0 && ClientRectangle.Height == 0)
				return;

			// reposition the Window
			this.mapViewControl.Left = 0;
			this.mapViewControl.Top = 0;
			// The map control fills the client area minus the strip taken by each scrollbar, so
			// the bars never overlap the drawn map.
			this.mapViewControl.Width = ClientRectangle.Width - vScrollBar.Width;
			this.mapViewControl.Height = ClientRectangle.Height - hScrollBar.Height;

			// determine the scrollbar positions.
			vScrollBar.Left = ClientRectangle.Width - vScrollBar.Width;
			vScrollBar.Top = 0;
			vScrollBar.Height = ClientRectangle.Height - hScrollBar.Height;
			// Each bar's page size is the map control's extent along that bar.
			vScrollBar.LargeChange = ClientRectangle.Height - hScrollBar.Height;

			hScrollBar.Top = ClientRectangle.Height - hScrollBar.Height;
			hScrollBar.Left = 0;
			hScrollBar.Width = ClientRectangle.Width - vScrollBar.Width;
			hScrollBar.LargeChange = ClientRectangle.Width - vScrollBar.Width;
		}

		// handle mouse wheel events by adjusting the vertical scrollbar
		private void MapView_MouseWheel(object sender, MouseEventArgs e)
		{
			int n = vScrollBar.Value - e.Delta;
			// A scrollbar can only reach Maximum - LargeChange + 1 by dragging, so the wheel is
			// clamped to a similar top limit; e.g. Maximum 8192, client height 600 and a visible
			// 17 pixel bar give at most 7610.
			n = System.Math.Min(n, vScrollBar.Maximum - ClientRectangle.Height + 1 + (hScrollBar.Visible? hScrollBar.Height : 0));
			// A wheel delta is 120 per notch, so one notch moves the view 120 pixels, and this
			// clamp stops it going above the top of the range.
			n = System.Math.Max(n, vScrollBar.Minimum);
			vScrollBar.Value = n;
			mapViewControl.CameraY = vScrollBar.Value;
			// The mouse move handler is replayed so anything tracking the cursor's map position
			// follows the scrolled view.
			mapViewControl.MapViewControl_MouseMove(sender, e);
		}

		// Handle vertical scrollbar scroll events
		private void vScrollBar_Scroll(object sender, ScrollEventArgs e)
		{
			mapViewControl.CameraY = vScrollBar.Value;
			mapViewControl.Invalidate();
		}

		// Handle horizontal scrollbar scroll events
		private void hScrollBar_Scroll(object sender, ScrollEventArgs e)
		{
			mapViewControl.CameraX = hScrollBar.Value;
			mapViewControl.Invalidate();
		}

		private void play_Click(object sender, EventArgs e)
		{
			// sent when the PLAY button is clicked (it's a tri-state toggle)
			if (play.Checked)
			{
				stop.Enabled = true;
				pause.Enabled = true;
				pause.Checked = false;
				mapViewControl.Play();
				mapViewControl.Focus();
			}
			else
			{
				// Unchecking play through the check-on-click toggle is treated the same as
				// pressing stop.
				stop_Click(null, null);
			}
		}

		private void stop_Click(object sender, EventArgs e)
		{
			// sent when the STOP button is clicked (or the STOP menu item)
			stop.Enabled = false;
			pause.Enabled = false;
			play.Checked = false;
			pause.Checked = false;

			mapViewControl.Stop();
			if (keepScreenPositionToolStripMenuItem.Checked)
			{
				// Keep-screen-position copies the camera where play left it back into the
				// scrollbars, clamped because setting a scrollbar Value outside Minimum..Maximum
				// throws.
				vScrollBar.Value = System.Math.Max(System.Math.Min(mapViewControl.CameraY, vScrollBar.Maximum), vScrollBar.Minimum);
				hScrollBar.Value = System.Math.Max(System.Math.Min(mapViewControl.CameraX, hScrollBar.Maximum), hScrollBar.Minimum);
			}
			// In every case the camera is then set from the scrollbars, so with return-after-play
			// it goes back to where the bars were before play.
			mapViewControl.CameraY = vScrollBar.Value;
			mapViewControl.CameraX = hScrollBar.Value;
		}

		private void pause_Click(object sender, EventArgs e)
		{
			// sent when the PAUSE button is clicked.
			mapViewControl.Pause();
		}

		private void playFromCenterOfScreenToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// Sent when the CENTRE OF SCREEN menu item is clicked
			playFromCenterOfScreenToolStripMenuItem.Checked = true;
			playFromStartPointToolStripMenuItem.Checked = false;

			mapViewControl.SpawnAtStart = false;
		}

		private void playFromStartPointToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// Sent when the START POINT menu item is clicked
			playFromStartPointToolStripMenuItem.Checked = true;
			playFromCenterOfScreenToolStripMenuItem.Checked = false;

			mapViewControl.SpawnAtStart = true;
		}

		private void letterbox_Click(object sender, EventArgs e)
		{
			// sent when the LETTERBOX button is clicked.
			letterbox.Checked = !letterbox.Checked;
			mapViewControl.Letterbox = letterbox.Checked;
		}

		private void returnAfterPlayToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// sent when the menu items is clicked
			returnAfterPlayToolStripMenuItem.Checked = true;
			keepScreenPositionToolStripMenuItem.Checked = false;
		}

		private void keepScreenPositionToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// sent when the menu items is clicked
			returnAfterPlayToolStripMenuItem.Checked = false;
			keepScreenPositionToolStripMenuItem.Checked = true;
		}

		private void zoomIn_Click(object sender, EventArgs e)
		{
			// sent when the zoom in menu or button is clicked
			mapViewControl.SaveViewCenter();
			mapViewControl.Magnification = mapViewControl.Magnification +1;
			mapViewControl.RestoreViewCenter();
		}

		private void zoomOut_Click(object sender, EventArgs e)
		{
			// sent when the zoom out menu or button is clicked
			if (mapViewControl.Magnification > 1)
			{
				mapViewControl.SaveViewCenter();
				mapViewControl.Magnification = mapViewControl.Magnification - 1;
				mapViewControl.RestoreViewCenter();
			}
		}

		private void hideOverlayToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// sent when the menu item is clicked
			hideOverlayToolStripMenuItem.Checked = true;
			showCollisionToolStripMenuItem.Checked = false;
			showMoveBoxesToolStripMenuItem.Checked = false;
			mapViewControl.Overlay = OverlayType.NoOverlay;
		}

		private void showCollisionToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// sent when the menu item is clicked
			hideOverlayToolStripMenuItem.Checked = false;
			showCollisionToolStripMenuItem.Checked = true;
			showMoveBoxesToolStripMenuItem.Checked = false;
			mapViewControl.Overlay = OverlayType.ShowCollision;
		}

		private void showMoveBoxesToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// sent when the menu item is clicked
			hideOverlayToolStripMenuItem.Checked = false;
			showCollisionToolStripMenuItem.Checked = false;
			showMoveBoxesToolStripMenuItem.Checked = true;
			mapViewControl.Overlay = OverlayType.ShowMoveBoxes;
		}

		// update the overlay menu to match the control
		public void UpdateOverlayMenu()
		{
			hideOverlayToolStripMenuItem.Checked = false;
			showCollisionToolStripMenuItem.Checked = false;
			showMoveBoxesToolStripMenuItem.Checked = false;
			// Any other overlay value leaves all three items unchecked.
			switch (mapViewControl.Overlay)
			{
				case OverlayType.ShowCollision:
					showCollisionToolStripMenuItem.Checked = true;
					break;
				case OverlayType.ShowMoveBoxes:
					showMoveBoxesToolStripMenuItem.Checked = true;
					break;
				case OverlayType.NoOverlay:
					hideOverlayToolStripMenuItem.Checked = true; 
					break;
			}
		}

		// called to update the scrollbar ranges when we resize a map.
		public void UpdateExtents()
		{
			// The ranges reach MapSize beyond the map's own bounds on every side, in pixels at the
			// current zoom; e.g. MinX 0, MaxX 2000 and zoom 2 give -8192..12192.
			hScrollBar.Minimum = (m_map_builder.MinX - MapSize) * mapViewControl.Magnification;
			hScrollBar.Maximum = (m_map_builder.MaxX + MapSize) * mapViewControl.Magnification;
			vScrollBar.Minimum = (m_map_builder.MinY - MapSize) * mapViewControl.Magnification;
			vScrollBar.Maximum = (m_map_builder.MaxY + MapSize) * mapViewControl.Magnification;
		}

		// called to update the scrollbars to fit new values
		public void UpdateScrolls(int cx, int cy)
		{
			// Values are clamped because assigning a Value outside the bar's range throws.
			hScrollBar.Value = System.Math.Max(System.Math.Min(cx, hScrollBar.Maximum), hScrollBar.Minimum);
			vScrollBar.Value = System.Math.Max(System.Math.Min(cy, vScrollBar.Maximum), vScrollBar.Minimum);
		}

		// this tells the scrollbar how much of the map to show (i.e. the size of the scrollbutton), but not the actual range of the map itself.
		const int MapSize = 1024 * 4;

		MapBuilder m_map_builder;


		// Clean up any resources being used.
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
