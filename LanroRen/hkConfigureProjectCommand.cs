namespace LanroRen
{
    /// <summary>
    /// Shows the settings the loaded project is worked on with. A project file names only its
    /// asset folders, so its settings are the tool's options.
    /// </summary>
    [hkToolTip("Displays the Options dialog for the loaded project.\r\nThis is disabled if no project is loaded.")]
    [hkNonUndoableCommand]
    public class hkConfigureProjectCommand : hkCommand
    {
        public hkConfigureProjectCommand()
        {
        }

        public bool Enabled
        {
            get { return hkDataStore.ProjectLoaded; }
        }

        public string Name
        {
            get { return "Configure Project..."; }
        }

        public void Execute()
        {
            hkDataStore.DoConfigForm(string.Empty);
        }
    }
}
