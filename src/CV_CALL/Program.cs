using System;
using System.Windows.Forms;

namespace CV_CALL
{
    static class Program
    {
        /// <summary>
        /// Passed to the start form at launch.
        /// </summary>
        static string wer = "1.08";
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            // Must run before any window is created, otherwise it throws
            // InvalidOperationException.
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Form_start(wer));
        }
    }
}
