/*
 * Application-wide message filter that calls every registered callback on each WM_MOUSEMOVE
 * (0x200). It returns false so the message still reaches its target.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace Sprite
{
	internal class MouseMonitor : IMessageFilter
	{
		static List<MouseMoveDelegate> m_callbacks = new List<MouseMoveDelegate>();

		public static void AddCallback(MouseMoveDelegate cb)
		{
			m_callbacks.Add(cb);
		}

		public static void RemoveCallback(MouseMoveDelegate cb)
		{
			m_callbacks.Remove(cb);
		}

		public bool PreFilterMessage(ref Message m)
		{
			if(m.Msg == 0x200)
			{
				foreach(MouseMoveDelegate cb in m_callbacks)
				{
					cb();
				}
			}
			return false;
		}
	}
}
