/*
 * Form for setting per-file volume. It lists files from the Sounds and Songs folders under the
 * current directory, filtered case-insensitively. Adding a file creates a SoundMixerElement row,
 * stacked vertically in the panel. The open files are rewritten to Mixer.savedata on every add or
 * remove and restored on Load. Levels are stored by file-name hash in Mixer.sounddata and default
 * to 100. Each level change saves them and has SoundManager reload them for the platform.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using Sprite;

using SpriteEngine;


namespace SpriteMapEditor
{
    public class SoundMixer : Form
    {
        private Panel panel;
        private TextBox filter;
        private ListBox list;
        private Button add;
        private System.ComponentModel.IContainer components = null;
        
        /// <summary>
        /// Paths of the open rows. This list stays in step with m_elements, so the same index names
        /// the same sound in both, and it is saved to Mixer.savedata.
        /// </summary>
        List<string> m_open_sounds = new List<string>();
        List<SoundMixerElement> m_elements = new List<SoundMixerElement>();
        /// <summary>
        /// Volume for each sound, keyed by SpriteHash.FileNameHash of its path. A sound with no
        /// entry reads as 100.
        /// </summary>
        Dictionary<int, int> m_levels = new Dictionary<int, int>();
        
        Platform m_platform;
        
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
            this.panel = new System.Windows.Forms.Panel();
            this.filter = new System.Windows.Forms.TextBox();
            this.list = new System.Windows.Forms.ListBox();
            this.add = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // panel
            // 
            this.panel.Location = new System.Drawing.Point(197, 3);
            this.panel.Name = "panel";
            this.panel.Size = new System.Drawing.Size(540, 429);
            this.panel.TabIndex = 0;
            // 
            // filter
            // 
            this.filter.Location = new System.Drawing.Point(12, 4);
            this.filter.Name = "filter";
            this.filter.Size = new System.Drawing.Size(179, 20);
            this.filter.TabIndex = 3;
            this.filter.TextChanged += new System.EventHandler(this.filter_TextChanged);
            // 
            // list
            // 
            this.list.FormattingEnabled = true;
            this.list.Location = new System.Drawing.Point(12, 27);
            this.list.Name = "list";
            this.list.Size = new System.Drawing.Size(179, 199);
            this.list.TabIndex = 2;
            this.list.DoubleClick += new System.EventHandler(this.list_DoubleClick);
            // 
            // add
            // 
            this.add.Location = new System.Drawing.Point(12, 232);
            this.add.Name = "add";
            this.add.Size = new System.Drawing.Size(100, 31);
            this.add.TabIndex = 4;
            this.add.Text = "Add";
            this.add.UseVisualStyleBackColor = true;
            this.add.Click += new System.EventHandler(this.add_Click);
            // 
            // SoundMixer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(743, 437);
            this.Controls.Add(this.add);
            this.Controls.Add(this.filter);
            this.Controls.Add(this.panel);
            this.Controls.Add(this.list);
            this.Name = "SoundMixer";
            this.Text = "SoundMixer";
            this.Load += new System.EventHandler(this.SoundMixer_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        
        public SoundMixer(Platform platform)
        {
            m_platform = platform;
            
            InitializeComponent();
        }
        
        /// <summary>
        /// Levels must load before rows are restored, because each new row reads its level in Init.
        /// A missing or unreadable Mixer.savedata leaves the mixer empty. A failure partway stops
        /// restoring but keeps the rows already added.
        /// </summary>
        void SoundMixer_Load(object sender, EventArgs e)
        {
            UpdateList();
            LoadData();
            
            try
            {
                string[] lines = File.ReadAllLines("Mixer.savedata");
                foreach (string line in lines)
                {
                    AddSound(line);
                }
            }
            catch (Exception)
            {
            }
        }
        
        void add_Click(object sender, EventArgs e)
        {
            if (list.SelectedIndex == -1)
            {
                return;
            }
            
            AddSound(list.SelectedItem.ToString());
        }
        
        void filter_TextChanged(object sender, EventArgs e)
        {
            UpdateList();
        }
        
        void list_DoubleClick(object sender, EventArgs e)
        {
            if (list.SelectedIndex == -1)
            {
                return;
            }
            
            AddSound(list.SelectedItem.ToString());
        }
        
        /// <summary>
        /// Lists Sounds first, then Songs, each sorted separately. The filter is matched without
        /// regard to case against the name after the folder path. Selecting item 0 only highlights
        /// it; adding still needs the button or a double-click.
        /// </summary>
        void UpdateList()
        {
            list.Items.Clear();
            
            string filter_text = filter.Text;
            
            string content = "Sounds";
            string root = Directory.GetCurrentDirectory() + "\\";
            string path = root + content;
            string[] files = Directory.GetFiles(path);
            Array.Sort(files);
            
            foreach (string file in files)
            {
                if ((filter_text.Length == 0)
                    || (file.Substring(path.Length).IndexOf(filter_text, StringComparison.CurrentCultureIgnoreCase) != -1))
                {
                    list.Items.Add(file.Substring(root.Length).Replace('/', '\\'));
                }
            }
            
            content = "Songs";
            path = root + content;
            files = Directory.GetFiles(path);
            Array.Sort(files);
            
            foreach (string file in files)
            {
                if ((filter_text.Length == 0)
                    || (file.Substring(path.Length).IndexOf(filter_text, StringComparison.CurrentCultureIgnoreCase) != -1))
                {
                    list.Items.Add(file.Substring(root.Length).Replace('/', '\\'));
                }
            }
            
            if (list.Items.Count > 0)
                list.SelectedIndex = 0;
                
        }
        
        /// <summary>
        /// Adds a row unless the file is already open, by exact string compare. Top comes from the
        /// count before adding, so with 80-pixel rows the third row goes at 160. The open list is
        /// rewritten after every add, including while Load restores it.
        /// </summary>
        public void AddSound(string file)
        {
            for (int i=0;i<m_open_sounds.Count;++i)
            {
                if (m_open_sounds[i] == file)
                {
                    return;
                }
            }
            
            m_open_sounds.Add(file);
            SoundMixerElement element = new SoundMixerElement();
            
            element.Init(file, this);
            
            panel.Controls.Add(element);
            element.Top = m_elements.Count * element.Height;
            
            m_elements.Add(element);
            
            File.WriteAllLines("Mixer.savedata", m_open_sounds.ToArray());
        }
        
        /// <summary>
        /// Removes the matching row from both lists and the panel, then restacks the rest. For
        /// example, rows at 0, 80 and 160 with the middle one removed end at 0 and 80. An unknown
        /// file changes nothing but still rewrites the save file.
        /// </summary>
        public void RemoveSound(string file)
        {
            for (int i=0;i<m_open_sounds.Count;++i)
            {
                if (m_open_sounds[i] == file)
                {
                    m_open_sounds.RemoveAt(i);
                    panel.Controls.Remove(m_elements[i]);
                    m_elements.RemoveAt(i);
                    break;
                }
            }
            
            for (int i=0;i<m_open_sounds.Count;++i)
            {
                m_elements[i].Top = i * m_elements[i].Height;
            }
            
            File.WriteAllLines("Mixer.savedata", m_open_sounds.ToArray());
        }
        
        /// <summary>
        /// Saves all levels at once, then has SoundManager reload them so the change takes effect.
        /// </summary>
        public void SetLevel(string file, int value)
        {
            m_levels[SpriteHash.FileNameHash(file)] = value;
            SaveData();
            SoundManager.LoadLevels(m_platform);
        }
        
        public int GetLevel(string file)
        {
            int value;
            
            if (!m_levels.TryGetValue(SpriteHash.FileNameHash(file), out value))
            {
                value = 100;
            }
            
            return value;
        }
        
        /// <summary>
        /// Mixer.sounddata holds alternating lines: a hash, then its level. A trailing odd line is
        /// ignored. A bad number or a repeated hash throws, which stops loading and keeps the pairs
        /// read so far.
        /// </summary>
        public void LoadData()
        {
            m_levels.Clear();
        
            try
            {
                string[] lines = File.ReadAllLines("Mixer.sounddata");
                for (int i=0;i+1<lines.Length;i+=2)
                {
                    m_levels.Add(Convert.ToInt32(lines[i]), Convert.ToInt32(lines[i+1])); 
                }
            }
            catch (Exception)
            {
            }
        }
        
        /// <summary>
        /// Writes each level as a hash line followed by a level line, the format LoadData reads.
        /// </summary>
        public void SaveData()
        {
            List<string> lines = new List<string>();
            
            foreach (KeyValuePair<int, int> p in m_levels)
            {
                lines.Add(p.Key.ToString());
                lines.Add(p.Value.ToString());
            }
            
            File.WriteAllLines("Mixer.sounddata", lines.ToArray());
        }
    }
}
