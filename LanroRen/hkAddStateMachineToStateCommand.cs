/*
 * Fills an empty state with a new state machine built from animations the user chooses. Execute
 * asks the dialog for clips in the state's own file and creates a medium state machine there. It
 * adds one state per clip at cascading graph positions, then makes the machine the state's child
 * generator. Only when states were actually added does it select the new machine and update the
 * graph for the new nodes.
 */
using System.Windows.Forms;
using System.Drawing;

using LanroRen;
using CommonDialogs;

namespace LanroRen
{
    [hkToolTip("Adds a new state machine as the child of the selected empty state.")]
    [hkUndoDescription("Add State Machine to State...")]
    public class hkAddStateMachineToStateCommand : hkStateCommand
    {
        public hkAddStateMachineToStateCommand(hkState state)
            : base(state)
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
                // Offered only while the state has no child node, so adding a machine never
                // replaces an existing child.
                return (State != null) && (State.ChildNode.RefCount == 0); 
            }
        }

        public override bool RequiresRebuild { get { return false; } }

        public override void Execute()
        {
            if (null == State)
            {
                return;
            }

            hkRefFile rf = State.ParentFile.QuickDeref(0);
            if (null == rf)
            {
                return;
            }

            hkClip[] clips = hkChooseAnimationForm.GetClipsFromUserChosenAnimations(rf);

            // A null clip array leaves the state untouched and creates no state machine.
            if (clips != null)
            {
                hkStateMachine newStateMachine = hkDataStore.CreateObject(hkClassEnum.StateMachine, rf, (int)hkPositionedBaseNode.Size.MEDIUM)
                    as hkStateMachine;
                for (int i = 0; i < clips.Length; i++)
                {
                    newStateMachine.AddState(clips[i], hkScreenUtils.GetCascadingPointForGraphViewNode(i));
                }
                State.AddNewChildGenerator(newStateMachine);
                //Select it... and if it has a child add it to the graph
                //Do this because this is a new addition.
                if (newStateMachine.States.RefCount > 0)
                {
                    hkDataStore.Selection.SelectChild(newStateMachine);
                    hkDataStore.FixGraphOnNewNodesAdded(true, rf);
                }

                return;
            }
        }
    }
}
