/*
 * Dialog that shows an AnimFrameSelectorControl for the given sprite data, preloaded with a list
 * of selected frames, and closes with OK. On load it hands both to the control, then lays it out;
 * on every resize the control fills the client area above the OK button, which sits in the
 * bottom-right corner.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Sprite
{
    public partial class AnimFrameSelector : Form
    {
		private AnimFrameSelectorControl animFrameSelectorControl;
		private Button ok;
		private SpriteDataContainer m_sprite_data;
		private List<long> m_selected_frames;

        public AnimFrameSelector(SpriteDataContainer sprite_data, List<long> selected_frames)
        {
			m_sprite_data = sprite_data;
			m_selected_frames = selected_frames;
            InitializeComponent();
        }

		private void AnimFrameSelector_Load(object sender, EventArgs e)
		{
			animFrameSelectorControl.Sprite = m_sprite_data;
			animFrameSelectorControl.SetSelectedFrames(m_selected_frames);
			// Called directly with nulls to apply the first layout; the handler ignores its
			// arguments.
			AnimFrameSelector_SizeChanged(null, null);
		}

		private void AnimFrameSelector_SizeChanged(object sender, EventArgs e)
		{
			animFrameSelectorControl.Width = this.ClientRectangle.Width;
			// Leaves one pixel of overlap with the button: a 348-high client area and a 31-high
			// button give a 318-high control.
			animFrameSelectorControl.Height = this.ClientRectangle.Height - ok.Height + 1;

			ok.Left = this.ClientRectangle.Width - ok.Width;
			ok.Top = this.ClientRectangle.Height - ok.Height;
		}

		private void ok_Click(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.OK;
			this.Close();
		}
    }
}
