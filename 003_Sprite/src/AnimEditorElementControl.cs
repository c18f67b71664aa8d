/*
 * Shows one animation of the sprite as a row with a looping preview, an editable name and buttons
 * to add frames or delete the animation. Edits go straight into m_sprite_data.SpriteSave.Anims at
 * m_anim_index. Adding frames, deleting and expanding end with m_anim_changed so the owner can
 * react. Hover highlighting comes from a MouseMonitor callback registered on Load and removed on
 * Disposed, and the owner keeps the row in step with the list through AnimIndex.
 */
using LitJson;
using SpriteToolsShared;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;

namespace Sprite {
    public class AnimEditorElementControl : UserControl {
        /// <summary>
        /// UpdateAnimation can run before InitializeComponent because it touches only fields and
        /// the preview animator, not child controls; the name box is filled later in Load.
        /// </summary>
        public AnimEditorElementControl(SpriteDataContainer sprite_data, int anim_index, AnimChangedDelegate anim_changed) {
            m_sprite_data = sprite_data;
            m_anim_index = anim_index;
            m_anim_changed = anim_changed;
            m_mouseover_brush = new HatchBrush(HatchStyle.Percent50, Color.FromArgb(128, 100, 0, 200), Color.FromArgb(64, 0, 200, 0));
            m_preview_animator = new FramePreviewAnimator();
            m_preview_animator.Sprite = sprite_data;

            UpdateAnimation();
            InitializeComponent();
        }

        /// <summary>
        /// Starting the preview and registering the mouse callback wait for Load, when child
        /// controls exist; the Disposed hook undoes the registration.
        /// </summary>
        private void AnimEditorElementControl_Load(object sender, EventArgs e) {
            animName.Text = m_sprite_data.SpriteSave.Anims[m_anim_index].Name;
            m_preview_animator.Frame = framePreview;
            m_preview_animator.Start();

            this.Disposed += AnimEditorElementControl_Dispose;
            MouseMonitor.AddCallback(AnimEditorElementControl_MouseHandler);
        }

        private void AnimEditorElementControl_Dispose(object sender, EventArgs e) {
            MouseMonitor.RemoveCallback(AnimEditorElementControl_MouseHandler);
            m_mouseover_brush.Dispose();
        }

        /// <summary>
        /// Hit-tests the cursor against the whole row in client coordinates and repaints only when
        /// the hover state flips, so moving inside the row causes no repaint.
        /// </summary>
        private void AnimEditorElementControl_MouseHandler() {
            Point p = this.PointToClient(MousePosition);
            bool is_selected = this.ClientRectangle.Contains(p);

            if (is_selected != m_selected) {
                m_selected = is_selected;
                this.Invalidate();
            }
        }

        private void AnimEditorElementControl_Paint(object sender, PaintEventArgs e) {
            if (m_selected) {
                e.Graphics.FillRectangle(m_mouseover_brush, this.ClientRectangle);
            }
        }

        /// <summary>
        /// Toggles the animation's Expanded flag; the label and preview clicks reuse this with null
        /// arguments, which it never reads.
        /// </summary>
        private void AnimEditorElementControl_Click(object sender, EventArgs e) {
            m_sprite_animation.Expanded = !m_sprite_animation.Expanded;
            m_anim_changed();
        }

        private void framePreview_Click(object sender, EventArgs e) {
            AnimEditorElementControl_Click(null, null);
        }

        private void nameLabel_Click(object sender, EventArgs e) {
            AnimEditorElementControl_Click(null, null);
        }
        
        private void animName_TextChanged(object sender, EventArgs e) {
            m_sprite_data.SpriteSave.Anims[m_anim_index].Name = animName.Text;
            m_sprite_data.SetDataChanged();
        }

        private void changeFrames_Click(object sender, EventArgs e) {
            // The list starts empty and is passed to AnimFrameSelector. After OK, every hash picked
            // is appended as a new frame with delay 7.
            List<long> frame_list = new List<long>();

            AnimFrameSelector frame_selector = new AnimFrameSelector(m_sprite_data, frame_list);
            // Cancel or an empty selection adds nothing. Data-changed and m_anim_changed fire once
            // per added frame, so picking three frames notifies three times.
            if (frame_selector.ShowDialog() == DialogResult.OK && frame_list.Count > 0) {
                foreach (long fh in frame_list) {
                    SpriteAnimationFrame saf = new SpriteAnimationFrame();
                    saf.FrameDelay = 7;
                    saf.FrameHash = fh;

                    m_sprite_data.SpriteSave.Anims[m_anim_index].Frames.Add(saf);
                    m_sprite_data.SetDataChanged();
                    m_anim_changed();
                }
            }
        }

        private void delete_Click(object sender, EventArgs e) {
            // The row keeps its old m_anim_index afterwards; m_anim_changed is its only notice to
            // the owner.
            m_sprite_data.SpriteSave.Anims.RemoveAt(m_anim_index);
            m_sprite_data.SetDataChanged();
            m_anim_changed();
        }

