/*
 * Opens a project after the user deals with unsaved changes. If a filename was given at
 * construction, it loads that file directly; otherwise it calls hkDataStore.OpenProject.
 */
namespace LanroRen
{
    [hkNonUndoableCommand]//Update the menu and the changed status if this is undone
    [hkToolTip("Opens a new project from disk.")]
    public class hkOpenProjectCommand : hkCommand
    {
        /// <summary>
        /// Null means no file was given. The field is protected, so derived classes can set it.
        /// </summary>
        protected string m_filename = null;

        public hkOpenProjectCommand()
        {
        }

        public hkOpenProjectCommand(string filename)
        {
            m_filename = filename;
        }

        #region hkRightClickMenu.ICommand implementation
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
                return "Open Project...";
            }
        }

        public void Execute()
        {
            // A false result from the prompt stops the command before anything is loaded.
            if (!hkSaveChangesForm.DoSaveChangesForm())
            {
                return;
            }

            if (m_filename != null)
            {
                // Passes false here, while the new-project command loads with an empty name and
                // true.
                hkDataStore.LoadProject(m_filename, false);
            }
            else
            {
                hkDataStore.OpenProject();
            }
        }
        #endregion hkRightClickMenu.ICommand implementation
    }
}
