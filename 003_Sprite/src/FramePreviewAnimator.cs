/*
 * Drives a FramePreview from a WinForms timer. When the anim index is a valid animation, it steps
 * through that animation's frames by each frame's FrameDelay. When the index is past the last
 * animation, it cycles through every frame in the sprite's frame dictionary at a fixed rate.
 * Elapsed time is converted into 16 ms ticks, with the remainder carried to the next event.
 * Setting Sprite, Frame or AnimIndex redisplays the current frame. Start creates a fresh timer,
 * and Stop drops it and shows frame 0.
 */
using System;
using System.Linq;
using System.Windows.Forms;

namespace Sprite
{
	class FramePreviewAnimator
	{
		SpriteDataContainer m_sprite_data;
		FramePreview m_frame_preview;
		Timer m_timer;

		public int AnimIndex { set { m_anim_index = value; m_anim_frame = 0; UpdateFrame(); } }

		public SpriteDataContainer Sprite
		{
			set
			{
				m_sprite_data = value;
				UpdateFrame();
			}
		}

		public FramePreview Frame
		{
			set
			{
				m_frame_preview = value;
				UpdateFrame();
			}
		}

		int m_anim_index = 0, m_anim_frame = 0;

		int m_frame_timer = 0;
		int m_ticks = 0;
		int m_extra_ms = 0;
		int m_frame_ms = 0;
		int m_extra_hold_frames = 0;

		private void timer_Tick(object sender, EventArgs e)
		{
			if(m_sprite_data == null || m_anim_index == -1)
				return;
			// unchecked keeps the difference correct when Environment.TickCount wraps around.
			int ms = unchecked(Environment.TickCount - m_ticks);
			m_ticks = Environment.TickCount;
			ms += m_extra_ms;
			// Under 16 ms nothing counts and the time is carried; for example, 40 ms becomes 2
			// ticks with 8 ms carried.
			if(ms <= 15)
			{
				m_extra_ms = ms;
				return;
			}
			int ticks = ms / 16;
			m_frame_timer += ticks;
			m_extra_ms = ms % 16;

			m_extra_hold_frames--;

			//Should we animate a frame in the frame list?
			if(m_anim_index >= m_sprite_data.SpriteSave.Anims.Count)
			{
				//Animate frames
				if(m_frame_timer >= 7)
				{
					m_anim_frame++;
					if(m_anim_frame >= m_sprite_data.GetFrameCount())
						m_anim_frame = 0;
					UpdateFrame();
					m_frame_timer = 0;
				}
			}
			//We're in an animation
			else
			{
				// Advances when the index has run past the animation's end or the frame's
				// FrameDelay, counted in 16 ms ticks, has elapsed.
				if(m_anim_frame >= m_sprite_data.SpriteSave.Anims[m_anim_index].Frames.Count ||
				   m_sprite_data.SpriteSave.Anims[m_anim_index].Frames[m_anim_frame].FrameDelay <= m_frame_timer)
				{
					int frame_hold_ms = unchecked(Environment.TickCount - m_frame_ms);
					int anim_count = m_sprite_data.SpriteSave.Anims[m_anim_index].Frames.Count;
					//If we're on the last frame of the animation and we're supposed to hold, wait for the extra hold frames
					if(m_anim_frame + 1 >= anim_count && m_extra_hold_frames > 0)
					{
						// m_extra_hold_frames is reset to 20 at each advance and drops by one per
						// counted timer event, so the last frame lingers until it runs out before
						// wrapping to frame 0.
						return;
					}

					m_frame_ms = Environment.TickCount;
					m_anim_frame++;
					if(m_anim_frame >= anim_count)
						m_anim_frame = 0;
					UpdateFrame();
					m_frame_timer = 0;
					//Add 20 extra frames to hold
					m_extra_hold_frames = 20;
				}
			}
		}

		/// <summary>
		/// Any running timer is replaced, and the time baseline is reset so the first tick does not
		/// count time spent stopped.
		/// </summary>
		public void Start()
		{
			if(m_timer != null)
			{
				m_timer.Stop();
				m_timer = null;
			}
			if(m_timer == null)
			{
				m_ticks = Environment.TickCount;
				m_extra_ms = 0;
				m_timer = new Timer();
				// Interval 1 only asks for the fastest ticks; real spacing varies, which is why
				// elapsed time is measured with TickCount.
				m_timer.Interval = 1;
				m_timer.Tick += new EventHandler(timer_Tick);
				m_timer.Start();
			}
		}

		public void Stop()
		{
			if(m_timer != null)
			{
				m_timer.Stop();
				m_timer = null;
				m_anim_frame = 0;
				UpdateFrame();
			}
		}

		public void UpdateFrame()
		{
			if(m_frame_preview != null)
			{
				if(m_anim_index >= m_sprite_data.SpriteSave.Anims.Count)
				{
					// timer_Tick steps the frame; this only shows it, starting over when frames
					// were removed.
					if(m_anim_frame >= m_sprite_data.GetFrameCount())
						m_anim_frame = 0;
					FrameData frame_data_ = m_sprite_data.GetFrameData(m_anim_frame);
					if(frame_data_ != null)
						m_frame_preview.Frame = frame_data_;
				}
				else if(m_anim_index != -1 && m_anim_frame < m_sprite_data.SpriteSave.Anims[m_anim_index].Frames.Count)
				{
					// Frames are looked up by hash; an unknown hash leaves the preview showing its
					// previous frame.
					Int64 frame_hash = m_sprite_data.SpriteSave.Anims[m_anim_index].Frames[m_anim_frame].FrameHash;
					FrameData frame_data;
					m_sprite_data.Frames.TryGetValue(frame_hash, out frame_data);
					if(frame_data != null)
						m_frame_preview.Frame = frame_data;
				}
			}
		}
	}
}
