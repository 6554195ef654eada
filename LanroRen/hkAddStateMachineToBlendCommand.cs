using System.Windows.Forms;

namespace LanroRen
{
    /// <summary>
    /// hkAddStateMachineToBlendCommand adds a state machine to the selected blend. Clips are chosen in a dialog, which become child states of the new state machine.
    /// </summary>
    [hkUndoDescription("Add State Machine to Blend...")]
    [hkToolTip("Adds a state machine to the selected blend. Clips are chosen in a dialog, which become child states of the new state machine.")]
    public class hkAddStateMachineToBlendCommand : hkBlendNodeCommand
    {
        /// <summary>
        /// Passes the blend to the base class, which stores it and enables the command only for an
        /// hkBlend.
        /// </summary>
        public hkAddStateMachineToBlendCommand(hkBlend blend) : base(blend)
        {
        }

        public override string Name
        {
            get
            {
                return "State Machine...";
            }
        }

        /// <summary>
        /// Returns false because AddStateMachineToNode makes the graph change directly.
        /// </summary>
        public override bool RequiresRebuild
        {
            get
            {
                return false;
            }
        }

        public override void Execute()
        {
            // The new state machine is added under the blend, in the blend's first owning file.
            hkGeneratorCommandUtils.AddStateMachineToNode(BlendNode, BlendNode.ParentFile.QuickDeref(0));
        }
    }
}
