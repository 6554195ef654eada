using System.Collections.Generic;
using System.Windows.Forms;

namespace LanroRen
{
    /// <summary>
    /// Encapsulation of a call to export all content forcibly.
    /// </summary>
    [hkToolTip("Does a full export of all the runtime assets for the current project.\r\nUnlike File > Export All, this command will always overwrite the target assets even if they are newer or have a read-only status.")]
    [hkNonUndoableCommand]
    public class hkForceExportAllCommand : hkCommand
    {
        #region - Public Properties -
        /// <summary>
        /// Enabled only when a project is loaded.
        /// </summary>
        public bool Enabled
        {
            get { return hkDataStore.ProjectLoaded; }
        }

        /// <summary>
        /// Name of the command.
        /// </summary>
        public string Name
        {
            get { return "Force Export All"; }
        }
        #endregion

        /// <summary>
        /// Constructor.
        /// </summary>
        public hkForceExportAllCommand()
        {
        }

        #region - Execute - 
        /// <summary>
        /// At any time this operation may be requested.
        /// First we rebuild the project.
        /// Then if that wasn't cancelled we export it.
        /// </summary>
        public void Execute()
        {
            // The save-rebuild flag is set only for the length of the rebuild call, and cleared
            // before the save prompt.
            hkDataStore.RebuildingForSave = true;
            hkDataStore.RebuildAllGraphs();
            hkDataStore.RebuildingForSave = false;
            // Returning false from the save-changes dialog cancels the export.
            if (!hkSaveChangesForm.DoSaveChangesForm())
            {
                return;
            }
            // Null file and config lists are passed for an export of everything. The trailing
            // flags force overwrites, as the tooltip describes.
            hkDataStore.Export(null, null, false, true, true);
        }
        #endregion
    }
}
