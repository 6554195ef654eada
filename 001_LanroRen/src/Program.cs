using System;
using System.Windows.Forms;

namespace LanroRen
{
    static class Program
    {
        /// <summary>
        /// The main entry point of the animation tool.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new hkMainForm());
        }
    }
}
