/*
 * Application entry point. It starts the MapEditor window on an STA thread, as Windows Forms
 * requires. Unhandled UI-thread exceptions are written to the console instead of raising the
 * default error dialog, so the editor keeps running.
 */
using System;
using System.Windows.Forms;

namespace SpriteMapEditor
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.ThreadException += new System.Threading.ThreadExceptionEventHandler(ExcHandler);
            Application.Run(new MapEditor());
        }

        public static void ExcHandler(object sender, System.Threading.ThreadExceptionEventArgs e)
        {
            Console.WriteLine(e.Exception.ToString());
        }
    }
}
