using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace LanroRen
{
    /// <summary>
    /// Does the work of adding a state with a generator such as a blend underneath. The generator is chosen in a dialog.
    /// </summary>
    [hkToolTip("Creates a new state containing child of a type not listed in the other commands.")]
    [hkUndoDescription("Add Generator to State Machine...")]
    public class hkAddStateWithGeneratorCommand : hkStateMachineCommand
    {
        /// <summary>
        /// The constructor.
        /// </summary>
        public hkAddStateWithGeneratorCommand(hkStateMachine stateMachine)
            : base(stateMachine)
        {
        }

        /// <summary>
        /// The name of this command.
        /// </summary>
        public override string Name
        {
            get { return "Generator..."; }
        }

        /// <summary>
        /// Return false as this command does not require a rebuild.
        /// </summary>
        public override bool RequiresRebuild
        {
            get { return false; }
        }

        /// <summary>
        /// Execute the command.
        /// </summary>
        public override void Execute()
        {
            // Check to see if we have a valid state machine.
            if (StateMachine == null)
            {
                return;
            }
            hkRefFile refFile = StateMachine.ParentFile.QuickDeref(0);
            if (refFile == null )
            {
                return;
            }
            hkBaseNode childNode = null;
            hkSelectObjectsForm userForm = new hkSelectObjectsForm("Select Node", false, false, true, hkClassEnum.hkGenerator, refFile);
            // Lists generators from the file, sorted, as the selectable targets.
            List<hkIRefFileItem> generators = refFile.LooselyEnumItems(typeof(hkIGeneratorCLI), "", 1, -1);
            generators.Sort(new hkIRefFileItemComparer());
            hkSelectObjectsForm.AppendList(userForm.TargetList, generators);
            // Generators that would create a cycle with this state machine are put on the ignore
            // list.
            userForm.IgnoreList = hkDataStore.GetCircularDependencies(StateMachine, userForm.TargetList);
            if (userForm.ShowDialog() == DialogResult.OK)
            {
                // Only the first selection is used, and only if it is a generator. Anything else
                // leaves childNode null, and nothing is added.
                if (userForm.NewSelectionTargets.Count > 0 && userForm.NewSelectionTargets[0] != null && userForm.NewSelectionTargets[0].OwnerObj is hkIGeneratorCLI)
                {
                    childNode = userForm.NewSelectionTargets[0].OwnerObj as hkBaseNode;
                }
            }
            userForm.Dispose();
            bool targetIsSingleUse = false;
            hkBaseNode newState = null;
            if (childNode != null)
            {
                newState = StateMachine.AddState(childNode, Point.Empty);
                // RefCount below 2 means the new state is the child's only parent.
                targetIsSingleUse = childNode.ParentNodes.RefCount < 2;
            }
            if (newState != null)
            {
                // Selects the machine, then the new state, then its child, so the selection ends
                // up on the child inside the new state.
                hkDataStore.Selection.SelectExistingObjectOrParent(StateMachine, true);
                hkDataStore.Selection.SelectChild(newState);
                hkDataStore.Selection.SelectChild(childNode);
                hkDataStore.FixGraphOnNewNodesAdded(targetIsSingleUse, refFile);
            }
        }
    }
}
