/*
 * Provides a window for editing one sprite frame's box data (collision, ground collision, two
 * damage layers, hit box) and its anchors, with a preview, drawing tools, zoom and frame stepping.
 * On load, the sprite's TileSheetMode decides which tabs remain: tile sheets keep the collision
 * and ground-collision tabs, other sprites keep the damage, hit box and anchor tabs. The form owns
 * the current frame in m_frame_data. ChangeFrame swaps that frame into the preview and every
 * editor control, then UpdateFlags syncs the mirror and rotate checkboxes with the frame's
 * metadata. Tool, zoom and grid changes go out to several editors at once, while clipboard, undo,
 * copy and delete act only on the control returned by GetCurrentFrameControl. Closing the form
 * calls SaveOut on the box controls that were initialized for the current mode.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Sprite
{
    public class FrameEditor : Form
    {
        /// <summary>
        /// Dispose releases this container only when it is non-null.
        /// </summary>
        private IContainer components = null;

        private ToolStrip toolStrip;
        private TabControl tabControl;
        private TabPage collision;
        private TabPage groundCollision;
        private TabPage damage1;
        private TabPage damage2;
        private TabPage hitbox;
        private GroupBox groupBox1;
        /// <summary>
        /// Each box editor edits one SpriteFrameDataType. All five are created in
        /// InitializeComponent, but FrameEditor_Load calls Init only on those that belong to the
        /// current mode.
        /// </summary>
        private FrameBoxEditorControl frameEditorControlCollision;
        private CheckBox drawGridCheck;
        private ToolStripButton toolStripButtonZoomIn;
        private ToolStripButton toolStripButtonZoomOut;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripButton toolStripButtonPencil;
        private ToolStripButton toolStripButtonRectangle;
        private FrameBoxEditorControl frameEditorControlGroundCollision;
        private FrameBoxEditorControl frameEditorControlDamage1;
        private FrameBoxEditorControl frameEditorControlDamage2;
        private FrameBoxEditorControl frameEditorControlHitBox;
        private ToolStripButton toolStripButtonSelect;
        private ToolStripButton toolStripButtonEdge;
        /// <summary>
        /// The preview draws the current frame with the metadata of one box type, chosen by a bit
        /// mask in ShowMetaDataTypes.
        /// </summary>
        private FramePreview framePreview;
        private Button copyFromPrevious;
        private Button deleteCurrent;
        private Button prevFrame;
        private Button nextFrame;
        private CheckBox mirrorHorz;
        private CheckBox mirrorVert;
        private CheckBox allowRotate;
        private TabPage anchors;
        /// <summary>
        /// The anchor editor is used only when TileSheetMode is off. It takes part in zoom and
        /// frame changes but not in tool selection or grid redraws.
        /// </summary>
        private FrameAnchorEditorContainer frameAnchorEditor;

        /// <summary>
        /// This is the shared sprite container. It supplies TileSheetMode, the Frames dictionary
        /// keyed by frame hash, and SpriteSave with the per-frame metadata and the grid setting.
        /// </summary>
        SpriteDataContainer m_sprite_data;
        /// <summary>
        /// This is the frame being edited; ChangeFrame replaces it. The flag handlers and
        /// UpdateFlags locate the metadata entry through its FrameHash.
        /// </summary>
        FrameData m_frame_data;

        /// <summary>
        /// The data is stored before the controls are built, but the editors are bound to it only
        /// later, in FrameEditor_Load.
        /// </summary>
        public FrameEditor(SpriteDataContainer sprite_data, FrameData frame_data)
        {
            m_sprite_data = sprite_data;
            m_frame_data = frame_data;

            InitializeComponent();
        }

        /// <summary>
        /// Event handlers are attached here, so tab selection and checkbox changes made later in
        /// FrameEditor_Load already run their handlers.
        /// </summary>
        private void InitializeComponent()
        {
            toolStrip = new ToolStrip();
            toolStripButtonZoomIn = new ToolStripButton();
            toolStripButtonZoomOut = new ToolStripButton();
            toolStripSeparator1 = new ToolStripSeparator();
            toolStripSeparator2 = new ToolStripSeparator();
            toolStripButtonRectangle = new ToolStripButton();
            toolStripButtonSelect = new ToolStripButton();
            toolStripButtonEdge = new ToolStripButton();
            toolStripButtonPencil = new ToolStripButton();
            tabControl = new TabControl();
            collision = new TabPage();
            frameEditorControlCollision = new FrameBoxEditorControl();
            groundCollision = new TabPage();
            frameEditorControlGroundCollision = new FrameBoxEditorControl();
            damage1 = new TabPage();
            frameEditorControlDamage1 = new FrameBoxEditorControl();
            damage2 = new TabPage();
            frameEditorControlDamage2 = new FrameBoxEditorControl();
            hitbox = new TabPage();
            frameEditorControlHitBox = new FrameBoxEditorControl();
            groupBox1 = new GroupBox();
            framePreview = new FramePreview();
            drawGridCheck = new CheckBox();
            copyFromPrevious = new Button();
            deleteCurrent = new Button();
            prevFrame = new Button();
            nextFrame = new Button();
            mirrorHorz = new CheckBox();
            mirrorVert = new CheckBox();
            allowRotate = new CheckBox();
            anchors = new TabPage();
            frameAnchorEditor = new FrameAnchorEditorContainer();
            toolStrip.SuspendLayout();
            tabControl.SuspendLayout();
            collision.SuspendLayout();
            groundCollision.SuspendLayout();
            damage1.SuspendLayout();
            damage2.SuspendLayout();
            hitbox.SuspendLayout();
            groupBox1.SuspendLayout();
            anchors.SuspendLayout();
            SuspendLayout();

            // toolStrip
            toolStrip.Dock = DockStyle.Right;
            toolStrip.GripStyle = ToolStripGripStyle.Hidden;
            toolStrip.Items.AddRange(new ToolStripItem[] {
                toolStripButtonZoomIn,
                toolStripButtonZoomOut,
                toolStripSeparator1,
                toolStripSeparator2,
                toolStripButtonRectangle,
                toolStripButtonSelect,
                toolStripButtonEdge,
                toolStripButtonPencil });
            toolStrip.Location = new Point(813, 0);
            toolStrip.Name = "toolStrip";
            toolStrip.Size = new Size(24, 469);
            toolStrip.TabIndex = 0;
            toolStrip.Text = "toolStrip";

            // toolStripButtonZoomIn
            toolStripButtonZoomIn.DisplayStyle = ToolStripItemDisplayStyle.Image;
            toolStripButtonZoomIn.Image = (Image)Icons.magnifier_zoom_in;
            toolStripButtonZoomIn.ImageTransparentColor = Color.Magenta;
            toolStripButtonZoomIn.Name = "toolStripButtonZoomIn";
            toolStripButtonZoomIn.Size = new Size(21, 20);
            toolStripButtonZoomIn.Text = "toolStripButtonZoomIn";
            toolStripButtonZoomIn.Click += new EventHandler(toolStripButtonZoomIn_Click);

            // toolStripButtonZoomOut
            toolStripButtonZoomOut.DisplayStyle = ToolStripItemDisplayStyle.Image;
            toolStripButtonZoomOut.Image = (Image)Icons.zoom_out;
            toolStripButtonZoomOut.ImageTransparentColor = Color.Magenta;
            toolStripButtonZoomOut.Name = "toolStripButtonZoomOut";
            toolStripButtonZoomOut.Size = new Size(21, 20);
            toolStripButtonZoomOut.Text = "toolStripButtonZoomOut";
            toolStripButtonZoomOut.Click += new EventHandler(toolStripButtonZoomOut_Click);

            // toolStripSeparator1
            toolStripSeparator1.Name = "toolStripSeparator1";
            toolStripSeparator1.Size = new Size(21, 6);

            // toolStripSeparator2
            toolStripSeparator2.Name = "toolStripSeparator2";
            toolStripSeparator2.Size = new Size(21, 6);

            // toolStripButtonRectangle
            toolStripButtonRectangle.DisplayStyle = ToolStripItemDisplayStyle.Image;
            toolStripButtonRectangle.Image = (Image)Icons.rectangle;
            toolStripButtonRectangle.ImageTransparentColor = Color.Magenta;
            toolStripButtonRectangle.Name = "toolStripButtonRectangle";
            toolStripButtonRectangle.Size = new Size(21, 20);
            toolStripButtonRectangle.Text = "Rectangle Draw Tool";
            toolStripButtonRectangle.Click += new EventHandler(toolStripButtonRectangle_Click);

            // toolStripButtonSelect
            toolStripButtonSelect.DisplayStyle = ToolStripItemDisplayStyle.Image;
            toolStripButtonSelect.Image = (Image)Icons.shape_square_select;
            toolStripButtonSelect.ImageTransparentColor = Color.Magenta;
            toolStripButtonSelect.Name = "toolStripButtonSelect";
            toolStripButtonSelect.Size = new Size(21, 20);
            toolStripButtonSelect.Text = "Select Rectangle Tool";
            toolStripButtonSelect.Click += new EventHandler(toolStripButtonSelect_Click);

            // toolStripButtonEdge
            toolStripButtonEdge.DisplayStyle = ToolStripItemDisplayStyle.Image;
            toolStripButtonEdge.Image = (Image)Icons.shape_edge_select;
            toolStripButtonEdge.ImageTransparentColor = Color.Magenta;
            toolStripButtonEdge.Name = "toolStripButtonEdge";
            toolStripButtonEdge.Size = new Size(21, 20);
            toolStripButtonEdge.Text = "Select Edge Tool";
            toolStripButtonEdge.Click += new EventHandler(toolStripButtonEdge_Click);

            // toolStripButtonPencil
            toolStripButtonPencil.DisplayStyle = ToolStripItemDisplayStyle.Image;
            toolStripButtonPencil.Image = (Image)Icons.pencil;
            toolStripButtonPencil.ImageTransparentColor = Color.Magenta;
            toolStripButtonPencil.Name = "toolStripButtonPencil";
            toolStripButtonPencil.Size = new Size(21, 20);
            toolStripButtonPencil.Text = "Pencil Draw Tool";
            toolStripButtonPencil.Click += new EventHandler(toolStripButtonPencil_Click);

            // tabControl
            tabControl.Controls.Add(collision);
            tabControl.Controls.Add(groundCollision);
            tabControl.Controls.Add(damage1);
            tabControl.Controls.Add(damage2);
            tabControl.Controls.Add(hitbox);
            tabControl.Controls.Add(anchors);
            tabControl.Location = new Point(207, 0);
            tabControl.Margin = new Padding(4, 4, 4, 4);
            tabControl.Name = "tabControl";
            tabControl.SelectedIndex = 0;
            tabControl.Size = new Size(592, 469);
            tabControl.TabIndex = 1;
            tabControl.SelectedIndexChanged += new EventHandler(tabControl_SelectedIndexChanged);

            // collision
            collision.Controls.Add(frameEditorControlCollision);
            collision.Location = new Point(4, 25);
            collision.Margin = new Padding(4, 4, 4, 4);
            collision.Name = "collision";
            collision.Padding = new Padding(4, 4, 4, 4);
            collision.Size = new Size(584, 440);
            collision.TabIndex = 0;
            collision.Text = "Collision";
            collision.UseVisualStyleBackColor = true;

            // frameEditorControlCollision
            frameEditorControlCollision.Location = new Point(0, 0);
            frameEditorControlCollision.Margin = new Padding(5, 5, 5, 5);
            frameEditorControlCollision.Name = "frameEditorControlCollision";
            frameEditorControlCollision.Size = new Size(519, 354);
            frameEditorControlCollision.TabIndex = 0;

            // groundCollision
            groundCollision.Controls.Add(frameEditorControlGroundCollision);
            groundCollision.Location = new Point(4, 25);
            groundCollision.Margin = new Padding(4, 4, 4, 4);
            groundCollision.Name = "groundCollision";
            groundCollision.Padding = new Padding(4, 4, 4, 4);
            groundCollision.Size = new Size(584, 440);
            groundCollision.TabIndex = 1;
            groundCollision.Text = "GroundCollision";
            groundCollision.UseVisualStyleBackColor = true;

            // frameEditorControlGroundCollision
            frameEditorControlGroundCollision.Location = new Point(-5, 0);
            frameEditorControlGroundCollision.Margin = new Padding(5, 5, 5, 5);
            frameEditorControlGroundCollision.Name = "frameEditorControlGroundCollision";
            frameEditorControlGroundCollision.Size = new Size(519, 354);
            frameEditorControlGroundCollision.TabIndex = 1;

            // damage1
            damage1.Controls.Add(frameEditorControlDamage1);
            damage1.Location = new Point(4, 25);
            damage1.Margin = new Padding(4, 4, 4, 4);
            damage1.Name = "damage1";
            damage1.Size = new Size(584, 440);
            damage1.TabIndex = 2;
            damage1.Text = "Damage 1";
            damage1.UseVisualStyleBackColor = true;

            // frameEditorControlDamage1
            frameEditorControlDamage1.Location = new Point(-5, 0);
            frameEditorControlDamage1.Margin = new Padding(5, 5, 5, 5);
            frameEditorControlDamage1.Name = "frameEditorControlDamage1";
            frameEditorControlDamage1.Size = new Size(519, 354);
            frameEditorControlDamage1.TabIndex = 1;

            // damage2
            damage2.Controls.Add(frameEditorControlDamage2);
            damage2.Location = new Point(4, 25);
            damage2.Margin = new Padding(4, 4, 4, 4);
            damage2.Name = "damage2";
            damage2.Size = new Size(584, 440);
            damage2.TabIndex = 3;
            damage2.Text = "Damage 2";
            damage2.UseVisualStyleBackColor = true;

            // frameEditorControlDamage2
            frameEditorControlDamage2.Location = new Point(-5, 0);
            frameEditorControlDamage2.Margin = new Padding(5, 5, 5, 5);
            frameEditorControlDamage2.Name = "frameEditorControlDamage2";
            frameEditorControlDamage2.Size = new Size(519, 354);
            frameEditorControlDamage2.TabIndex = 1;

            // hitbox
            hitbox.Controls.Add(frameEditorControlHitBox);
            hitbox.Location = new Point(4, 25);
            hitbox.Margin = new Padding(4, 4, 4, 4);
            hitbox.Name = "hitbox";
            hitbox.Size = new Size(584, 440);
            hitbox.TabIndex = 4;
            hitbox.Text = "Hit Box";
            hitbox.UseVisualStyleBackColor = true;

            // frameEditorControlHitBox
            frameEditorControlHitBox.Location = new Point(-5, 0);
            frameEditorControlHitBox.Margin = new Padding(5, 5, 5, 5);
            frameEditorControlHitBox.Name = "frameEditorControlHitBox";
            frameEditorControlHitBox.Size = new Size(519, 354);
            frameEditorControlHitBox.TabIndex = 1;

            // groupBox1
            groupBox1.Controls.Add(framePreview);
            groupBox1.Location = new Point(0, 0);
            groupBox1.Margin = new Padding(4, 4, 4, 4);
            groupBox1.Name = "groupBox1";
            groupBox1.Padding = new Padding(4, 4, 4, 4);
            groupBox1.Size = new Size(199, 190);
            groupBox1.TabIndex = 2;
            groupBox1.TabStop = false;
            groupBox1.Text = "Preview";

            // framePreview
            framePreview.Location = new Point(16, 27);
            framePreview.Margin = new Padding(5, 5, 5, 5);
            framePreview.Name = "framePreview";
            framePreview.Size = new Size(161, 145);
            framePreview.TabIndex = 0;

            // drawGridCheck
            drawGridCheck.AutoSize = true;
            drawGridCheck.Location = new Point(16, 204);
            drawGridCheck.Margin = new Padding(4, 4, 4, 4);
            drawGridCheck.Name = "drawGridCheck";
            drawGridCheck.Size = new Size(93, 21);
            drawGridCheck.TabIndex = 3;
            drawGridCheck.Text = "Draw Grid";
            drawGridCheck.UseVisualStyleBackColor = true;
            drawGridCheck.CheckedChanged += new EventHandler(drawGridCheck_CheckedChanged);

            // copyFromPrevious
            copyFromPrevious.Location = new Point(16, 327);
            copyFromPrevious.Margin = new Padding(4, 4, 4, 4);
            copyFromPrevious.Name = "copyFromPrevious";
            copyFromPrevious.Size = new Size(183, 46);
            copyFromPrevious.TabIndex = 4;
            copyFromPrevious.Text = "Copy From Previous Frame";
            copyFromPrevious.UseVisualStyleBackColor = true;
            copyFromPrevious.Click += new EventHandler(copyFromPrevious_Click);

            // deleteCurrent
            deleteCurrent.Location = new Point(16, 378);
            deleteCurrent.Margin = new Padding(4, 4, 4, 4);
            deleteCurrent.Name = "deleteCurrent";
            deleteCurrent.Size = new Size(183, 28);
            deleteCurrent.TabIndex = 5;
            deleteCurrent.Text = "Delete Current Data";
            deleteCurrent.UseVisualStyleBackColor = true;
            deleteCurrent.Click += new EventHandler(deleteCurrent_Click);

            // prevFrame
            prevFrame.Location = new Point(16, 431);
            prevFrame.Margin = new Padding(4, 4, 4, 4);
            prevFrame.Name = "prevFrame";
            prevFrame.Size = new Size(91, 28);
            prevFrame.TabIndex = 6;
            prevFrame.Text = "<<";
            prevFrame.UseVisualStyleBackColor = true;
            prevFrame.Click += new EventHandler(prevFrame_Click);

            // nextFrame
            nextFrame.Location = new Point(108, 431);
            nextFrame.Margin = new Padding(4, 4, 4, 4);
            nextFrame.Name = "nextFrame";
            nextFrame.Size = new Size(91, 28);
            nextFrame.TabIndex = 7;
            nextFrame.Text = ">>";
            nextFrame.UseVisualStyleBackColor = true;
            nextFrame.Click += new EventHandler(nextFrame_Click);

            // mirrorHorz
            mirrorHorz.AutoSize = true;
            mirrorHorz.Location = new Point(16, 233);
            mirrorHorz.Margin = new Padding(4, 4, 4, 4);
            mirrorHorz.Name = "mirrorHorz";
            mirrorHorz.Size = new Size(145, 21);
            mirrorHorz.TabIndex = 8;
            mirrorHorz.Text = "Mirror Horizontally";
            mirrorHorz.UseVisualStyleBackColor = true;
            mirrorHorz.CheckedChanged += new EventHandler(mirrorHorz_CheckedChanged);

            // mirrorVert
            mirrorVert.AutoSize = true;
            mirrorVert.Location = new Point(16, 261);
            mirrorVert.Margin = new Padding(4, 4, 4, 4);
            mirrorVert.Name = "mirrorVert";
            mirrorVert.Size = new Size(128, 21);
            mirrorVert.TabIndex = 9;
            mirrorVert.Text = "Mirror Vertically";
            mirrorVert.UseVisualStyleBackColor = true;
            mirrorVert.CheckedChanged += new EventHandler(mirrorVert_CheckedChanged);

            // allowRotate
            allowRotate.AutoSize = true;
            allowRotate.Location = new Point(16, 289);
            allowRotate.Margin = new Padding(4, 4, 4, 4);
            allowRotate.Name = "allowRotate";
            allowRotate.Size = new Size(119, 21);
            allowRotate.TabIndex = 10;
            allowRotate.Text = "Allow Rotation";
            allowRotate.UseVisualStyleBackColor = true;
            allowRotate.CheckedChanged += new EventHandler(allowRotate_CheckedChanged);

            // anchors
            anchors.Controls.Add(frameAnchorEditor);
            anchors.Location = new Point(4, 25);
            anchors.Name = "anchors";
            anchors.Size = new Size(584, 440);
            anchors.TabIndex = 5;
            anchors.Text = "Anchors";
            anchors.UseVisualStyleBackColor = true;

            // frameAnchorEditor
            frameAnchorEditor.Location = new Point(2, 3);
            frameAnchorEditor.Name = "frameAnchorEditor";
            frameAnchorEditor.Size = new Size(586, 444);
            frameAnchorEditor.TabIndex = 0;

            // FrameEditor
            AutoScaleDimensions = new SizeF(8F, 16F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(837, 469);
            Controls.Add(allowRotate);
            Controls.Add(mirrorVert);
            Controls.Add(mirrorHorz);
            Controls.Add(nextFrame);
            Controls.Add(prevFrame);
            Controls.Add(deleteCurrent);
            Controls.Add(copyFromPrevious);
            Controls.Add(drawGridCheck);
            Controls.Add(groupBox1);
            Controls.Add(tabControl);
            Controls.Add(toolStrip);
            Margin = new Padding(4, 4, 4, 4);
            Name = "FrameEditor";
            Text = "FrameEditor";
            FormClosed += new FormClosedEventHandler(FrameEditor_FormClosed);
            Load += new EventHandler(FrameEditor_Load);
            SizeChanged += new EventHandler(FrameEditor_SizeChanged);
            toolStrip.ResumeLayout(false);
            toolStrip.PerformLayout();
            tabControl.ResumeLayout(false);
            collision.ResumeLayout(false);
            groundCollision.ResumeLayout(false);
            damage1.ResumeLayout(false);
            damage2.ResumeLayout(false);
            hitbox.ResumeLayout(false);
            groupBox1.ResumeLayout(false);
            anchors.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }

        private void FrameEditor_Load(object sender, EventArgs e)
        {
            // KeyPreview lets the form see key events before the focused control does.
            KeyPreview = true;

            toolStripButtonPencil.Checked = false;
            // Rectangle starts checked to match the RectangleTool passed to every Init call below.
            toolStripButtonRectangle.Checked = true;
            toolStripButtonSelect.Checked = false;
            toolStripButtonEdge.Checked = false;

            // This runs before any editor is initialized. In tile-sheet mode it may add an empty
            // metadata entry for the opening frame.
            UpdateFlags();

            // Collision is selected first so the non-tile branch can move the selection off it
            // before removing it. In tile-sheet mode the selection is already on a tab that stays.
            tabControl.SelectedTab = collision;

            framePreview.Sprite = m_sprite_data;
            framePreview.Frame = m_frame_data;
            framePreview.ShowMetaDataForFrame = true;
            // Shifting 1 by the type's enum value gives a mask with only that bit set; for
            // example, a value of 3 gives 1u << 3 = 8.
            framePreview.ShowMetaDataTypes = 1u << (int)SpriteFrameDataType.Collision;

            if (!m_sprite_data.TileSheetMode)
            {
                // Left and Top are reset to 0 because the designer places these controls at x =
                // -5. FrameDataChangedCB redraws the preview after edits, and ChangeFrameFunc lets
                // the control switch frames for the whole form.
                frameEditorControlDamage1.Init(m_frame_data, m_sprite_data, SpriteFrameDataType.Damage1, FrameEditorTool.RectangleTool);
                frameEditorControlDamage1.Left = 0;
                frameEditorControlDamage1.Top = 0;
                frameEditorControlDamage1.FrameDataChangedCB = RefreshPreview;
                frameEditorControlDamage1.ChangeFrameFunc = ChangeFrame;

                frameEditorControlDamage2.Init(m_frame_data, m_sprite_data, SpriteFrameDataType.Damage2, FrameEditorTool.RectangleTool);
                frameEditorControlDamage2.Left = 0;
                frameEditorControlDamage2.Top = 0;
                frameEditorControlDamage2.FrameDataChangedCB = RefreshPreview;
                frameEditorControlDamage2.ChangeFrameFunc = ChangeFrame;

                frameEditorControlHitBox.Init(m_frame_data, m_sprite_data, SpriteFrameDataType.HitBox, FrameEditorTool.RectangleTool);
                frameEditorControlHitBox.Left = 0;
                frameEditorControlHitBox.Top = 0;
                frameEditorControlHitBox.FrameDataChangedCB = RefreshPreview;
                frameEditorControlHitBox.ChangeFrameFunc = ChangeFrame;

                // The anchor editor gets no callbacks, so its edits do not trigger RefreshPreview
                // through this form.
                frameAnchorEditor.Init(m_frame_data, m_sprite_data);
                frameAnchorEditor.Left = 0;
                frameAnchorEditor.Top = 0;

                // The first tab that stays is selected before the collision tabs are removed; under
                // Mono, removing the selected tab leaves the next page hidden. The selection change
                // fires tabControl_SelectedIndexChanged, which points the preview at that tab's
                // box type.
                tabControl.SelectedTab = damage1;
                tabControl.Controls.Remove(collision);
                tabControl.Controls.Remove(groundCollision);
            }
            else
            {
                // In tile-sheet mode only the two collision layers are bound; the damage, hit box
                // and anchor tabs are removed below.
                frameEditorControlCollision.Init(m_frame_data, m_sprite_data, SpriteFrameDataType.Collision, FrameEditorTool.RectangleTool);
                frameEditorControlCollision.Left = 0;
                frameEditorControlCollision.Top = 0;
                frameEditorControlCollision.FrameDataChangedCB = RefreshPreview;
                frameEditorControlCollision.ChangeFrameFunc = ChangeFrame;

                frameEditorControlGroundCollision.Init(m_frame_data, m_sprite_data, SpriteFrameDataType.GroundCollision, FrameEditorTool.RectangleTool);
                frameEditorControlGroundCollision.Left = 0;
                frameEditorControlGroundCollision.Top = 0;
                frameEditorControlGroundCollision.FrameDataChangedCB = RefreshPreview;
                frameEditorControlGroundCollision.ChangeFrameFunc = ChangeFrame;

                // Removing these tabs does not touch the selected collision tab, so the Mono
                // workaround used in the other branch is not needed here.
                tabControl.Controls.Remove(damage1);
                tabControl.Controls.Remove(damage2);
                tabControl.Controls.Remove(hitbox);
                tabControl.Controls.Remove(anchors);
            }

            // CheckedChanged fires only if this actually changes the box's state. When the saved
            // value is true, the handler writes it back and calls SetDataChanged.
            drawGridCheck.Checked = m_sprite_data.SpriteSave.DrawFrameGrid;

            // The size handler is called directly so the tab control and editors fit the window
            // once the final set of tabs is known.
            FrameEditor_SizeChanged(null, null);
        }

        /// <summary>
        /// SaveOut is called only on the box controls that Load initialized for the current mode.
        /// The anchor editor is not saved here.
        /// </summary>
        private void FrameEditor_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (!m_sprite_data.TileSheetMode)
            {
                frameEditorControlDamage1.SaveOut();
                frameEditorControlDamage2.SaveOut();
                frameEditorControlHitBox.SaveOut();
            }
            else
            {
                frameEditorControlCollision.SaveOut();
                frameEditorControlGroundCollision.SaveOut();
            }
        }

        /// <summary>
        /// The tab control fills the space between its left edge and the right-docked tool strip.
        /// With the designer sizes this is 837 − 207 − 24 = 606 pixels wide and the full 469 pixels
        /// tall.
        /// </summary>
        private void FrameEditor_SizeChanged(object sender, EventArgs e)
        {
            tabControl.Width = this.ClientRectangle.Width - tabControl.Left - toolStrip.Width;
            tabControl.Height = this.ClientRectangle.Height;

            // Every editor is sized to the selected page, including editors on removed tabs. All
            // pages share one size, so one page's client area is enough for all of them.
            frameEditorControlCollision.Width = tabControl.SelectedTab.ClientRectangle.Width;
            frameEditorControlCollision.Height = tabControl.SelectedTab.ClientRectangle.Height;
            frameEditorControlGroundCollision.Width = tabControl.SelectedTab.ClientRectangle.Width;
            frameEditorControlGroundCollision.Height = tabControl.SelectedTab.ClientRectangle.Height;
            frameEditorControlDamage1.Width = tabControl.SelectedTab.ClientRectangle.Width;
            frameEditorControlDamage1.Height = tabControl.SelectedTab.ClientRectangle.Height;
            frameEditorControlDamage2.Width = tabControl.SelectedTab.ClientRectangle.Width;
            frameEditorControlDamage2.Height = tabControl.SelectedTab.ClientRectangle.Height;
            frameEditorControlHitBox.Width = tabControl.SelectedTab.ClientRectangle.Width;
            frameEditorControlHitBox.Height = tabControl.SelectedTab.ClientRectangle.Height;
            frameAnchorEditor.Width = tabControl.SelectedTab.ClientRectangle.Width;
            frameAnchorEditor.Height = tabControl.SelectedTab.ClientRectangle.Height;
        }

        /// <summary>
        /// This sets or clears MirrorHorz in the current frame's metadata entry; nothing happens if
        /// the frame has no entry. The XOR runs only when the bit is set, so it always clears it.
        /// For example, flags 0b101 with the bit 0b001 become 0b100.
        /// </summary>
        private void mirrorHorz_CheckedChanged(object sender, EventArgs e)
        {
            SpriteFrameMetaData frame_meta_data;
            if (m_sprite_data.SpriteSave.FrameMetaData.TryGetValue(m_frame_data.FrameHash, out frame_meta_data))      
            {
                if (mirrorHorz.Checked)
                {
                    frame_meta_data.FrameFlags |= (byte)SpriteFrameFlags.MirrorHorz;
                }
                else if ((frame_meta_data.FrameFlags & (byte)SpriteFrameFlags.MirrorHorz) != 0)
                {
                    frame_meta_data.FrameFlags ^= (byte)SpriteFrameFlags.MirrorHorz;
                }
            }
        }

        /// <summary>
        /// This handler follows the same set-or-clear pattern as the horizontal one, using the
        /// MirrorVert bit.
        /// </summary>
        private void mirrorVert_CheckedChanged(object sender, EventArgs e)
        {
            SpriteFrameMetaData frame_meta_data;
            if (m_sprite_data.SpriteSave.FrameMetaData.TryGetValue(m_frame_data.FrameHash, out frame_meta_data))
            {
                if (mirrorVert.Checked)
                {
                    frame_meta_data.FrameFlags |= (byte)SpriteFrameFlags.MirrorVert;
                }
                else if ((frame_meta_data.FrameFlags & (byte)SpriteFrameFlags.MirrorVert) != 0)
                {
                    frame_meta_data.FrameFlags ^= (byte)SpriteFrameFlags.MirrorVert;
                }
            }
        }

        /// <summary>
        /// This handler follows the same set-or-clear pattern, using the AllowRotate bit.
        /// </summary>
        private void allowRotate_CheckedChanged(object sender, EventArgs e)
        {
            SpriteFrameMetaData frame_meta_data;
            if (m_sprite_data.SpriteSave.FrameMetaData.TryGetValue(m_frame_data.FrameHash, out frame_meta_data))
            {
                if (allowRotate.Checked)
                {
                    frame_meta_data.FrameFlags |= (byte)SpriteFrameFlags.AllowRotate;
                }
                else if ((frame_meta_data.FrameFlags & (byte)SpriteFrameFlags.AllowRotate) != 0)
                {
                    frame_meta_data.FrameFlags ^= (byte)SpriteFrameFlags.AllowRotate;
                }
            }
        }

        /// <summary>
        /// The preview is switched to show the newly selected tab's box type. On the anchors tab
        /// there is no box control, so the previous mask stays.
        /// </summary>
        private void tabControl_SelectedIndexChanged(object sender, EventArgs e)
        {
            FrameBoxEditorControl frameEditorControl = GetCurrentFrameControl();
            if (frameEditorControl != null)
            {
                framePreview.ShowMetaDataTypes = 1u << (int)frameEditorControl.Type;
            }
        }

        /// <summary>
        /// The setting is saved to the sprite and marked as changed, then each box editor is
        /// invalidated so it redraws with or without the grid.
        /// </summary>
        private void drawGridCheck_CheckedChanged(object sender, EventArgs e)
        {
            m_sprite_data.SpriteSave.DrawFrameGrid = drawGridCheck.Checked;
            m_sprite_data.SetDataChanged();
            frameEditorControlCollision.Invalidate();
            frameEditorControlGroundCollision.Invalidate();
            frameEditorControlDamage1.Invalidate();
            frameEditorControlDamage2.Invalidate();
            frameEditorControlHitBox.Invalidate();
        }

        /// <summary>
        /// Zoom is applied to all six editors so that switching tabs keeps the same scale.
        /// </summary>
        private void toolStripButtonZoomIn_Click(object sender, EventArgs e)
        {
            frameEditorControlCollision.IncreaseZoom();
            frameEditorControlGroundCollision.IncreaseZoom();
            frameEditorControlDamage1.IncreaseZoom();
            frameEditorControlDamage2.IncreaseZoom();
            frameEditorControlHitBox.IncreaseZoom();
            frameAnchorEditor.IncreaseZoom();
        }

        private void toolStripButtonZoomOut_Click(object sender, EventArgs e)
        {
            frameEditorControlCollision.DecreaseZoom();
            frameEditorControlGroundCollision.DecreaseZoom();
            frameEditorControlDamage1.DecreaseZoom();
            frameEditorControlDamage2.DecreaseZoom();
            frameEditorControlHitBox.DecreaseZoom();
            frameAnchorEditor.DecreaseZoom();
        }

        /// <summary>
        /// The four tool buttons act as a radio group: exactly one is checked. The chosen tool goes
        /// to all five box editors but not to the anchor editor.
        /// </summary>
        private void toolStripButtonPencil_Click(object sender, EventArgs e)
        {
            toolStripButtonPencil.Checked = true;
            toolStripButtonRectangle.Checked = false;
            toolStripButtonSelect.Checked = false;
            toolStripButtonEdge.Checked = false;

            frameEditorControlCollision.Tool = FrameEditorTool.PencilTool;
            frameEditorControlGroundCollision.Tool = FrameEditorTool.PencilTool;
            frameEditorControlDamage1.Tool = FrameEditorTool.PencilTool;
            frameEditorControlDamage2.Tool = FrameEditorTool.PencilTool;
            frameEditorControlHitBox.Tool = FrameEditorTool.PencilTool;
        }

        private void toolStripButtonRectangle_Click(object sender, EventArgs e)
        {
            toolStripButtonPencil.Checked = false;
            toolStripButtonRectangle.Checked = true;
            toolStripButtonSelect.Checked = false;
            toolStripButtonEdge.Checked = false;

            frameEditorControlCollision.Tool = FrameEditorTool.RectangleTool;
            frameEditorControlGroundCollision.Tool = FrameEditorTool.RectangleTool;
            frameEditorControlDamage1.Tool = FrameEditorTool.RectangleTool;
            frameEditorControlDamage2.Tool = FrameEditorTool.RectangleTool;
            frameEditorControlHitBox.Tool = FrameEditorTool.RectangleTool;
        }

        private void toolStripButtonSelect_Click(object sender, EventArgs e)
        {
            toolStripButtonPencil.Checked = false;
            toolStripButtonRectangle.Checked = false;
            toolStripButtonSelect.Checked = true;
            toolStripButtonEdge.Checked = false;

            frameEditorControlCollision.Tool = FrameEditorTool.SelectTool;
            frameEditorControlGroundCollision.Tool = FrameEditorTool.SelectTool;
            frameEditorControlDamage1.Tool = FrameEditorTool.SelectTool;
            frameEditorControlDamage2.Tool = FrameEditorTool.SelectTool;
            frameEditorControlHitBox.Tool = FrameEditorTool.SelectTool;
        }

        private void toolStripButtonEdge_Click(object sender, EventArgs e)
        {
            toolStripButtonPencil.Checked = false;
            toolStripButtonRectangle.Checked = false;
            toolStripButtonSelect.Checked = false;
            toolStripButtonEdge.Checked = true;

            frameEditorControlCollision.Tool = FrameEditorTool.EdgeTool;
            frameEditorControlGroundCollision.Tool = FrameEditorTool.EdgeTool;
            frameEditorControlDamage1.Tool = FrameEditorTool.EdgeTool;
            frameEditorControlDamage2.Tool = FrameEditorTool.EdgeTool;
            frameEditorControlHitBox.Tool = FrameEditorTool.EdgeTool;
        }

        /// <summary>
        /// This acts only on the box control of the selected tab. On the anchors tab
        /// GetCurrentFrameControl returns null and nothing happens.
        /// </summary>
        private void copyFromPrevious_Click(object sender, EventArgs e)
        {
            FrameBoxEditorControl frameEditorControl = GetCurrentFrameControl();
            if (frameEditorControl != null)
            {
                frameEditorControl.CopyFromPreviuosFrame();
            }
        }

        /// <summary>
        /// The user must confirm first; Cancel leaves the data untouched.
        /// </summary>
        private void deleteCurrent_Click(object sender, EventArgs e)
        {
            DialogResult result = MessageBox.Show("Delete current data?", "Confirm", MessageBoxButtons.OKCancel);
            if (result == DialogResult.OK)
            {
                FrameBoxEditorControl frameEditorControl = GetCurrentFrameControl();
                if (frameEditorControl != null)
                {
                    frameEditorControl.DeleteCurrent();
                }
            }
        }

        private void prevFrame_Click(object sender, EventArgs e)
        {
            PrevFrame();
        }

        private void nextFrame_Click(object sender, EventArgs e)
        {
            NextFrame();
        }

        /// <summary>
        /// This maps the selected tab to its box control. It returns null for the anchors tab or
        /// for any page not listed here, and every caller checks for that null.
        /// </summary>
        public FrameBoxEditorControl GetCurrentFrameControl()
        {
            TabPage currentTabPage = tabControl.SelectedTab;
            if (currentTabPage == collision)
            {
                return frameEditorControlCollision;
            }
            else if (currentTabPage == groundCollision)
            {
                return frameEditorControlGroundCollision;
            }
            else if (currentTabPage == damage1)
            {
                return frameEditorControlDamage1;
            }
            else if (currentTabPage == damage2)
            {
                return frameEditorControlDamage2;
            }
            else if (currentTabPage == hitbox)
            {
                return frameEditorControlHitBox;
            }
            return null;
        }

        /// <summary>
        /// This is handed to the box editors as FrameDataChangedCB, so any edit repaints the
        /// preview.
        /// </summary>
        void RefreshPreview()
        {
            framePreview.Invalidate();
        }

        /// <summary>
        /// A hash of 0 marks the last frame, so stepping forward from it does nothing.
        /// </summary>
        void NextFrame()
        {
            if (m_frame_data.NextFrameHash != 0)
            {
                ChangeFrame(m_frame_data.NextFrameHash);
            }
        }

        /// <summary>
        /// A hash of 0 marks the first frame, so stepping back from it does nothing.
        /// </summary>
        void PrevFrame()
        {
            if (m_frame_data.PrevFrameHash != 0)
            {
                ChangeFrame(m_frame_data.PrevFrameHash);
            }
        }

        /// <summary>
        /// If the hash is not found in Frames, the current frame and all controls stay as they
        /// were.
        /// </summary>
        void ChangeFrame(long frame_hash)
        {
            FrameData frame_data;

            if (m_sprite_data.Frames.TryGetValue(frame_hash, out frame_data))
            {
                // The field is updated first because UpdateFlags and the checkbox handlers it
                // triggers look up metadata through m_frame_data.FrameHash.
                m_frame_data = frame_data;

                framePreview.Frame = frame_data;
                // Every editor receives the new frame, whichever tab is visible, so switching tabs
                // afterwards shows the same frame.
                frameEditorControlCollision.ChangeFrame(frame_data);
                frameEditorControlGroundCollision.ChangeFrame(frame_data);
                frameEditorControlDamage1.ChangeFrame(frame_data);
                frameEditorControlDamage2.ChangeFrame(frame_data);
                frameEditorControlHitBox.ChangeFrame(frame_data);
                frameAnchorEditor.ChangeFrame(frame_data);

                // This runs last so the checkboxes reflect the new frame, and their handlers write
                // to that frame's entry rather than the old one.
                UpdateFlags();
            }
        }    

        /// <summary>
        /// Setting Checked here fires the three CheckedChanged handlers, which write the same bits
        /// back into the frame's metadata. A tile with no metadata entry gets an empty one, so the
        /// boxes show cleared and a later check has an entry to write to.
        /// </summary>
        void UpdateFlags()
        {
            // The mirror and rotate options are shown only for tile sheets.
            if (m_sprite_data.TileSheetMode)
            {
                mirrorHorz.Visible = true;
                mirrorVert.Visible = true;
                allowRotate.Visible = true;

                SpriteFrameMetaData frame_meta_data;
                if (m_sprite_data.SpriteSave.FrameMetaData.TryGetValue(m_frame_data.FrameHash, out frame_meta_data))
                {
                    mirrorHorz.Checked = ((frame_meta_data.FrameFlags & (byte)SpriteFrameFlags.MirrorHorz) != 0);
                    mirrorVert.Checked = ((frame_meta_data.FrameFlags & (byte)SpriteFrameFlags.MirrorVert) != 0);
                    allowRotate.Checked = ((frame_meta_data.FrameFlags & (byte)SpriteFrameFlags.AllowRotate) != 0);
                }
                else
                {
                    frame_meta_data = new SpriteFrameMetaData();
                    m_sprite_data.SpriteSave.FrameMetaData.Add(m_frame_data.FrameHash, frame_meta_data);
                    mirrorHorz.Checked = false;
                    mirrorVert.Checked = false;
                    allowRotate.Checked = false;
                }            
            }
            else
            {
                // For other sprites the checkboxes stay hidden and no metadata entry is created.
                mirrorHorz.Visible = false;
                mirrorVert.Visible = false;
                allowRotate.Visible = false;
            }
        }

        /// <summary>
        /// The contained components are released only on an explicit dispose, and the base form
        /// always cleans up its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Keys are compared with ==, so a shortcut matches only its exact modifier combination;
        /// for example, Ctrl+Shift+C does not match Ctrl+C.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            FrameBoxEditorControl frameEditorControl;

            // Clipboard, undo and delete keys go to the selected box control and return true so
            // the focused control does not handle them too. On the anchors tab they fall through
            // to the base handling.
            if (keyData == (Keys.Control | Keys.C))
            {
                frameEditorControl = GetCurrentFrameControl();
                if (frameEditorControl != null)
                {
                    frameEditorControl.CopySelection();
                    return true;
                }
            }

            if (keyData == (Keys.Control | Keys.X))
            {
                frameEditorControl = GetCurrentFrameControl();
                if (frameEditorControl != null)
                {
                    frameEditorControl.CutSelection();
                    return true;
                }
            }

            if (keyData == (Keys.Control | Keys.V))
            {
                frameEditorControl = GetCurrentFrameControl();
                if (frameEditorControl != null)
                {
                    frameEditorControl.PasteSelection();
                    return true;
                }            
            }

            if (keyData == (Keys.Control | Keys.Z))
            {
                frameEditorControl = GetCurrentFrameControl();
                if (frameEditorControl != null)
                {
                    frameEditorControl.UndoCheckpoint();
                    return true;
                }
            }

            if (keyData == (Keys.Control | Keys.Y))
            {
                frameEditorControl = GetCurrentFrameControl();
                if (frameEditorControl != null)
                {
                    frameEditorControl.RedoCheckpoint();
                    return true;
                }
            }

            // Delete and Backspace both remove the current selection.
            if (keyData == (Keys.Delete) || keyData == (Keys.Back))
            {
                frameEditorControl = GetCurrentFrameControl();
                if (frameEditorControl != null)
                {
                    frameEditorControl.DeleteSelection();
                    return true;
                }
            }

            // Single-letter tool keys switch tools through the button handlers but do not return
            // true, so the key still continues to base handling.
            if (keyData == (Keys.P))
            {
                toolStripButtonPencil_Click(null, null);
            }

            if (keyData == (Keys.R))
            {
                toolStripButtonRectangle_Click(null, null);
            }

            if (keyData == (Keys.S))
            {
                toolStripButtonSelect_Click(null, null);
            }

            if (keyData == (Keys.E))
            {
                toolStripButtonEdge_Click(null, null);
            }

            // Period steps forward and comma steps back, through the same checks as the arrow
            // buttons.
            if (keyData == (Keys.OemPeriod))
            {
                NextFrame();
            }

            if (keyData == (Keys.Oemcomma))
            {
                PrevFrame();
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }
    }
}