        /// <summary>
        /// Used when panels are reindexed after a deletion. It updates only when the index or the
        /// animation at it changes, which avoids restarting the preview for nothing; a reused row
        /// also takes the animation's name.
        /// </summary>
        public int AnimIndex {
            set {
                // value must be a valid index into Anims. The reference check catches a shifted
                // list: deleting animation 1 of 3 leaves index 1 unchanged but holding what was
                // animation 2, so the row reloads.
                if (m_anim_index != value || m_sprite_animation != m_sprite_data.SpriteSave.Anims[value]) {
                    m_anim_index = value;
                    UpdateAnimation();
                    animName.Text = m_sprite_animation.Name;
                }
            }
        }

        /// <summary>
        /// Caches the animation object for Expanded and the AnimIndex comparison, and points the
        /// preview animator at the same index.
        /// </summary>
        private void UpdateAnimation() {
            m_sprite_animation = m_sprite_data.SpriteSave.Anims[m_anim_index];

            m_preview_animator.AnimIndex = m_anim_index;
        }

        private SpriteDataContainer m_sprite_data;

        private int m_anim_index = -1;
        private SpriteAnimation m_sprite_animation;

        private AnimChangedDelegate m_anim_changed;
        private FramePreviewAnimator m_preview_animator;
        
        private Brush m_mouseover_brush;
        /// <summary>
        /// True while the cursor is over the row; read by the paint handler.
        /// </summary>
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
            this.nameLabel = new System.Windows.Forms.Label();
            this.animName = new System.Windows.Forms.TextBox();
            this.delete = new System.Windows.Forms.Button();
            this.changeFrames = new System.Windows.Forms.Button();
            this.framePreview = new Sprite.FramePreview();
            this.SuspendLayout();
            // 
            // nameLabel
            // 
            this.nameLabel.AutoSize = true;
            this.nameLabel.Location = new System.Drawing.Point(106, 6);
            this.nameLabel.Name = "nameLabel";
            this.nameLabel.Size = new System.Drawing.Size(35, 13);
            this.nameLabel.TabIndex = 2;
            this.nameLabel.Text = "Name";
            this.nameLabel.Click += new System.EventHandler(this.nameLabel_Click);
            // 
            // animName
            // 
            this.animName.Location = new System.Drawing.Point(147, 2);
            this.animName.Name = "animName";
            this.animName.Size = new System.Drawing.Size(100, 20);
            this.animName.TabIndex = 3;
            this.animName.TextChanged += new System.EventHandler(this.animName_TextChanged);
            // 
            // delete
            // 
            this.delete.Location = new System.Drawing.Point(504, 77);
            this.delete.Name = "delete";
            this.delete.Size = new System.Drawing.Size(95, 22);
            this.delete.TabIndex = 4;
            this.delete.Text = "Delete";
            this.delete.UseVisualStyleBackColor = true;
            this.delete.Click += new System.EventHandler(this.delete_Click);
            // 
            // changeFrames
            // 
            this.changeFrames.Location = new System.Drawing.Point(109, 31);
            this.changeFrames.Name = "changeFrames";
            this.changeFrames.Size = new System.Drawing.Size(137, 27);
            this.changeFrames.TabIndex = 5;
            this.changeFrames.Text = "Add Frames";
            this.changeFrames.UseVisualStyleBackColor = true;
            this.changeFrames.Click += new System.EventHandler(this.changeFrames_Click);
            // 
            // framePreview
            // 
            this.framePreview.Location = new System.Drawing.Point(0, 0);
            this.framePreview.Name = "framePreview";
            this.framePreview.Size = new System.Drawing.Size(100, 100);
            this.framePreview.TabIndex = 1;
            this.framePreview.Click += new System.EventHandler(this.framePreview_Click);
            // 
            // AnimEditorElementControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Controls.Add(this.changeFrames);
            this.Controls.Add(this.delete);
            this.Controls.Add(this.animName);
            this.Controls.Add(this.nameLabel);
            this.Controls.Add(this.framePreview);
            this.DoubleBuffered = true;
            this.Name = "AnimEditorElementControl";
            this.Size = new System.Drawing.Size(598, 98);
            this.Load += new System.EventHandler(this.AnimEditorElementControl_Load);
            this.Click += new System.EventHandler(this.AnimEditorElementControl_Click);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.AnimEditorElementControl_Paint);
            this.ResumeLayout(false);
            this.PerformLayout();

        }


        #endregion

        private Sprite.FramePreview framePreview;
        private System.Windows.Forms.Label nameLabel;
        private System.Windows.Forms.TextBox animName;
        private System.Windows.Forms.Button delete;
        private System.Windows.Forms.Button changeFrames;
    }
}
