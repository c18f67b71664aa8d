/*
 * Edits one frame of one animation, showing a preview of the frame's image, its delay, loop and
 * hold flags, and buttons to reorder or remove it. The row addresses the frame by m_anim_index and
 * m_anim_frame_index, and UpdateFrame points a reused row at another slot. Control handlers read
 * the frame, change one field and write it back with SetFrame, while reorder and remove edit the
 * frame list and then call m_anim_changed_func. Clicking the row or preview opens a modal
 * FrameEditor on the image data found by the frame's hash.
 */
using LitJson;
using SpriteToolsShared;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;

namespace Sprite {
    public class AnimEditorFrameElementControl : UserControl {
        public AnimEditorFrameElementControl(SpriteDataContainer sprite_data, int anim_index, int anim_frame_index, AnimChangedDelegate anim_changed_func) {
            m_sprite_data = sprite_data;
            m_anim_changed_func = anim_changed_func;

            m_mouseover_brush = new HatchBrush(HatchStyle.Percent50, Color.FromArgb(128, 100, 0, 200), Color.FromArgb(64, 0, 200, 0));
            m_border_pen = new Pen(Color.Black);
            // InitializeComponent must come before UpdateFrame, which writes to child controls;
            // both indices are still -1 here, so FrameValid is false.
            InitializeComponent();

            UpdateFrame(anim_index, anim_frame_index);
        }

        private void AnimEditorFrameElementControl_Load(object sender, EventArgs e) {
            // Setting these controls raises their change handlers, which write the same values
            // back into the frame.
            frameDelay.Text = GetFrame().FrameDelay.ToString();
            loop.Checked = GetFrame().LoopFrame;
            hold.Checked = GetFrame().HoldFrame;

            framePreview.Frame = m_frame_data;

            this.Disposed += AnimEditorFrameElementControl_Dispose;

            MouseMonitor.AddCallback(AnimEditorFrameElementControl_MouseHandler);
        }

        private void AnimEditorFrameElementControl_Dispose(object sender, EventArgs e) {
            MouseMonitor.RemoveCallback(AnimEditorFrameElementControl_MouseHandler);
            m_mouseover_brush.Dispose();
            m_border_pen.Dispose();
        }

        private void AnimEditorFrameElementControl_MouseHandler() {
            // Only the preview area counts as hover, though Paint tints the whole row.
            Point p = framePreview.PointToClient(MousePosition);
            bool is_selected = framePreview.ClientRectangle.Contains(p);

            if (is_selected != m_selected) {
                m_selected = is_selected;
                this.Invalidate();
            }
        }

        private void AnimEditorFrameElementControl_Paint(object sender, PaintEventArgs e) { 
            if (m_selected) {
                e.Graphics.FillRectangle(m_mouseover_brush, this.ClientRectangle);
            }
        }
        
        private void AnimEditorFrameElementControl_Click(object sender, EventArgs e) {
            // ShowDialog blocks until the editor closes; the form is then disposed, since a dialog
            // shown this way is not disposed on close.
            FrameEditor fe = new FrameEditor(m_sprite_data, m_frame_data);
            fe.ShowDialog();
            fe.Dispose();
        }

        private void frameDelayLabel_Click(object sender, EventArgs e) {
            AnimEditorFrameElementControl_Click(sender, e);
        }

        private void framePreview_Click(object sender, EventArgs e) {
            FrameEditor fe = new FrameEditor(m_sprite_data, m_frame_data);
            fe.ShowDialog();
            fe.Dispose();
        }

        private void remove_Click(object sender, EventArgs e) {
            // Removes the slot this row names; the row's indices are not updated here.
            m_sprite_data.SpriteSave.Anims[m_anim_index].Frames.RemoveAt(m_anim_frame_index);
            m_anim_changed_func();
        }

