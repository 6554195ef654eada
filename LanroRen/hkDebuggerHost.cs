using System.Windows.Forms;

namespace LanroRen
{
    /// <summary>
    /// The remote debugger as the main window hosts it: a debugger window holding the front end,
    /// and the connect dialog on it, made the first time they are asked for and shown again after.
    /// The front end runs on WPF, so where WPF is missing (Mono) making them throws.
    /// </summary>
    public class hkDebuggerHost
    {
        private Form m_debuggerForm;
        private ConnectDialog m_connectDialog;

        /// <summary>
        /// Shows the debugger window and the connect dialog, made the first time (the debugger
        /// window owned by the owner, so it closes with it and its front end ends its threads).
        /// </summary>
        public void ShowConnectDialog(Form owner)
        {
            if (m_connectDialog == null)
            {
                Create(owner);
            }
            m_debuggerForm.Show();
            m_connectDialog.Show();
            m_connectDialog.Activate();
        }

        /// <summary>
        /// Tells the connect dialog the tool's current character; the dialog ignores ids the game
        /// doesn't have.
        /// </summary>
        public void CurrentCharacterChanged()
        {
            if (m_connectDialog != null && hkDataStore.CurrentCharacter != null)
            {
                m_connectDialog.CurrentCharacterChanged(hkDataStore.CurrentCharacter.DebugId);
            }
        }

        /// <summary>
        /// Makes the debugger in the order its code needs: the front end's simulation handler hooks
        /// the WPF application, its options are read from the settings registered first, and they
        /// are applied once the window is shown (its handle made). The dialog's ShowCharacter
        /// makes the shown character the tool's current one; the front end's camera follows it.
        /// </summary>
        private void Create(Form owner)
        {
            if (System.Windows.Application.Current == null)
            {
                new System.Windows.Application();
            }
            hkVdbSetOptionsUtil.InitializeVdbFrontEndOptions(null);
            hkVdbFrontEnd frontEnd = new hkVdbFrontEnd(true, true);
            hkDataStore.VdbFrontEnd = frontEnd;
            frontEnd.Dock = DockStyle.Fill;
            frontEnd.OnOptionsButtonClick = delegate { hkDataStore.DoConfigForm(string.Empty); };
            Form debuggerForm = new Form();
            debuggerForm.Text = "Remote Debugger";
            debuggerForm.Size = new System.Drawing.Size(800, 600);
            debuggerForm.Owner = owner;
            debuggerForm.Controls.Add(frontEnd);
            debuggerForm.Show();
            hkVdbSetOptionsUtil.SetVdbFrontEndOptions(frontEnd, null);
            hkVdbSetOptionsUtil.SetViewportOptions(frontEnd, frontEnd.Viewport, true);

            ConnectDialog connectDialog = new ConnectDialog(frontEnd.VdbClient, frontEnd.BehaviorClient, frontEnd);
            connectDialog.ConnectingCallback = frontEnd.ConnectionHandler.ConnectToRemoteSimulation;
            connectDialog.DisconnectingCallback = frontEnd.ConnectionHandler.DisconnectRemoteSimulation;
            connectDialog.ShowingCharacterCallback += frontEnd.OnActiveCharacterChanged;
            connectDialog.Owner = debuggerForm;
            debuggerForm.FormClosing += HideOnClose;
            connectDialog.FormClosing += HideOnClose;
            m_debuggerForm = debuggerForm;
            m_connectDialog = connectDialog;
        }

        /// <summary>
        /// Closing either window hides it, so the next ShowConnectDialog shows it again.
        /// </summary>
        private static void HideOnClose(object sender, FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                ((Form)sender).Hide();
            }
        }
    }
}
