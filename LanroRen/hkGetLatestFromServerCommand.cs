using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace LanroRen
{
    /// <summary>
    /// Encapsulation of a call to get latest version from server for a RefFile, which updates the RefFile based on the result.
    /// </summary>
    [hkToolTip("Get latest version of the file from the server.")]
    [hkNonUndoableCommand(true)]
    public class hkGetLatestFromServerCommand : hkSourceControlCommand
    {
        /// <summary>
        /// The constructor for a command acting on a single RefFile.
        /// </summary>
        public hkGetLatestFromServerCommand(hkRefFile refFile)
            : base(refFile)
        {
        }

        /// <summary>
        /// The constructor for a command acting on multiple RefFiles.
        /// </summary>
        public hkGetLatestFromServerCommand(List<hkRefFile> refFiles)
            : base(refFiles)
        {
        }

        /// <summary>
        /// Enabled if any of the files is on the server.
        /// </summary>
        public override bool Enabled
        {
            get
            {
                foreach (hkRefFile refFile in m_refFiles)
                {
                    // Enabled when any file in the list is on the server.
                    if (refFile.SourceControlData.IsOnServer)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Name of the command.
        /// </summary>
        public override string Name
        {
            get { return "Get Latest Version"; }
        }

        /// <summary>
        /// Execute the Get Latest.
        /// </summary>
        public override void Execute()
        {
            if (m_refFiles == null)
            {
                return;
            }
            // ask the user about leaving changes.
            if (!hkDataStore.PromptForFileRefresh(m_refFiles, true))
            {
                return;
            }
            // The in-memory data is reloaded only after a successful sync, so it never shows files
            // that failed to sync.
            OperationSuccessful = hkSourceControlSystem.GetSourceControlSystem().SyncFilesToHead(m_refFiles);
            if (OperationSuccessful)
            {
                // Refresh the files in the dataset.
                string[] list = new string[m_refFiles.Count];
                for (int i = 0; i < m_refFiles.Count; ++i )
                {
                    list[i] = m_refFiles[i].LongFilename;
                }
                hkDataStore.RefreshFiles(list, false);
            }
        }
    }
}