        private void frameDelay_TextChanged(object sender, EventArgs e) {
            // Any text that fails to parse falls back to 1: "12" gives 12, "" or "abc" gives 1,
            // and "-5" is taken as -5.
            int delay = 1;

            try {
                delay = Convert.ToInt32(frameDelay.Text);
            } catch (Exception) {
                delay = 1;
            }

            // Read, change and write back, so the edit reaches the list whether
            // SpriteAnimationFrame is a class or a struct.
            SpriteAnimationFrame fd = GetFrame();
            fd.FrameDelay = delay;
            SetFrame(fd);
        }

        private void loop_CheckedChanged(object sender, EventArgs e) {
            SpriteAnimationFrame fd = GetFrame();
            fd.LoopFrame = loop.Checked;
            SetFrame(fd);
        }

        private void hold_CheckedChanged(object sender, EventArgs e) {
            SpriteAnimationFrame fd = GetFrame();
            fd.HoldFrame = hold.Checked;
            SetFrame(fd);
        }

        public void UpdateFrame(int anim_index, int anim_frame_index) {
            // -1 for either index means there is no frame to show, so the row is left as it is.
            if (anim_index == -1 || anim_frame_index == -1) {
                return;
            }

            SpriteAnimationFrame old_frame = FrameValid() ? GetFrame() : new SpriteAnimationFrame();
            SpriteAnimationFrame new_frame = m_sprite_data.SpriteSave.Anims[anim_index].Frames[anim_frame_index];

            // The indices are stored before the controls are set below, because those setters
            // raise handlers that SetFrame into the slot the indices name.
            m_anim_index = anim_index;
            m_anim_frame_index = anim_frame_index;

            long new_frame_hash = new_frame.FrameHash;
            m_frame_data = null;
            // If no FrameData has this hash, m_frame_data stays null and the preview and labels
            // keep their previous content.
            m_sprite_data.Frames.TryGetValue(new_frame_hash, out m_frame_data);

            if (m_frame_data != null) {
                framePreview.Frame = m_frame_data;
                imageFile.Text = "Image File: " + FrameUtil.GetImageNameForBitmap(m_sprite_data, m_frame_data.Bitmap);
                int index = FrameUtil.GetFrameIndexForFrameHash(m_sprite_data, m_frame_data.Bitmap, m_frame_data.FrameHash);
                // The index is zero-based, so index 0 shows as "Frame: 1".
                frameId.Text = "Frame: " + (index + 1).ToString();
            }

            frameDelay.Text = new_frame.FrameDelay.ToString();
            loop.Checked = new_frame.LoopFrame;
            hold.Checked = new_frame.HoldFrame;

            // With three frames, index 0 shows only Move Down, index 2 only Move Up, index 1 both;
            // a lone frame shows neither.
            if (m_anim_frame_index > 0) {
                moveUp.Visible = true;
            } else {
                moveUp.Visible = false;
            }

            if (m_anim_frame_index < m_sprite_data.SpriteSave.Anims[m_anim_index].Frames.Count - 1) {
                moveDown.Visible = true;
            } else {
                moveDown.Visible = false;
            }
        }

        private void moveUp_Click(object sender, EventArgs e) {
            // Swaps with the previous frame. The row's own index is unchanged, so it names the
            // other frame until UpdateFrame is called again.
            if (m_anim_frame_index > 0) {
                SpriteAnimationFrame temp = m_sprite_data.SpriteSave.Anims[m_anim_index].Frames[m_anim_frame_index - 1];
                m_sprite_data.SpriteSave.Anims[m_anim_index].Frames[m_anim_frame_index - 1] = GetFrame();
                m_sprite_data.SpriteSave.Anims[m_anim_index].Frames[m_anim_frame_index] = temp;
                m_sprite_data.SetDataChanged();
                m_anim_changed_func();
            }
        }

