/*
 * Offers a check-in for one or more reference files. It is enabled when any file is opened for add
 * or edit. It runs the submit dialog and refreshes the files' source-control data only when the
 * submit succeeds.
 */
using System.Windows.Forms;
using System.Collections.Generic;

namespace LanroRen
{
    public class hkCheckInToServerCommand : hkSourceControlCommand
    {
        public hkCheckInToServerCommand(hkRefFile refFile) : base(refFile) {}

        public hkCheckInToServerCommand(List<hkRefFile> refFiles) : base(refFiles) { }

        public override bool Enabled
        {
            get 
            {
                // One matching file is enough to enable the command; an empty list yields false.
                foreach (var refFile in m_refFiles)
                {
                    if (refFile.SourceControlData.OpenedForAdd ||
                        refFile.SourceControlData.OpenedForEdit)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public override string Name { get { return "Check In..."; } }

        public override void Execute()
        {
            hkSourceControlSubmitForm frm = new hkSourceControlSubmitForm();
            OperationSuccessful = frm.DoDialog(m_refFiles);
            if (OperationSuccessful)
            {
                hkDataStore.UpdateFromSourceControl(m_refFiles);
            }
        }
    }
}
