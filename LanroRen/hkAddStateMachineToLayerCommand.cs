using System.Windows.Forms;

namespace LanroRen
{
    /// <summary>
    /// hkAddStateMachineToLayerCommand adds a state machine to the selected layer. Clips are chosen in a dialog, which become child states of the new state machine.
    /// </summary>
    [hkUndoDescription("Add State Machine to Layer Generator...")]
    [hkToolTip("Adds a state machine to the selected layer generator. Clips are chosen in a dialog, which become child states of the new state machine.")]
    public class hkAddStateMachineToLayerCommand : hkLayerGeneratorNodeCommand
    {
        public hkAddStateMachineToLayerCommand(hkLayerGenerator layerGenerator) : base(layerGenerator)
        {
        }

        public override string Name
        {
            get
            {
                return "State Machine...";
            }
        }

        public override bool Enabled
        {
            get
            {
                // Does not check the node's type, unlike the base class. Execute's cast can then
                // pass null to AddStateMachineToNode.
                return m_baseNode != null;
            }
        }

        public override bool RequiresRebuild
        {
            get
            {
                return false;
            }
        }

        public override void Execute()
        {
            // Uses the node through the hkIHasGeneratorChildren interface, not as a layer
            // generator.
            hkGeneratorCommandUtils.AddStateMachineToNode(m_baseNode as hkIHasGeneratorChildren, m_baseNode.ParentFile.QuickDeref(0));
        }
    }
}
