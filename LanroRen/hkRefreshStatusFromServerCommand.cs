using System.Collections.Generic;
using System.Windows.Forms;

namespace LanroRen
{
    /// <summary>
    /// Encapsulation of a call to get the current status from server for a RefFile, which updates the RefFile based on the result.
    /// </summary>
    [hkToolTip("Refresh file information from the server.")]
    [hkNonUndoableCommand(true)]
    public class hkRefreshStatusFromServerCommand : hkSourceControlCommand
    {
        /// <summary>
        /// The constructor for a command acting on a single RefFile.
        /// </summary>
        public hkRefreshStatusFromServerCommand(hkRefFile refFile)
            : base(refFile)
        {
            // Cached source-control data is cleared by default before each status refresh.
            ResetData = true;
        }
        /// <summary>
        /// The constructor for a command acting on multiple RefFiles.
        /// </summary>
        public hkRefreshStatusFromServerCommand(List<hkRefFile> refFiles)
            : base(refFiles)
        {
            ResetData = true;
        }

        public override bool Enabled
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Name of the command.
        /// </summary>
        public override string Name
        {
            get { return "Refresh Status From Server"; }
        }

        /// <summary>
        /// Get whether to reset the data.
        /// </summary>
        public bool ResetData{ get; set;}

        /// <summary>
        /// Execute the Get the Status.
        /// </summary>
        public override void Execute()
        {
            if (m_refFiles == null)
            {
                return;
            }
            if (ResetData)
            {
                // Resetting first means the update rebuilds each file's source-control data from
                // scratch.
                foreach(hkRefFile refFile in m_refFiles)
                {
                    if (refFile.SourceControlData != null)
                    {
                        refFile.SourceControlData.Reset();
                    }
                }
            }
            // Get the data.
            hkDataStore.UpdateFromSourceControl(m_refFiles);
            // Always reports success, whatever the update returned.
            OperationSuccessful = true;
        }
    }
}
