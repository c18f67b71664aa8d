namespace Sprite {
	partial class FrameAnchorEditorContainer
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
			if ( disposing && ( components != null ) )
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
			this.anchorList = new System.Windows.Forms.ListBox();
			this.frameAnchorEditor = new Sprite.FrameAnchorEditor();
			this.SuspendLayout();
			// 
			// anchorList
			// 
			this.anchorList.FormattingEnabled = true;
			this.anchorList.ItemHeight = 16;
			this.anchorList.Location = new System.Drawing.Point( 3, 3 );
			this.anchorList.Name = "anchorList";
			this.anchorList.Size = new System.Drawing.Size( 158, 292 );
			this.anchorList.TabIndex = 0;
			this.anchorList.SelectedIndexChanged += new System.EventHandler( this.anchorList_SelectedIndexChanged );
			// 
			// frameAnchorEditor
			// 
			this.frameAnchorEditor.Location = new System.Drawing.Point( 168, 0 );
			this.frameAnchorEditor.Margin = new System.Windows.Forms.Padding( 4, 4, 4, 4 );
			this.frameAnchorEditor.Name = "frameAnchorEditor";
			this.frameAnchorEditor.Size = new System.Drawing.Size( 478, 295 );
			this.frameAnchorEditor.TabIndex = 1;
			// 
			// FrameAnchorEditorContainer
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF( 8F, 16F );
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add( this.frameAnchorEditor );
			this.Controls.Add( this.anchorList );
			this.Name = "FrameAnchorEditorContainer";
			this.Size = new System.Drawing.Size( 671, 308 );
			this.Resize += new System.EventHandler( this.FrameAnchorEditorContainer_Resize );
			this.ResumeLayout( false );
		}

		#endregion

		private System.Windows.Forms.ListBox anchorList;
		private FrameAnchorEditor frameAnchorEditor;
	}
}
