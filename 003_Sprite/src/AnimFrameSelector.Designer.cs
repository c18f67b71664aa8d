using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Sprite
{
    partial class AnimFrameSelector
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
			if(disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.ok = new System.Windows.Forms.Button();
            this.animFrameSelectorControl = new Sprite.AnimFrameSelectorControl();
            this.SuspendLayout();
            // 
            // ok
            // 
            this.ok.Location = new System.Drawing.Point(612, 316);
            this.ok.Name = "ok";
            this.ok.Size = new System.Drawing.Size(104, 31);
            this.ok.TabIndex = 1;
            this.ok.Text = "Ok";
            this.ok.UseVisualStyleBackColor = true;
            this.ok.Click += new System.EventHandler(this.ok_Click);
            // 
            // animFrameSelectorControl
            // 
            this.animFrameSelectorControl.Location = new System.Drawing.Point(0, 0);
            this.animFrameSelectorControl.Name = "animFrameSelectorControl";
            this.animFrameSelectorControl.Size = new System.Drawing.Size(150, 150);
            this.animFrameSelectorControl.TabIndex = 0;
            // 
            // AnimFrameSelector
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(716, 348);
            this.Controls.Add(this.ok);
            this.Controls.Add(this.animFrameSelectorControl);
            this.Name = "AnimFrameSelector";
            this.Text = "AnimFrameSelector";
            this.Load += new System.EventHandler(this.AnimFrameSelector_Load);
            this.SizeChanged += new System.EventHandler(this.AnimFrameSelector_SizeChanged);
            this.ResumeLayout(false);

        }

		#endregion
	}
}
