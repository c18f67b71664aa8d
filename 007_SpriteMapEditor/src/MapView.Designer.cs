namespace SpriteMapEditor
{
	partial class MapView
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MapView));
			this.vScrollBar = new System.Windows.Forms.VScrollBar();
			this.hScrollBar = new System.Windows.Forms.HScrollBar();
			this.play = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.stop = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.pause = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripDropDownButton1 = new System.Windows.Forms.ToolStripDropDownButton();
			this.playFromCenterOfScreenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.playFromStartPointToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
			this.returnAfterPlayToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.keepScreenPositionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.letterbox = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
			this.zoomIn = new System.Windows.Forms.ToolStripButton();
			this.zoomOut = new System.Windows.Forms.ToolStripButton();
			this.toolStrip = new System.Windows.Forms.ToolStrip();
			this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripDropDownButton2 = new System.Windows.Forms.ToolStripDropDownButton();
			this.hideOverlayToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.showCollisionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.mapViewControl = new SpriteMapEditor.MapViewControl();
			this.showMoveBoxesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStrip.SuspendLayout();
			this.SuspendLayout();
			// 
			// vScrollBar
			// 
			this.vScrollBar.Location = new System.Drawing.Point(229, 9);
			this.vScrollBar.Name = "vScrollBar";
			this.vScrollBar.Size = new System.Drawing.Size(17, 211);
			this.vScrollBar.TabIndex = 1;
			this.vScrollBar.Scroll += new System.Windows.Forms.ScrollEventHandler(this.vScrollBar_Scroll);
			// 
			// hScrollBar
			// 
			this.hScrollBar.Location = new System.Drawing.Point(7, 207);
			this.hScrollBar.Name = "hScrollBar";
			this.hScrollBar.Size = new System.Drawing.Size(206, 17);
			this.hScrollBar.TabIndex = 2;
			this.hScrollBar.Scroll += new System.Windows.Forms.ScrollEventHandler(this.hScrollBar_Scroll);
			// 
			// play
			// 
			this.play.CheckOnClick = true;
			this.play.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.play.Image = global::SpriteMapEditor.Properties.Resources.Play;
			this.play.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.play.Name = "play";
			this.play.Size = new System.Drawing.Size(24, 24);
			this.play.Text = "Play";
			this.play.Click += new System.EventHandler(this.play_Click);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(6, 27);
			// 
			// stop
			// 
			this.stop.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.stop.Image = global::SpriteMapEditor.Properties.Resources.Stop;
			this.stop.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.stop.Name = "stop";
			this.stop.Size = new System.Drawing.Size(24, 24);
			this.stop.Text = "Stop";
			this.stop.Click += new System.EventHandler(this.stop_Click);
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			this.toolStripSeparator2.Size = new System.Drawing.Size(6, 27);
			// 
			// pause
			// 
			this.pause.CheckOnClick = true;
			this.pause.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.pause.Image = global::SpriteMapEditor.Properties.Resources.Pause;
			this.pause.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.pause.Name = "pause";
			this.pause.Size = new System.Drawing.Size(24, 24);
			this.pause.Text = "Pause";
			this.pause.Click += new System.EventHandler(this.pause_Click);
			// 
			// toolStripSeparator3
			// 
			this.toolStripSeparator3.Name = "toolStripSeparator3";
			this.toolStripSeparator3.Size = new System.Drawing.Size(6, 27);
			// 
			// toolStripDropDownButton1
			// 
			this.toolStripDropDownButton1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripDropDownButton1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.playFromCenterOfScreenToolStripMenuItem,
            this.playFromStartPointToolStripMenuItem,
            this.toolStripSeparator4,
            this.returnAfterPlayToolStripMenuItem,
            this.keepScreenPositionToolStripMenuItem});
			this.toolStripDropDownButton1.Image = ((System.Drawing.Image)(resources.GetObject("toolStripDropDownButton1.Image")));
			this.toolStripDropDownButton1.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripDropDownButton1.Name = "toolStripDropDownButton1";
			this.toolStripDropDownButton1.Size = new System.Drawing.Size(33, 24);
			this.toolStripDropDownButton1.Text = "Home";
			// 
			// playFromCenterOfScreenToolStripMenuItem
			// 
			this.playFromCenterOfScreenToolStripMenuItem.Name = "playFromCenterOfScreenToolStripMenuItem";
			this.playFromCenterOfScreenToolStripMenuItem.Size = new System.Drawing.Size(219, 22);
			this.playFromCenterOfScreenToolStripMenuItem.Text = "Play From Center Of Screen";
			this.playFromCenterOfScreenToolStripMenuItem.Click += new System.EventHandler(this.playFromCenterOfScreenToolStripMenuItem_Click);
			// 
			// playFromStartPointToolStripMenuItem
			// 
			this.playFromStartPointToolStripMenuItem.Name = "playFromStartPointToolStripMenuItem";
			this.playFromStartPointToolStripMenuItem.Size = new System.Drawing.Size(219, 22);
			this.playFromStartPointToolStripMenuItem.Text = "Play From Start Point";
			this.playFromStartPointToolStripMenuItem.Click += new System.EventHandler(this.playFromStartPointToolStripMenuItem_Click);
			// 
			// toolStripSeparator4
			// 
			this.toolStripSeparator4.Name = "toolStripSeparator4";
			this.toolStripSeparator4.Size = new System.Drawing.Size(216, 6);
			// 
			// returnAfterPlayToolStripMenuItem
			// 
			this.returnAfterPlayToolStripMenuItem.Name = "returnAfterPlayToolStripMenuItem";
			this.returnAfterPlayToolStripMenuItem.Size = new System.Drawing.Size(219, 22);
			this.returnAfterPlayToolStripMenuItem.Text = "Return After Play";
			this.returnAfterPlayToolStripMenuItem.Click += new System.EventHandler(this.returnAfterPlayToolStripMenuItem_Click);
			// 
			// keepScreenPositionToolStripMenuItem
			// 
			this.keepScreenPositionToolStripMenuItem.Name = "keepScreenPositionToolStripMenuItem";
			this.keepScreenPositionToolStripMenuItem.Size = new System.Drawing.Size(219, 22);
			this.keepScreenPositionToolStripMenuItem.Text = "Keep Screen Position";
			this.keepScreenPositionToolStripMenuItem.Click += new System.EventHandler(this.keepScreenPositionToolStripMenuItem_Click);
			// 
			// letterbox
			// 
			this.letterbox.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.letterbox.Image = global::SpriteMapEditor.Properties.Resources.Letterbox;
			this.letterbox.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.letterbox.Name = "letterbox";
			this.letterbox.Size = new System.Drawing.Size(24, 24);
			this.letterbox.Text = "Letterbox";
			this.letterbox.Click += new System.EventHandler(this.letterbox_Click);
			// 
			// toolStripSeparator5
			// 
			this.toolStripSeparator5.Name = "toolStripSeparator5";
			this.toolStripSeparator5.Size = new System.Drawing.Size(6, 27);
			// 
			// zoomIn
			// 
			this.zoomIn.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.zoomIn.Image = global::SpriteMapEditor.Properties.Resources.ZoomIn;
			this.zoomIn.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.zoomIn.Name = "zoomIn";
			this.zoomIn.Size = new System.Drawing.Size(24, 24);
			this.zoomIn.Text = "Zoom In";
			this.zoomIn.Click += new System.EventHandler(this.zoomIn_Click);
			// 
			// zoomOut
			// 
			this.zoomOut.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.zoomOut.Image = global::SpriteMapEditor.Properties.Resources.ZoomOut;
			this.zoomOut.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.zoomOut.Name = "zoomOut";
			this.zoomOut.Size = new System.Drawing.Size(24, 24);
			this.zoomOut.Text = "Zoom Out";
			this.zoomOut.Click += new System.EventHandler(this.zoomOut_Click);
			// 
			// toolStrip
			// 
			this.toolStrip.ImageScalingSize = new System.Drawing.Size(20, 20);
			this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.play,
            this.toolStripSeparator1,
            this.stop,
            this.toolStripSeparator2,
            this.pause,
            this.toolStripSeparator3,
            this.toolStripDropDownButton1,
            this.letterbox,
            this.toolStripSeparator5,
            this.zoomIn,
            this.zoomOut,
            this.toolStripSeparator6,
            this.toolStripDropDownButton2});
			this.toolStrip.Location = new System.Drawing.Point(0, 0);
			this.toolStrip.Name = "toolStrip";
			this.toolStrip.Size = new System.Drawing.Size(437, 27);
			this.toolStrip.TabIndex = 3;
			this.toolStrip.Text = "toolStrip";
			// 
			// toolStripSeparator6
			// 
			this.toolStripSeparator6.Name = "toolStripSeparator6";
			this.toolStripSeparator6.Size = new System.Drawing.Size(6, 27);
			// 
			// toolStripDropDownButton2
			// 
			this.toolStripDropDownButton2.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.toolStripDropDownButton2.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.hideOverlayToolStripMenuItem,
            this.showCollisionToolStripMenuItem,
            this.showMoveBoxesToolStripMenuItem});
			this.toolStripDropDownButton2.Image = ((System.Drawing.Image)(resources.GetObject("toolStripDropDownButton2.Image")));
			this.toolStripDropDownButton2.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripDropDownButton2.Name = "toolStripDropDownButton2";
			this.toolStripDropDownButton2.Size = new System.Drawing.Size(60, 24);
			this.toolStripDropDownButton2.Text = "Overlay";
			// 
			// hideOverlayToolStripMenuItem
			// 
			this.hideOverlayToolStripMenuItem.Name = "hideOverlayToolStripMenuItem";
			this.hideOverlayToolStripMenuItem.Size = new System.Drawing.Size(169, 22);
			this.hideOverlayToolStripMenuItem.Text = "Hide Overlay";
			this.hideOverlayToolStripMenuItem.Click += new System.EventHandler(this.hideOverlayToolStripMenuItem_Click);
			// 
			// showCollisionToolStripMenuItem
			// 
			this.showCollisionToolStripMenuItem.Name = "showCollisionToolStripMenuItem";
			this.showCollisionToolStripMenuItem.Size = new System.Drawing.Size(169, 22);
			this.showCollisionToolStripMenuItem.Text = "Show Collision";
			this.showCollisionToolStripMenuItem.Click += new System.EventHandler(this.showCollisionToolStripMenuItem_Click);
			// 
			// mapViewControl
			// 
			this.mapViewControl.CameraX = 0;
			this.mapViewControl.CameraY = 0;
			this.mapViewControl.Letterbox = false;
			this.mapViewControl.Location = new System.Drawing.Point(10, 22);
			this.mapViewControl.Magnification = 0;
			this.mapViewControl.Name = "mapViewControl";
			this.mapViewControl.Overlay = SpriteMapEditor.OverlayType.NoOverlay;
			this.mapViewControl.Size = new System.Drawing.Size(195, 171);
			this.mapViewControl.SpawnAtStart = false;
			this.mapViewControl.TabIndex = 0;
			// 
			// showMoveBoxesToolStripMenuItem
			// 
			this.showMoveBoxesToolStripMenuItem.Name = "showMoveBoxesToolStripMenuItem";
			this.showMoveBoxesToolStripMenuItem.Size = new System.Drawing.Size(169, 22);
			this.showMoveBoxesToolStripMenuItem.Text = "Show Move Boxes";
			this.showMoveBoxesToolStripMenuItem.Click += new System.EventHandler(this.showMoveBoxesToolStripMenuItem_Click);
			// 
			// MapView
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(437, 227);
			this.Controls.Add(this.toolStrip);
			this.Controls.Add(this.hScrollBar);
			this.Controls.Add(this.vScrollBar);
			this.Controls.Add(this.mapViewControl);
			this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Margin = new System.Windows.Forms.Padding(2);
			this.Name = "MapView";
			this.Text = "MapView";
			this.Load += new System.EventHandler(this.MapView_Load);
			this.SizeChanged += new System.EventHandler(this.MapView_SizeChanged);
			this.toolStrip.ResumeLayout(false);
			this.toolStrip.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		private SpriteMapEditor.MapViewControl mapViewControl;
		private System.Windows.Forms.VScrollBar vScrollBar;
		private System.Windows.Forms.HScrollBar hScrollBar;
		private System.Windows.Forms.ToolStripButton play;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.ToolStripButton stop;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
		private System.Windows.Forms.ToolStripButton pause;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
		private System.Windows.Forms.ToolStripDropDownButton toolStripDropDownButton1;
		private System.Windows.Forms.ToolStripMenuItem playFromCenterOfScreenToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem playFromStartPointToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
		private System.Windows.Forms.ToolStripMenuItem returnAfterPlayToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem keepScreenPositionToolStripMenuItem;
		private System.Windows.Forms.ToolStripButton letterbox;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
		private System.Windows.Forms.ToolStripButton zoomIn;
		private System.Windows.Forms.ToolStripButton zoomOut;
		private System.Windows.Forms.ToolStrip toolStrip;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator6;
		private System.Windows.Forms.ToolStripDropDownButton toolStripDropDownButton2;
		private System.Windows.Forms.ToolStripMenuItem hideOverlayToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem showCollisionToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem showMoveBoxesToolStripMenuItem;

	}
}