        private void moveDown_Click(object sender, EventArgs e) {
            // Mirror of moveUp_Click with the next frame, guarded by the same rule as Move Down's
            // visibility.
            if (m_anim_frame_index < m_sprite_data.SpriteSave.Anims[m_anim_index].Frames.Count - 1) {
                SpriteAnimationFrame temp = m_sprite_data.SpriteSave.Anims[m_anim_index].Frames[m_anim_frame_index + 1];
                m_sprite_data.SpriteSave.Anims[m_anim_index].Frames[m_anim_frame_index + 1] = GetFrame();
                m_sprite_data.SpriteSave.Anims[m_anim_index].Frames[m_anim_frame_index] = temp;
                m_sprite_data.SetDataChanged();
                m_anim_changed_func();
            }
        }

        /// <summary>
        /// True only when both indices are set and still inside the current lists, which can shrink
        /// after removals.
        /// </summary>
        private bool FrameValid() {
            return m_anim_index != -1 && m_anim_frame_index != -1 && m_anim_index < m_sprite_data.SpriteSave.Anims.Count &&
                   m_anim_frame_index < m_sprite_data.SpriteSave.Anims[m_anim_index].Frames.Count;
        }

        private SpriteAnimationFrame GetFrame() {
            return m_sprite_data.SpriteSave.Anims[m_anim_index].Frames[m_anim_frame_index];
        }

        private void SetFrame(SpriteAnimationFrame frame) {
            m_sprite_data.SpriteSave.Anims[m_anim_index].Frames[m_anim_frame_index] = frame;
        }

        private SpriteDataContainer m_sprite_data;

        private int m_anim_index = -1;
        private int m_anim_frame_index = -1;
        /// <summary>
        /// Image data for the frame's hash; null when the hash is not in m_sprite_data.Frames.
        /// </summary>
        private FrameData m_frame_data;

        private AnimChangedDelegate m_anim_changed_func;

        private Brush m_mouseover_brush;
        private Pen m_border_pen;
        private bool m_selected = false;

        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Generated

