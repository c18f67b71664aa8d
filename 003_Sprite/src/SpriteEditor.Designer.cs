namespace Sprite
{
    partial class SpriteEditor
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.tabControl = new System.Windows.Forms.TabControl();
            this.imageFiles = new System.Windows.Forms.TabPage();
            this.importFrameViewControl = new ImportFrameViewControl();
            this.changeProperties = new System.Windows.Forms.Button();
            this.removeImage = new System.Windows.Forms.Button();
            this.addTexture = new System.Windows.Forms.Button();
            this.imageProperties = new System.Windows.Forms.GroupBox();
            this.showMarkup = new System.Windows.Forms.CheckBox();
            this.tileDimensions = new System.Windows.Forms.Label();
            this.frameCount = new System.Windows.Forms.Label();
            this.imageDimensions = new System.Windows.Forms.Label();
            this.textureList = new TextureList();
            this.animations = new System.Windows.Forms.TabPage();
            this.animEditorControl = new AnimEditorControl();
            this.addNewAnimation = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.animationCount = new System.Windows.Forms.Label();
            this.anchors = new System.Windows.Forms.TabPage();
            this.anchorEditorContainer = new AnchorEditorContainer();
            this.menuStrip = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.newToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.spriteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tileSheetToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.spriteToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.tileSheetToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.saveToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.reloadToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tabControl.SuspendLayout();
            this.imageFiles.SuspendLayout();
            this.imageProperties.SuspendLayout();
            this.animations.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.anchors.SuspendLayout();
            this.menuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl
            // 
            this.tabControl.Controls.Add(this.imageFiles);
            this.tabControl.Controls.Add(this.animations);
            this.tabControl.Controls.Add(this.anchors);
            this.tabControl.Location = new System.Drawing.Point(0, 27);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.Size = new System.Drawing.Size(832, 348);
            this.tabControl.TabIndex = 1;
            // 
            // imageFiles
            // 
            this.imageFiles.Controls.Add(this.importFrameViewControl);
            this.imageFiles.Controls.Add(this.changeProperties);
            this.imageFiles.Controls.Add(this.removeImage);
            this.imageFiles.Controls.Add(this.addTexture);
            this.imageFiles.Controls.Add(this.imageProperties);
            this.imageFiles.Controls.Add(this.textureList);
            this.imageFiles.Location = new System.Drawing.Point(4, 22);
            this.imageFiles.Name = "imageFiles";
            this.imageFiles.Size = new System.Drawing.Size(824, 322);
            this.imageFiles.TabIndex = 3;
            this.imageFiles.Text = "Image Files & Frames";
            this.imageFiles.UseVisualStyleBackColor = true;
            this.imageFiles.SizeChanged += new System.EventHandler(this.imageFiles_SizeChanged);
            // 
            // importFrameViewControl
            // 
            this.importFrameViewControl.Location = new System.Drawing.Point(226, 0);
            this.importFrameViewControl.Name = "importFrameViewControl";
            this.importFrameViewControl.Size = new System.Drawing.Size(150, 150);
            this.importFrameViewControl.TabIndex = 5;
            // 
            // changeProperties
            // 
            this.changeProperties.Location = new System.Drawing.Point(102, 119);
            this.changeProperties.Name = "changeProperties";
            this.changeProperties.Size = new System.Drawing.Size(118, 23);
            this.changeProperties.TabIndex = 4;
            this.changeProperties.Text = "Change Properties";
            this.changeProperties.UseVisualStyleBackColor = true;
            this.changeProperties.Click += new System.EventHandler(this.changeProperties_Click);
            // 
            // removeImage
            // 
            this.removeImage.Location = new System.Drawing.Point(102, 98);
            this.removeImage.Name = "removeImage";
            this.removeImage.Size = new System.Drawing.Size(118, 24);
            this.removeImage.TabIndex = 3;
            this.removeImage.Text = "Remove Image";
            this.removeImage.UseVisualStyleBackColor = true;
            this.removeImage.Click += new System.EventHandler(this.removeImage_Click);
            // 
            // addTexture
            // 
            this.addTexture.Location = new System.Drawing.Point(0, 98);
            this.addTexture.Name = "addTexture";
            this.addTexture.Size = new System.Drawing.Size(103, 44);
            this.addTexture.TabIndex = 2;
            this.addTexture.Text = "Add Image";
            this.addTexture.UseVisualStyleBackColor = true;
            this.addTexture.Click += new System.EventHandler(this.addTexture_Click);
            // 
            // imageProperties
            // 
            this.imageProperties.Controls.Add(this.showMarkup);
            this.imageProperties.Controls.Add(this.tileDimensions);
            this.imageProperties.Controls.Add(this.frameCount);
            this.imageProperties.Controls.Add(this.imageDimensions);
            this.imageProperties.Location = new System.Drawing.Point(0, 0);
            this.imageProperties.Name = "imageProperties";
            this.imageProperties.Size = new System.Drawing.Size(220, 97);
            this.imageProperties.TabIndex = 1;
            this.imageProperties.TabStop = false;
            this.imageProperties.Text = "Properties";
            // 
            // showMarkup
            // 
            this.showMarkup.AutoSize = true;
            this.showMarkup.Location = new System.Drawing.Point(122, 69);
            this.showMarkup.Name = "showMarkup";
            this.showMarkup.Size = new System.Drawing.Size(92, 17);
            this.showMarkup.TabIndex = 7;
            this.showMarkup.Text = "Show Markup";
            this.showMarkup.UseVisualStyleBackColor = true;
            this.showMarkup.CheckedChanged += new System.EventHandler(this.showMarkup_CheckedChanged);
            // 
            // tileDimensions
            // 
            this.tileDimensions.AutoSize = true;
            this.tileDimensions.Location = new System.Drawing.Point(12, 45);
            this.tileDimensions.Name = "tileDimensions";
            this.tileDimensions.Size = new System.Drawing.Size(83, 13);
            this.tileDimensions.TabIndex = 1;
            this.tileDimensions.Text = "TiileDimensions:";
            // 
            // frameCount
            // 
            this.frameCount.AutoSize = true;
            this.frameCount.Location = new System.Drawing.Point(12, 69);
            this.frameCount.Name = "frameCount";
            this.frameCount.Size = new System.Drawing.Size(70, 13);
            this.frameCount.TabIndex = 6;
            this.frameCount.Text = "Frame Count:";
            // 
            // imageDimensions
            // 
            this.imageDimensions.AutoSize = true;
            this.imageDimensions.Location = new System.Drawing.Point(12, 21);
            this.imageDimensions.Name = "imageDimensions";
            this.imageDimensions.Size = new System.Drawing.Size(96, 13);
            this.imageDimensions.TabIndex = 0;
            this.imageDimensions.Text = "Image Dimensions:";
            // 
            // textureList
            // 
            this.textureList.Location = new System.Drawing.Point(0, 144);
            this.textureList.Name = "textureList";
            this.textureList.Size = new System.Drawing.Size(220, 182);
            this.textureList.TabIndex = 0;
            // 
            // animations
            // 
            this.animations.Controls.Add(this.animEditorControl);
            this.animations.Controls.Add(this.addNewAnimation);
            this.animations.Controls.Add(this.groupBox1);
            this.animations.Location = new System.Drawing.Point(4, 22);
            this.animations.Name = "animations";
            this.animations.Size = new System.Drawing.Size(824, 322);
            this.animations.TabIndex = 2;
            this.animations.Text = "Animations";
            this.animations.UseVisualStyleBackColor = true;
            this.animations.SizeChanged += new System.EventHandler(this.animations_SizeChanged);
            // 
            // animEditorControl
            // 
            this.animEditorControl.AutoScroll = true;
            this.animEditorControl.Location = new System.Drawing.Point(226, 1);
            this.animEditorControl.Name = "animEditorControl";
            this.animEditorControl.Size = new System.Drawing.Size(595, 318);
            this.animEditorControl.TabIndex = 4;
            // 
            // addNewAnimation
            // 
            this.addNewAnimation.Location = new System.Drawing.Point(2, 96);
            this.addNewAnimation.Name = "addNewAnimation";
            this.addNewAnimation.Size = new System.Drawing.Size(217, 37);
            this.addNewAnimation.TabIndex = 3;
            this.addNewAnimation.Text = "Add New Animation";
            this.addNewAnimation.UseVisualStyleBackColor = true;
            this.addNewAnimation.Click += new System.EventHandler(this.addNewAnimation_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.animationCount);
            this.groupBox1.Location = new System.Drawing.Point(0, 0);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(220, 97);
            this.groupBox1.TabIndex = 2;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Properties";
            // 
            // animationCount
            // 
            this.animationCount.AutoSize = true;
            this.animationCount.Location = new System.Drawing.Point(12, 21);
            this.animationCount.Name = "animationCount";
            this.animationCount.Size = new System.Drawing.Size(87, 13);
            this.animationCount.TabIndex = 0;
            this.animationCount.Text = "Animation Count:";
            // 
            // anchors
            // 
            this.anchors.Controls.Add(this.anchorEditorContainer);
            this.anchors.Location = new System.Drawing.Point(4, 22);
            this.anchors.Name = "anchors";
            this.anchors.Size = new System.Drawing.Size(824, 322);
            this.anchors.TabIndex = 4;
            this.anchors.Text = "Anchors";
            this.anchors.UseVisualStyleBackColor = true;
            this.anchors.SizeChanged += new System.EventHandler(this.anchors_SizeChanged);
            // 
            // anchorEditorContainer
            // 
            this.anchorEditorContainer.Location = new System.Drawing.Point(0, 0);
            this.anchorEditorContainer.Name = "anchorEditorContainer";
            this.anchorEditorContainer.Size = new System.Drawing.Size(762, 316);
            this.anchorEditorContainer.TabIndex = 0;
            // 
            // menuStrip
            // 
            this.menuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem});
            this.menuStrip.Location = new System.Drawing.Point(0, 0);
            this.menuStrip.Name = "menuStrip";
            this.menuStrip.Size = new System.Drawing.Size(881, 24);
            this.menuStrip.TabIndex = 2;
            this.menuStrip.Text = "menuStrip";
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.newToolStripMenuItem,
            this.openToolStripMenuItem,
            this.saveToolStripMenuItem,
            this.reloadToolStripMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Size = new System.Drawing.Size(37, 20);
            this.fileToolStripMenuItem.Text = "&File";
            // 
            // newToolStripMenuItem
            // 
            this.newToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.spriteToolStripMenuItem,
            this.tileSheetToolStripMenuItem});
            this.newToolStripMenuItem.Name = "newToolStripMenuItem";
            this.newToolStripMenuItem.Size = new System.Drawing.Size(110, 22);
            this.newToolStripMenuItem.Text = "&New";
            // 
            // spriteToolStripMenuItem
            // 
            this.spriteToolStripMenuItem.Name = "spriteToolStripMenuItem";
            this.spriteToolStripMenuItem.Size = new System.Drawing.Size(125, 22);
            this.spriteToolStripMenuItem.Text = "Sprite";
            this.spriteToolStripMenuItem.Click += new System.EventHandler(this.newSpriteToolStripMenuItem_Click);
            // 
            // tileSheetToolStripMenuItem
            // 
            this.tileSheetToolStripMenuItem.Name = "tileSheetToolStripMenuItem";
            this.tileSheetToolStripMenuItem.Size = new System.Drawing.Size(125, 22);
            this.tileSheetToolStripMenuItem.Text = "Tile Sheet";
            this.tileSheetToolStripMenuItem.Click += new System.EventHandler(this.newTileSheetToolStripMenuItem_Click);
            // 
            // openToolStripMenuItem
            // 
            this.openToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.spriteToolStripMenuItem1,
            this.tileSheetToolStripMenuItem1});
            this.openToolStripMenuItem.Name = "openToolStripMenuItem";
            this.openToolStripMenuItem.Size = new System.Drawing.Size(110, 22);
            this.openToolStripMenuItem.Text = "&Open";
            // 
            // spriteToolStripMenuItem1
            // 
            this.spriteToolStripMenuItem1.Name = "spriteToolStripMenuItem1";
            this.spriteToolStripMenuItem1.Size = new System.Drawing.Size(125, 22);
            this.spriteToolStripMenuItem1.Text = "Sprite";
            this.spriteToolStripMenuItem1.Click += new System.EventHandler(this.openSpriteToolStripMenuItem_Click);
            // 
            // tileSheetToolStripMenuItem1
            // 
            this.tileSheetToolStripMenuItem1.Name = "tileSheetToolStripMenuItem1";
            this.tileSheetToolStripMenuItem1.Size = new System.Drawing.Size(125, 22);
            this.tileSheetToolStripMenuItem1.Text = "Tile Sheet";
            this.tileSheetToolStripMenuItem1.Click += new System.EventHandler(this.openTileSheetToolStripMenuItem_Click);
            // 
            // saveToolStripMenuItem
            // 
            this.saveToolStripMenuItem.Name = "saveToolStripMenuItem";
            this.saveToolStripMenuItem.Size = new System.Drawing.Size(110, 22);
            this.saveToolStripMenuItem.Text = "&Save";
            this.saveToolStripMenuItem.Click += new System.EventHandler(this.saveToolStripMenuItem_Click);
            // 
            // reloadToolStripMenuItem
            // 
            this.reloadToolStripMenuItem.Name = "reloadToolStripMenuItem";
            this.reloadToolStripMenuItem.Size = new System.Drawing.Size(110, 22);
            this.reloadToolStripMenuItem.Text = "&Reload";
            this.reloadToolStripMenuItem.Click += new System.EventHandler(this.reloadToolStripMenuItem_Click);
            // 
            // SpriteEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(881, 386);
            this.Controls.Add(this.tabControl);
            this.Controls.Add(this.menuStrip);
            this.MainMenuStrip = this.menuStrip;
            this.Name = "SpriteEditor";
            this.Text = "Sprite Editor";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SpriteEditor_FormClosing);
            this.Load += new System.EventHandler(this.SpriteEditor_Load);
            this.SizeChanged += new System.EventHandler(this.SpriteEditor_SizeChanged);
            this.tabControl.ResumeLayout(false);
            this.imageFiles.ResumeLayout(false);
            this.imageProperties.ResumeLayout(false);
            this.imageProperties.PerformLayout();
            this.animations.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.anchors.ResumeLayout(false);
            this.menuStrip.ResumeLayout(false);
            this.menuStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TabControl tabControl;
        private System.Windows.Forms.MenuStrip menuStrip;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem newToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem openToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem saveToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem reloadToolStripMenuItem;
        private System.Windows.Forms.TabPage imageFiles;
        private TextureList textureList;
        private System.Windows.Forms.GroupBox imageProperties;
        private System.Windows.Forms.Button changeProperties;
        private System.Windows.Forms.Button removeImage;
        private System.Windows.Forms.Button addTexture;
        private System.Windows.Forms.Label tileDimensions;
        private System.Windows.Forms.Label imageDimensions;
        private ImportFrameViewControl importFrameViewControl;
        private System.Windows.Forms.CheckBox showMarkup;
        private System.Windows.Forms.Label frameCount;
        private System.Windows.Forms.TabPage animations;
        private System.Windows.Forms.Button addNewAnimation;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label animationCount;
        private AnimEditorControl animEditorControl;
        private System.Windows.Forms.ToolStripMenuItem spriteToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem tileSheetToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem spriteToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem tileSheetToolStripMenuItem1;
        private System.Windows.Forms.TabPage anchors;
        private AnchorEditorContainer anchorEditorContainer;
    }
}
