using System;
using System.Windows.Forms;

namespace Sprite
{
	static class Program
	{
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main()
		{
			// Both calls must come before the first window is created or they have no effect.
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			// Blocks until the SpriteEditor window closes.
			Application.Run(new SpriteEditor());
		}
	}
}
