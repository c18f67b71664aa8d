namespace Sprite
{
	partial class AnchorEditor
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
			this.SuspendLayout();
			// 
			// AnchorEditor
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF( 8F, 16F );
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.DoubleBuffered = true;
			this.Margin = new System.Windows.Forms.Padding( 5, 5, 5, 5 );
			this.Name = "AnchorEditor";
			this.Paint += new System.Windows.Forms.PaintEventHandler( this.AnchorEditor_Paint );
			this.MouseDown += new System.Windows.Forms.MouseEventHandler( this.AnchorEditor_MouseDown );
			this.MouseMove += new System.Windows.Forms.MouseEventHandler( this.AnchorEditor_MouseMove );
			this.MouseUp += new System.Windows.Forms.MouseEventHandler( this.AnchorEditor_MouseUp );
			this.ResumeLayout( false );
		}

		#endregion
	}
}
