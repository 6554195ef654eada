/*
 * Exports the loaded project's assets. Every graph is rebuilt with the save-rebuild flag raised,
 * then the save-changes dialog runs. The export happens only if that dialog returns true.
 */
using System.Windows.Forms;
using LanroRen;
using CommonDialogs;

namespace LanroRen
{
    /// <summary>
    /// Rebuilds all graphs and exports the project's assets for use by the runtime.
    /// </summary>
    [hkNonUndoableCommand]
    [hkToolTip("Exports assets for use by the runtime.\r\n The settings in the Configure Project dialog determine which assets types are exported, their format (binary or XML), and the folders they are written to.")]
    public class hkExportAllCommand : hkCommand
    {
        public hkExportAllCommand()
        {
        }

        public bool Enabled
        {
            get { return hkDataStore.ProjectLoaded; }
        }

        public string Name
        {
            get { return "Export All"; }
        }

        public void Execute()
        {
            // The flag stays raised only for the rebuild and is cleared before the dialog appears.
            hkDataStore.RebuildingForSave = true;
            hkDataStore.RebuildAllGraphs();
            hkDataStore.RebuildingForSave = false;

            // A false result cancels the export, but the rebuild has already run.
            if (!hkSaveChangesForm.DoSaveChangesForm())
            {
                return;
            }

            hkDataStore.Export(null, null, false, false, false);
        }
    }
}
