using System;
using System.Windows.Forms;

namespace LanroRen
{
    static class Program
    {
        /// <summary>
        /// The main entry point of the animation tool. An error that reaches the message loop is
        /// shown and logged, and the tool goes on.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.ThreadException += delegate(object sender, System.Threading.ThreadExceptionEventArgs e)
            {
                hkDataStore.Log.AddError(e.Exception.Message);
                MessageBox.Show(e.Exception.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            };
            Application.Run(new hkMainForm());
        }
    }
}
