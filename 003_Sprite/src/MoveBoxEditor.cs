/*
 * Wraps a FrameVolumeEditorControl with a Draw Grid checkbox on the left and a zoom tool strip
 * docked on the right. The sprite container comes in through the constructor and goes to the
 * editor's Init, and the checkbox reads and writes the same DrawFrameGrid flag that
 * AnchorEditorContainer uses. Zoom clicks and UpdateFrame are passed straight to the editor.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Sprite
{
    public class MoveBoxEditor : UserControl
    {
        private ToolStrip toolStrip;
        private ToolStripButton toolStripButtonZoomIn;
        private ToolStripButton toolStripButtonZoomOut;

        private FrameVolumeEditorControl frameVolumeEditorControl;
        private SpriteDataContainer m_sprite_data;
        private CheckBox drawGridCheck;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripButton toolStripButtonEdge;

        private System.ComponentModel.IContainer components = null;

        public MoveBoxEditor(SpriteDataContainer sprite_data)
        {
            InitializeComponent();
            // m_sprite_data must be assigned before Checked is set, since a change of Checked runs
            // drawGridCheck_CheckedChanged, which writes through it.
            m_sprite_data = sprite_data;
            frameVolumeEditorControl.Init(m_sprite_data);
            drawGridCheck.Checked = m_sprite_data.SpriteSave.DrawFrameGrid;
        }

        private void MoveBoxEditor_Resize(object sender, EventArgs e)
        {
            // The tool strip is docked right, so its width is taken off to keep the editor from
            // running under it.
            frameVolumeEditorControl.Width = ClientRectangle.Width - frameVolumeEditorControl.Left - toolStrip.Width;
            frameVolumeEditorControl.Height = ClientRectangle.Height - frameVolumeEditorControl.Top;
        }

        private void drawGridCheck_CheckedChanged(object sender, EventArgs e)
        {
            m_sprite_data.SpriteSave.DrawFrameGrid = drawGridCheck.Checked;
            frameVolumeEditorControl.Invalidate();
        }

        private void toolStripButtonZoomIn_Click(object sender, EventArgs e)
        {
            frameVolumeEditorControl.IncreaseZoom();
        }

        private void toolStripButtonZoomOut_Click(object sender, EventArgs e)
        {
            frameVolumeEditorControl.DecreaseZoom();
        }

        public void UpdateFrame()
        {
            frameVolumeEditorControl.UpdateFrame();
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
            toolStrip = new ToolStrip();
            toolStripButtonZoomIn = new ToolStripButton();
            toolStripButtonZoomOut = new ToolStripButton();
            toolStripSeparator1 = new ToolStripSeparator();
            toolStripSeparator2 = new ToolStripSeparator();
            toolStripButtonEdge = new ToolStripButton();
            drawGridCheck = new CheckBox();
            frameVolumeEditorControl = new FrameVolumeEditorControl();
            toolStrip.SuspendLayout();
            SuspendLayout();

            toolStrip.Dock = DockStyle.Right;
            toolStrip.GripStyle = ToolStripGripStyle.Hidden;
            toolStrip.Items.AddRange(new ToolStripItem[] {
                toolStripButtonZoomIn,
                toolStripButtonZoomOut,
                toolStripSeparator1,
                toolStripSeparator2,
                toolStripButtonEdge});
            toolStrip.Location = new Point(380, 0);
            toolStrip.Name = "toolStrip";
            toolStrip.Size = new Size(32, 291);
            toolStrip.TabIndex = 1;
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

            toolStripSeparator1.Name = "toolStripSeparator1";
            toolStripSeparator1.Size = new Size(29, 6);

            toolStripSeparator2.Name = "toolStripSeparator2";
            toolStripSeparator2.Size = new Size(29, 6);

            toolStripButtonEdge.DisplayStyle = ToolStripItemDisplayStyle.Image;
            toolStripButtonEdge.Image = Icons.shape_edge_select;
            toolStripButtonEdge.ImageTransparentColor = Color.Magenta;
            toolStripButtonEdge.Name = "toolStripButtonEdge";
            toolStripButtonEdge.Size = new Size(29, 20);
            toolStripButtonEdge.Text = "Select Edge Tool";

            drawGridCheck.AutoSize = true;
            drawGridCheck.Location = new Point(12, 3);
            drawGridCheck.Name = "drawGridCheck";
            drawGridCheck.Size = new Size(73, 17);
            drawGridCheck.TabIndex = 4;
            drawGridCheck.Text = "Draw Grid";
            drawGridCheck.UseVisualStyleBackColor = true;
            drawGridCheck.CheckedChanged += new EventHandler(drawGridCheck_CheckedChanged);

            frameVolumeEditorControl.Location = new Point(91, 0);
            frameVolumeEditorControl.Name = "frameVolumeEditorControl";
            frameVolumeEditorControl.Size = new Size(280, 248);
            frameVolumeEditorControl.TabIndex = 2;

            Controls.Add(drawGridCheck);
            Controls.Add(frameVolumeEditorControl);
            Controls.Add(toolStrip);
            Name = "MoveBoxEditor";
            Size = new Size(412, 291);
            Resize += new EventHandler(MoveBoxEditor_Resize);
            toolStrip.ResumeLayout(false);
            toolStrip.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
