/*
 * Creates a new project. After the user deals with unsaved changes, it shows the new-project
 * dialog; on OK it loads the project and, if loading succeeded, saves it right away.
 */
namespace LanroRen
{
    [hkNonUndoableCommand]//Update the top menu after this command is done
    [hkToolTip("Creates a new project")]
    public class hkNewProjectCommand : hkCommand
    {
        public hkNewProjectCommand()
        {
        }

        #region hkRightClickMenu.ICommand implementation
        public string Name
        {
            get
            {
                return "New Project...";
            }
        }

        public bool Enabled
        {
            get
            {
                return true;
            }
        }

        public void Execute()
        {
            // A false result from the save-changes prompt stops the command before the dialog
            // opens.
            if (!hkSaveChangesForm.DoSaveChangesForm())
            {
                return;
            }

            // The using block disposes the dialog whether or not the user pressed OK.
            using (hkNewProjectForm dlg = new hkNewProjectForm())
            {
                //Create the project
                if(dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // load the new project
                    hkDataStore.LoadProject("", true);
                    // If loading leaves no project loaded, the save is skipped.
                    if (hkDataStore.ProjectLoaded)
                    {
                        // and save it
                        hkDataStore.SaveProject(null);
                    }
                }
            }
        }
        #endregion hkRightClickMenu.ICommand implementation
    }
}