        private void InitializeComponent() {
            this.framePreview = new Sprite.FramePreview();
            this.frameDelay = new System.Windows.Forms.TextBox();
            this.frameDelayLabel = new System.Windows.Forms.Label();
            this.remove = new System.Windows.Forms.Button();
            this.imageFile = new System.Windows.Forms.Label();
            this.frameId = new System.Windows.Forms.Label();
            this.moveUp = new System.Windows.Forms.Button();
            this.moveDown = new System.Windows.Forms.Button();
            this.loop = new System.Windows.Forms.CheckBox();
            this.hold = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // framePreview
            // 
            this.framePreview.Location = new System.Drawing.Point(0, 0);
            this.framePreview.Name = "framePreview";
            this.framePreview.Size = new System.Drawing.Size(100, 100);
            this.framePreview.TabIndex = 0;
            this.framePreview.Click += new System.EventHandler(this.framePreview_Click);
            // 
            // frameDelay
            // 
            this.frameDelay.Location = new System.Drawing.Point(176, 6);
            this.frameDelay.Name = "frameDelay";
            this.frameDelay.Size = new System.Drawing.Size(100, 20);
            this.frameDelay.TabIndex = 5;
            this.frameDelay.TextChanged += new System.EventHandler(this.frameDelay_TextChanged);
            // 
            // frameDelayLabel
            // 
            this.frameDelayLabel.AutoSize = true;
            this.frameDelayLabel.Location = new System.Drawing.Point(106, 10);
            this.frameDelayLabel.Name = "frameDelayLabel";
            this.frameDelayLabel.Size = new System.Drawing.Size(66, 13);
            this.frameDelayLabel.TabIndex = 4;
            this.frameDelayLabel.Text = "Frame Delay";
            this.frameDelayLabel.Click += new System.EventHandler(this.frameDelayLabel_Click);
            // 
            // remove
            // 
            this.remove.Location = new System.Drawing.Point(452, 75);
            this.remove.Name = "remove";
            this.remove.Size = new System.Drawing.Size(95, 22);
            this.remove.TabIndex = 6;
            this.remove.Text = "Remove";
            this.remove.UseVisualStyleBackColor = true;
            this.remove.Click += new System.EventHandler(this.remove_Click);
            // 
            // imageFile
            // 
            this.imageFile.AutoSize = true;
            this.imageFile.Location = new System.Drawing.Point(106, 33);
            this.imageFile.Name = "imageFile";
            this.imageFile.Size = new System.Drawing.Size(58, 13);
            this.imageFile.TabIndex = 7;
            this.imageFile.Text = "Image File:";
            // 
            // frameId
            // 
            this.frameId.AutoSize = true;
            this.frameId.Location = new System.Drawing.Point(106, 56);
            this.frameId.Name = "frameId";
            this.frameId.Size = new System.Drawing.Size(39, 13);
            this.frameId.TabIndex = 8;
            this.frameId.Text = "Frame:";
            // 
            // moveUp
            // 
            this.moveUp.Location = new System.Drawing.Point(469, 5);
            this.moveUp.Name = "moveUp";
            this.moveUp.Size = new System.Drawing.Size(80, 21);
            this.moveUp.TabIndex = 9;
            this.moveUp.Text = "Move Up";
            this.moveUp.UseVisualStyleBackColor = true;
            this.moveUp.Click += new System.EventHandler(this.moveUp_Click);
            // 
            // moveDown
            // 
            this.moveDown.Location = new System.Drawing.Point(469, 29);
            this.moveDown.Name = "moveDown";
            this.moveDown.Size = new System.Drawing.Size(80, 21);
            this.moveDown.TabIndex = 10;
            this.moveDown.Text = "Move Down";
            this.moveDown.UseVisualStyleBackColor = true;
            this.moveDown.Click += new System.EventHandler(this.moveDown_Click);
            // 
            // loop
            // 
            this.loop.AutoSize = true;
            this.loop.Location = new System.Drawing.Point(109, 78);
            this.loop.Name = "loop";
            this.loop.Size = new System.Drawing.Size(50, 17);
            this.loop.TabIndex = 11;
            this.loop.Text = "Loop";
            this.loop.UseVisualStyleBackColor = true;
            this.loop.CheckedChanged += new System.EventHandler(this.loop_CheckedChanged);
            // 
            // hold
            // 
            this.hold.AutoSize = true;
            this.hold.Location = new System.Drawing.Point(196, 78);
            this.hold.Name = "hold";
            this.hold.Size = new System.Drawing.Size(48, 17);
            this.hold.TabIndex = 12;
            this.hold.Text = "Hold";
            this.hold.UseVisualStyleBackColor = true;
            this.hold.CheckedChanged += new System.EventHandler(this.hold_CheckedChanged);
            // 
            // AnimEditorFrameElementControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Controls.Add(this.hold);
            this.Controls.Add(this.loop);
            this.Controls.Add(this.moveDown);
            this.Controls.Add(this.moveUp);
            this.Controls.Add(this.frameId);
            this.Controls.Add(this.imageFile);
            this.Controls.Add(this.remove);
            this.Controls.Add(this.frameDelay);
            this.Controls.Add(this.frameDelayLabel);
            this.Controls.Add(this.framePreview);
            this.DoubleBuffered = true;
            this.Name = "AnimEditorFrameElementControl";
            this.Size = new System.Drawing.Size(548, 98);
            this.Load += new System.EventHandler(this.AnimEditorFrameElementControl_Load);
            this.Click += new System.EventHandler(this.AnimEditorFrameElementControl_Click);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.AnimEditorFrameElementControl_Paint);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private Sprite.FramePreview framePreview;
        private System.Windows.Forms.TextBox frameDelay;
        private System.Windows.Forms.Label frameDelayLabel;
        private System.Windows.Forms.Button remove;
        private System.Windows.Forms.Label imageFile;
        private System.Windows.Forms.Label frameId;
        private System.Windows.Forms.Button moveUp;
        private System.Windows.Forms.Button moveDown;
        private System.Windows.Forms.CheckBox loop;
        private System.Windows.Forms.CheckBox hold;
    }
}
