/*
 * Selects a state's root child node when that node is a clip. Nothing is selected for other child
 * types, and the command only changes the selection.
 */
using System.Windows.Forms;

namespace LanroRen
{
    public class hkSelectClipsWithinStateRootOnlyCommand : hkStateCommand
    {
        public hkSelectClipsWithinStateRootOnlyCommand(hkState state) : base(state) {}

        public override string Name
        {
            get { return "Select Clips Within State (Root Only)"; }
        }

        public override bool Enabled
        {
            get { return State != null && State.Child != null; }
        }

        public override bool RequiresRebuild
        {
            get { return false; }
        }

        public override void Execute()
        {
            if (State == null)
            {
                return;
            }

            // Only the direct child is examined, not clips deeper in the tree below it.
            if (State.ChildNode.QuickDeref(0) is hkClip)
            {
                hkDataStore.Selection.SelectChild(State.ChildNode.QuickDeref(0));
            }
        }
    }
}
