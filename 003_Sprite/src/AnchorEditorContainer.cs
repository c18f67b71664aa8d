/*
 * Hosts the anchor list of one sprite next to an AnchorEditor, with buttons to add and remove
 * anchors, a grid checkbox and zoom buttons. A sprite arrives through the Sprite setter or
 * UpdateSpriteData, which refills the list from SpriteSave.Anchors and hands the same container to
 * the editor. List positions and anchor indices stay equal, so the list's SelectedIndex is passed
 * straight to the editor as the anchor index. Adding and removing change SpriteSave and the list
 * together and flag the data as changed, and removing also renumbers anchor references in every
 * frame's metadata.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Sprite
{
    public class AnchorEditorContainer : UserControl
    {
        SpriteDataContainer m_sprite_data;

        private Button addAnchor;
        private Button remove;
        private ListBox anchorList;
        private AnchorEditor anchorEditor;
        private CheckBox drawGrid;
        private ToolStrip toolStrip;
        private ToolStripButton toolStripButtonZoomIn;
        private ToolStripButton toolStripButtonZoomOut;

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Write-only; assigning it, null included, does the same as calling UpdateSpriteData.
        /// </summary>
        public SpriteDataContainer Sprite
        {
            set { UpdateSpriteData(value); }
        }

        public AnchorEditorContainer()
        {
            InitializeComponent();
        }

        private void AnchorEditorContainer_Resize(object sender, EventArgs e)
        {
            anchorEditor.Width = ClientRectangle.Width - anchorEditor.Left;
            anchorEditor.Height = ClientRectangle.Height - anchorEditor.Top;
        }

        private void addAnchor_Click(object sender, EventArgs e)
        {
            if (m_sprite_data == null)
            {
                return;
            }

            // The NewFile dialog is reused to ask for the anchor's name, and an anchor is made
            // only when it reports a valid name; the new anchor starts at 50, 50 and is appended,
            // so its index matches its place at the end of the list box.
            NewFile nf = new NewFile();
            nf.Text = "New Anchor";
            nf.ShowDialog();
            if (nf.m_filename_valid)
            {
                SpriteAnchor anchor = new SpriteAnchor();

                anchor.DefaultX = 50;
                anchor.DefaultY = 50;

                anchor.Name = nf.m_filename;
                m_sprite_data.SpriteSave.Anchors.Add(anchor);
                m_sprite_data.SetDataChanged();
                anchorList.Items.Add(anchor.Name);
            }
            nf.Dispose();

            // Runs whether or not an anchor was added; when the sprite now holds exactly one
            // anchor, it is selected so the editor shows it.
            if (m_sprite_data.SpriteSave.Anchors.Count == 1)
            {
                anchorList.SelectedIndex = 0;
            }
        }

        private void remove_Click(object sender, EventArgs e)
        {
            if (anchorList.SelectedIndex < 0)
            {
                return;
            }

            // Frame entries refer to anchors by index, so before the anchor goes each entry for it
            // is dropped and each entry above it moves down one. Example: removing index 1 of
            // anchors 0, 1, 2 deletes entries with index 1 and turns index 2 into 1.
            foreach (var pair in m_sprite_data.SpriteSave.FrameMetaData)
            {
                var md = pair.Value;
                int count = md.AnchorList.Count;
                for (int i = 0; i < count; ++i)
                {
                    if (md.AnchorList[i].AnchorIndex == anchorList.SelectedIndex)
                    {
                        // Stepping i and count back re-checks the entry that shifted into slot i,
                        // which would be skipped otherwise.
                        md.AnchorList.RemoveAt(i);
                        i--;
                        count--;
                    }
                    else if (md.AnchorList[i].AnchorIndex > anchorList.SelectedIndex)
                    {
                        var anchor_data = md.AnchorList[i];
                        anchor_data.AnchorIndex--;
                        md.AnchorList[i] = anchor_data;
                    }
                }
            }

            // Anchors is changed before the list box, both at the same SelectedIndex, so the two
            // stay aligned.
            m_sprite_data.SpriteSave.Anchors.RemoveAt(anchorList.SelectedIndex);
            m_sprite_data.SetDataChanged();
            anchorList.Items.RemoveAt(anchorList.SelectedIndex);
        }

        public void UpdateSpriteData(SpriteDataContainer sprite_data)
        {
            m_sprite_data = sprite_data;
            anchorList.Items.Clear();
            // Under Mono, Clear raises no SelectedIndexChanged, so the editor is told there is no
            // anchor selected; else it keeps an index into the previous file's anchors.
            anchorEditor.SelectedIndex = -1;
            if (m_sprite_data == null)
            {
                anchorEditor.Sprite = null;
                return;
            }

            for (int i = 0; i < m_sprite_data.SpriteSave.Anchors.Count; ++i)
            {
                anchorList.Items.Add(m_sprite_data.SpriteSave.Anchors[i].Name);
            }

            // The editor gets the sprite before index 0 is selected, so the SelectedIndexChanged
            // handler passes an index that is valid for the new anchors.
            anchorEditor.Sprite = m_sprite_data;

            if (m_sprite_data.SpriteSave.Anchors.Count > 0)
            {
                anchorList.SelectedIndex = 0;
            }

            // Setting Checked raises drawGrid_CheckedChanged when the value differs, which writes
            // the flag back and redraws the editor.
            drawGrid.Checked = m_sprite_data.SpriteSave.DrawFrameGrid;
        }

        private void anchorList_SelectedIndexChanged(object sender, EventArgs e)
        {
            anchorEditor.SelectedIndex = anchorList.SelectedIndex;
        }

        private void drawGrid_CheckedChanged(object sender, EventArgs e)
        {
            if (m_sprite_data == null)
            {
                return;
            }

            m_sprite_data.SpriteSave.DrawFrameGrid = drawGrid.Checked;
            anchorEditor.Invalidate();
        }

        private void toolStripButtonZoomIn_Click(object sender, EventArgs e)
        {
            anchorEditor.IncreaseZoom();
        }

        private void toolStripButtonZoomOut_Click(object sender, EventArgs e)
        {
            anchorEditor.DecreaseZoom();
        }

        public void UpdateFrame()
        {
            anchorEditor.UpdateFrame();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            addAnchor = new Button();
            remove = new Button();
            anchorList = new ListBox();
            drawGrid = new CheckBox();
            anchorEditor = new AnchorEditor();
            toolStrip = new ToolStrip();
            toolStripButtonZoomIn = new ToolStripButton();
            toolStripButtonZoomOut = new ToolStripButton();
            toolStrip.SuspendLayout();
            SuspendLayout();

            addAnchor.Location = new Point(3, 242);
            addAnchor.Name = "addAnchor";
            addAnchor.Size = new Size(99, 29);
            addAnchor.TabIndex = 2;
            addAnchor.Text = "Add Anchor";
            addAnchor.UseVisualStyleBackColor = true;
            addAnchor.Click += new EventHandler(addAnchor_Click);

            remove.Location = new Point(108, 242);
            remove.Name = "remove";
            remove.Size = new Size(63, 29);
            remove.TabIndex = 3;
            remove.Text = "Remove";
            remove.UseVisualStyleBackColor = true;
            remove.Click += new EventHandler(remove_Click);

            anchorList.FormattingEnabled = true;
            anchorList.Location = new Point(3, 0);
            anchorList.Name = "anchorList";
            anchorList.Size = new Size(168, 238);
            anchorList.TabIndex = 4;
            anchorList.SelectedIndexChanged += new EventHandler(anchorList_SelectedIndexChanged);

            drawGrid.AutoSize = true;
            drawGrid.Location = new Point(3, 277);
            drawGrid.Name = "drawGrid";
            drawGrid.Size = new Size(73, 17);
            drawGrid.TabIndex = 6;
            drawGrid.Text = "Draw Grid";
            drawGrid.UseVisualStyleBackColor = true;
            drawGrid.CheckedChanged += new EventHandler(drawGrid_CheckedChanged);

            anchorEditor.Location = new Point(174, 0);
            anchorEditor.Name = "anchorEditor";
            anchorEditor.Size = new Size(416, 244);
            anchorEditor.TabIndex = 5;

            toolStrip.Dock = DockStyle.Right;
            toolStrip.GripStyle = ToolStripGripStyle.Hidden;
            toolStrip.Items.AddRange(new ToolStripItem[] {
                toolStripButtonZoomIn,
                toolStripButtonZoomOut});
            toolStrip.Location = new Point(641, 0);
            toolStrip.Name = "toolStrip";
            toolStrip.Size = new Size(32, 311);
            toolStrip.TabIndex = 7;
            toolStrip.Text = "toolStrip";

            toolStripButtonZoomIn.DisplayStyle = ToolStripItemDisplayStyle.Image;
            toolStripButtonZoomIn.Image = Icons.magnifier_zoom_in;
            toolStripButtonZoomIn.ImageTransparentColor = Color.Magenta;
            toolStripButtonZoomIn.Name = "toolStripButtonZoomIn";
            toolStripButtonZoomIn.Size = new Size(29, 20);
            toolStripButtonZoomIn.Text = "toolStripButtonZoomIn";
            toolStripButtonZoomIn.Click += new EventHandler(toolStripButtonZoomIn_Click);

            toolStripButtonZoomOut.DisplayStyle = ToolStripItemDisplayStyle.Image;
            toolStripButtonZoomOut.Image = Icons.zoom_out;
            toolStripButtonZoomOut.ImageTransparentColor = Color.Magenta;
            toolStripButtonZoomOut.Name = "toolStripButtonZoomOut";
            toolStripButtonZoomOut.Size = new Size(29, 20);
            toolStripButtonZoomOut.Text = "toolStripButtonZoomOut";
            toolStripButtonZoomOut.Click += new EventHandler(toolStripButtonZoomOut_Click);

            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(toolStrip);
            Controls.Add(drawGrid);
            Controls.Add(anchorEditor);
            Controls.Add(anchorList);
            Controls.Add(remove);
            Controls.Add(addAnchor);
            Name = "AnchorEditorContainer";
            Size = new Size(673, 311);
            Resize += new EventHandler(AnchorEditorContainer_Resize);
            toolStrip.ResumeLayout(false);
            toolStrip.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
