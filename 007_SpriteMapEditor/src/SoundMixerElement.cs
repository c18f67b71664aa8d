/*
 * One mixer row, showing a sound's path, a 0-to-100 volume slider and a Remove button, all
 * reporting to the owning SoundMixer. Init must run before any user event, since both handlers
 * call the mixer.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;

using Sprite;

using SpriteEngine;

namespace SpriteMapEditor
{
    public class SoundMixerElement : UserControl
    {
        private Button remove;
        private Label volumeLabel;
        private Label fileLabel;
        private TrackBar volume;
        private SoundMixer m_mixer;
        private string m_file;
        
        
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.remove = new System.Windows.Forms.Button();
            this.volumeLabel = new System.Windows.Forms.Label();
            this.fileLabel = new System.Windows.Forms.Label();
            this.volume = new System.Windows.Forms.TrackBar();
            ((System.ComponentModel.ISupportInitialize)(this.volume)).BeginInit();
            this.SuspendLayout();
            // 
            // remove
            // 
            this.remove.Location = new System.Drawing.Point(429, 0);
            this.remove.Name = "remove";
            this.remove.Size = new System.Drawing.Size(88, 26);
            this.remove.TabIndex = 0;
            this.remove.Text = "Remove";
            this.remove.UseVisualStyleBackColor = true;
            this.remove.Click += new System.EventHandler(this.remove_Click);
            // 
            // volumeLabel
            // 
            this.volumeLabel.AutoSize = true;
            this.volumeLabel.Location = new System.Drawing.Point(3, 16);
            this.volumeLabel.Name = "volumeLabel";
            this.volumeLabel.Size = new System.Drawing.Size(66, 13);
            this.volumeLabel.TabIndex = 1;
            this.volumeLabel.Text = "Volume: 100";
            // 
            // fileLabel
            // 
            this.fileLabel.AutoSize = true;
            this.fileLabel.Location = new System.Drawing.Point(109, 16);
            this.fileLabel.Name = "fileLabel";
            this.fileLabel.Size = new System.Drawing.Size(29, 13);
            this.fileLabel.TabIndex = 2;
            this.fileLabel.Text = "File: ";
            // 
            // volume
            // 
            this.volume.Location = new System.Drawing.Point(3, 32);
            this.volume.Maximum = 100;
            this.volume.Name = "volume";
            this.volume.Size = new System.Drawing.Size(514, 45);
            this.volume.SmallChange = 10;
            this.volume.TabIndex = 3;
            this.volume.Value = 100;
            this.volume.Scroll += new System.EventHandler(this.volume_Scroll);
            // 
            // SoundMixerElement
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.volume);
            this.Controls.Add(this.fileLabel);
            this.Controls.Add(this.volumeLabel);
            this.Controls.Add(this.remove);
            this.Name = "SoundMixerElement";
            this.Size = new System.Drawing.Size(520, 80);
            ((System.ComponentModel.ISupportInitialize)(this.volume)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }


        System.ComponentModel.IContainer components = null;
        
        public SoundMixerElement()
        {
            InitializeComponent();
        }
        
        /// <summary>
        /// The slider accepts only 0 to 100, so a stored level outside that range makes this
        /// assignment throw.
        /// </summary>
        public void Init(string file, SoundMixer mixer)
        {
            m_file = file;
            m_mixer = mixer;
            
            fileLabel.Text = "File: " + file;
            volume.Value = m_mixer.GetLevel(file);
            volumeLabel.Text = "Volume: " + volume.Value;

        }
        
        /// <summary>
        /// Each scroll step saves all levels and reloads them in the sound manager.
        /// </summary>
        void volume_Scroll(object sender, EventArgs e)
        {
            volumeLabel.Text = "Volume: " + volume.Value;
            m_mixer.SetLevel(m_file, volume.Value);
        }
        
        /// <summary>
        /// The mixer takes this row off its panel and restacks the rows that remain.
        /// </summary>
        void remove_Click(object sender, EventArgs e)
        {
            m_mixer.RemoveSound(m_file);
                    
        }
        
    }
    
}
