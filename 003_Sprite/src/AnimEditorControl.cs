/*
 * Lays out a vertical, scrollable list of child controls: one element control per animation in the
 * sprite data and, for each expanded animation, one frame control per frame, indented below it.
 * SetupComponents brings the list in line with the data. It reuses existing controls by position,
 * creates any that are missing and disposes the extras, then raises the anim-changed callback.
 * Each child control gets SetupComponents as its own callback, so a change made inside a child
 * rebuilds the whole list. Sprite must be set before SetupComponents runs.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Imaging;

namespace Sprite
{
    public partial class AnimEditorControl : UserControl
    {
        private SpriteDataContainer m_sprite_data;
		private List<AnimControl> m_anim_controls = new List<AnimControl>();
		private AnimChangedDelegate m_anim_changed_cb;

		/// <summary>
		/// Pairs an animation's element control with the frame controls shown under it; its
		/// position in m_anim_controls is the animation index.
		/// </summary>
		private class AnimControl
		{
			public AnimEditorElementControl AnimElement;
			public List<AnimEditorFrameElementControl> Frames = new List<AnimEditorFrameElementControl>();
		}

        public AnimEditorControl()
        {
            InitializeComponent();
        }

        private void AnimEditorControl_Load(object sender, EventArgs e)
        {
        }

		/// <summary>
		/// Removes and disposes every child control and starts an empty list, so the next
		/// SetupComponents creates everything anew.
		/// </summary>
		public void Reset()
		{
			int count = m_anim_controls.Count;
			for(int i1 = 0; i1 < count; ++i1)
			{
				foreach(AnimEditorFrameElementControl frame in m_anim_controls[i1].Frames)
				{
					this.Controls.Remove(frame);
					frame.Dispose();
				}
				this.Controls.Remove(m_anim_controls[i1].AnimElement);
				m_anim_controls[i1].AnimElement.Dispose();
			}
			m_anim_controls = new List<AnimControl>();
		}

		public SpriteDataContainer Sprite
		{
			set
			{
				m_sprite_data = value;
			}
		}

		public AnimChangedDelegate AnimChanged
		{
			set
			{
				m_anim_changed_cb = value;
			}
		}

        public void SetupComponents()
        {
			int i1 = 0;
			// AutoScrollPosition.Y is zero or negative when scrolled, so the first control stays
			// at the scrolled origin; once controls exist, the first one's current location
			// already carries the scroll offset.
			int pos_y = this.AutoScrollPosition.Y;
			if(m_anim_controls.Count > 0)
			{
				pos_y = m_anim_controls[0].AnimElement.Location.Y;
			}

			foreach(SpriteAnimation sa in m_sprite_data.SpriteSave.Anims)
			{
				AnimControl ac;
				//Create or reuse the anim
				if(m_anim_controls.Count <= i1)
				{
					AnimEditorElementControl anim = new AnimEditorElementControl(m_sprite_data, i1, SetupComponents);
					this.SuspendLayout();
					this.Controls.Add(anim);
					this.ResumeLayout();
					ac = new AnimControl();
					ac.AnimElement = anim;
					m_anim_controls.Add(ac);

				}
				else
				{
					ac = m_anim_controls[i1];
				}
				// A reused control may have shown another index before animations were removed, so
				// its index is refreshed on every pass.
				ac.AnimElement.AnimIndex = i1;
				ac.AnimElement.Location = new Point(0, pos_y);
				pos_y += ac.AnimElement.Height;

				int i2 = 0;
				// A collapsed animation counts as zero frames, which makes the loop below dispose
				// all its frame controls; for example, collapsing an animation with 3 shown frames
				// removes all 3.
				int frame_count = sa.Expanded ? sa.Frames.Count : 0;
				for(i2 = 0; i2 < frame_count; ++i2)
				{
					AnimEditorFrameElementControl fe;
					if(ac.Frames.Count <= i2)
					{
						fe = new AnimEditorFrameElementControl(m_sprite_data, i1, i2, SetupComponents);
						this.SuspendLayout();
						this.Controls.Add(fe);
						this.ResumeLayout();
						ac.Frames.Add(fe);
					}
					else
					{
						fe = ac.Frames[i2];
					}
					fe.Location = new Point(50, pos_y);
					fe.UpdateFrame(i1, i2);

					pos_y += fe.Height;
				}
				// i2 is not advanced because RemoveAt shifts the next control into slot i2; the
				// loop ends when the list shrinks to i2 entries.
				for(; i2 < ac.Frames.Count; )
				{
					this.Controls.Remove(ac.Frames[i2]);
					ac.Frames[i2].Dispose();
					ac.Frames.RemoveAt(i2);
				}
				i1++;
			}

			// Same pattern for controls of animations that no longer exist: i1 stays put while
			// entries are removed.
			for(; i1 < m_anim_controls.Count; )
			{
				this.Controls.Remove(m_anim_controls[i1].AnimElement);
				m_anim_controls[i1].AnimElement.Dispose();
				foreach(AnimEditorFrameElementControl fe in m_anim_controls[i1].Frames)
				{
					this.Controls.Remove(fe);
					fe.Dispose();
				}
				m_anim_controls.RemoveAt(i1);
			}
			if(m_anim_changed_cb != null)
			{
				m_anim_changed_cb();
			}
        }

        private void RemoveComponents()
        {
			//Remove the UI elements
			foreach(AnimControl ac in m_anim_controls)
			{
				this.Controls.Remove(ac.AnimElement);
				ac.AnimElement.Dispose();
				foreach(AnimEditorFrameElementControl fe in ac.Frames)
				{
					this.Controls.Remove(fe);
					fe.Dispose();
				}
			}
        }
    }
}
