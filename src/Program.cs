using System;
using System.Windows.Forms;

namespace AppcmdUI
{
    public static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // Form1 runs the message loop on this thread; the process exits when that form closes.
            Application.Run(new Form1());
        }
    }
}
