using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace LanroRen
{
    /// <summary>
    /// Encapsulation of a call to check out RefFiles from the server.
    /// </summary>
    public class hkCheckOutFromServerCommand : hkSourceControlCommand
    {
        /// <summary>
        /// The constructor for a command acting on a single RefFile.
        /// </summary>
        public hkCheckOutFromServerCommand(hkRefFile refFile)
            : base(refFile)
        {
        }

        /// <summary>
        /// The constructor for a command acting on multiple RefFiles.
        /// </summary>
        public hkCheckOutFromServerCommand(List<hkRefFile> refFiles)
            : base(refFiles)
        {
        }

        /// <summary>
        /// This file requires a checkout.
        /// </summary>
        public override bool Enabled
        {
            get
            {
                foreach (hkRefFile refFile in m_refFiles)
                {
                    // Enabled when at least one file is on the server and not yet opened for edit.
                    if (refFile.SourceControlData.IsOnServer && !refFile.SourceControlData.OpenedForEdit)
                    {
                        return true;
                    }
                }
                return false;
            }
        }
        

        /// <summary>
        /// Name of the command
        /// </summary>
        public override string Name
        {
            get { return "Check Out"; }
        }

        /// <summary>
        /// Execute the Check Out.
        /// </summary>
        public override void Execute()
        {
            if (m_refFiles == null || m_refFiles.Count < 1)
            {
                return;
            }
            // All files are checked out in one call. The source-control view is refreshed only
            // when that call succeeds.
            OperationSuccessful = hkSourceControlSystem.GetSourceControlSystem().CheckOutFile(m_refFiles);
            if (OperationSuccessful)
            {
                hkMessagePump.Send(null, "RefreshSourceControl");
            }
        }
    }
}
