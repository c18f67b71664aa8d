namespace Sprite
{
    partial class TextureListBoxElement
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            if (disposing)
            {
                m_selected_brush.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.textureName = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // textureName
            // 
            this.textureName.AutoSize = true;
            this.textureName.Location = new System.Drawing.Point(44, 9);
            this.textureName.Name = "textureName";
            this.textureName.Size = new System.Drawing.Size(71, 13);
            this.textureName.TabIndex = 0;
            this.textureName.Text = "TextureName";
            this.textureName.MouseClick += new System.Windows.Forms.MouseEventHandler(this.textureName_MouseClick);
            // 
            // TextureListBoxElement
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.textureName);
            this.Name = "TextureListBoxElement";
            this.Size = new System.Drawing.Size(200, 32);
            this.Click += new System.EventHandler(this.TextureListBoxElement_Click);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.TextureListBoxElement_Paint);
            this.MouseEnter += new System.EventHandler(this.TextureListBoxElement_MouseEnter);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label textureName;
    }
}
