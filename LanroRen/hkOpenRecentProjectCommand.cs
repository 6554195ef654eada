using System.Windows.Forms;

namespace LanroRen
{
    /// <summary>
    /// Loads up a recently-opened Project.
    /// </summary>
    [hkToolTip("Opens a recently-opened project with the displayed name.")]
    [hkNonUndoableCommand]
    public class hkOpenRecentProjectCommand : hkCommand
    {
        /// <summary>
        /// The path doubles as the menu text, so the full path is shown.
        /// </summary>
        private string m_fullpath;
        
        public hkOpenRecentProjectCommand(string fullpath)
        {
            m_fullpath = fullpath;
        }

        #region hkCommand Members

        public bool Enabled
        {
            get 
            {
                return true;
            }
        }

        public string Name
        {
            get
            {
                return m_fullpath;
            }
        }

        public bool OperationSuccessful
        {
            get;
            protected set;
        }

        public void Execute()
        {
            // An empty path does nothing. A missing file shows a warning and asks nothing about
            // saving: the load fails at once, which drops it from the recent projects.
            if (m_fullpath == string.Empty)
            {
                return;
            }
            if (!System.IO.File.Exists(m_fullpath))
            {
                MessageBox.Show("Could not find project " + m_fullpath, "Havok Animation Tool", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                OperationSuccessful = hkDataStore.LoadProject(m_fullpath, false);
                return;
            }
            // If the user cancels the save-changes prompt, the current project stays loaded and
            // OperationSuccessful is left unchanged.
            if (!hkSaveChangesForm.DoSaveChangesForm())
            {
                return;
            }
            OperationSuccessful = hkDataStore.LoadProject(m_fullpath, false);
        }

        #endregion
    }
}
