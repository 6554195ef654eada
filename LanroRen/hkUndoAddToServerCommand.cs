/*
 * Asks the source control system to revert a pending add for one or more ref files. On success it
 * broadcasts RefreshSourceControl so that views showing source control state can refresh.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace LanroRen
{
    public class hkUndoAddToServerCommand : hkSourceControlCommand
    {
        public hkUndoAddToServerCommand(hkRefFile refFile) : base(refFile) {}
        public hkUndoAddToServerCommand(List<hkRefFile> refFiles) : base(refFiles) {}

        public override bool Enabled
        {
            get
            {
                // Enabled as soon as any one file is opened for add. Execute still passes every
                // file to UndoAddFile.
                foreach (hkRefFile refFile in m_refFiles)
                {
                    if (refFile.SourceControlData.OpenedForAdd)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public override string Name
        {
            get { return "Undo Add"; }
        }

        public override void Execute()
        {
            if (m_refFiles == null || m_refFiles.Count < 1)
            {
                return;
            }

            // The result is kept in OperationSuccessful, and that value decides whether the
            // refresh message below is sent.
            OperationSuccessful = hkSourceControlSystem.GetSourceControlSystem().UndoAddFile(m_refFiles);

            if (OperationSuccessful)
            {
                hkMessagePump.Send(null, "RefreshSourceControl");
            }
        }
    }
}
