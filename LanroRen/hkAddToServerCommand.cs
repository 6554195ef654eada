/*
 * Adds one or several files to source control through the active source control system. A
 * source-control refresh is requested only when the add reports success. The command is enabled as
 * soon as any held file is not yet on the server, and its name becomes plural when more than one
 * file is held.
 */
using System.Collections.Generic;

namespace LanroRen
{
    public class hkAddToServerCommand : hkSourceControlCommand
    {
        public hkAddToServerCommand(hkRefFile refFile)
            : base(refFile)
        {
        }

        public hkAddToServerCommand(List<hkRefFile> refFiles)
            : base(refFiles)
        {
        }

        public override bool Enabled
        {
            get
            {
                // With an empty list the loop finds nothing and the command stays disabled.
                foreach (hkRefFile refFile in m_refFiles)
                {
                    // if any of the files are not on the server, allow the add
                    if (!refFile.SourceControlData.IsOnServer)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public override string Name
        {
            get { return "Add File" + (m_refFiles.Count > 1 ? "s" : ""); }
        }

        public override void Execute()
        {
            if (m_refFiles == null || m_refFiles.Count < 1)
            {
                return;
            }

            // The whole list goes into one AddFile call, including files already on the server.
            // The call's result is kept in OperationSuccessful.
            OperationSuccessful = hkSourceControlSystem.GetSourceControlSystem().AddFile(m_refFiles);
            if (OperationSuccessful)
            {
                // The refresh message is sent with a null sender, and only after a successful add.
                hkMessagePump.Send(null, "RefreshSourceControl");
            }
        }
    }
}
