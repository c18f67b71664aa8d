namespace SpriteToolsShared
{
    partial class TileSelectorBase
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose( bool disposing )
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.vScrollBar = new System.Windows.Forms.VScrollBar();
            this.SuspendLayout();
            // 
            // vScrollBar
            // 
            this.vScrollBar.Location = new System.Drawing.Point(481, 0);
            this.vScrollBar.Name = "vScrollBar";
            this.vScrollBar.Size = new System.Drawing.Size(17, 150);
            this.vScrollBar.TabIndex = 0;
            this.vScrollBar.Scroll += new System.Windows.Forms.ScrollEventHandler(this.vScrollBar_Scroll);
            // 
            // TileSelectorBase
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.vScrollBar);
            this.DoubleBuffered = true;
            this.Name = "TileSelectorBase";
            this.Size = new System.Drawing.Size(498, 153);
            this.Load += new System.EventHandler(this.TileSelectorBase_Load);
            this.SizeChanged += new System.EventHandler(this.TileSelectorBase_SizeChanged);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.TileSelectorBase_Paint);
            this.MouseClick += new System.Windows.Forms.MouseEventHandler(this.TileSelectorBase_MouseClick);
            this.MouseLeave += new System.EventHandler(this.TileSelectorBase_MouseLeave);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.TileSelectorBase_MouseMove);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.VScrollBar vScrollBar;
    }
}
