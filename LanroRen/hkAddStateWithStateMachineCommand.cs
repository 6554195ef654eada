/*
 * Builds a new state machine whose states wrap clips the user picks in a dialog, then nests it
 * inside a new state of the command's state machine. The dialog and the new machine both use the
 * first parent file of that state machine. Afterwards the selection is reset to the owning state
 * machine and the new state, a SelectionChange message is sent, and the graph is adjusted for the
 * added nodes.
 */
using System.Linq;
using System.Drawing;

namespace LanroRen
{
    /*
        Create a sub state machine. 
    */
    [hkToolTip("Creates a new state containing a state machine.")]
    [hkUndoDescription("Add State Machine to State Machine...")]
    public class hkAddStateWithStateMachineCommand : hkStateMachineCommand
    {
        public hkAddStateWithStateMachineCommand(hkStateMachine stateMachine)
            : base(stateMachine)
        {
        }

        public override string Name
        {
            get { return "State Machine..."; }
        }

        public override bool RequiresRebuild
        {
            get { return false; }
        }

        public override void Execute()
        {
            if (StateMachine == null)
            {
                return;
            }

            hkRefFile parRefFile = StateMachine.ParentFile.QuickDeref(0);
            if (parRefFile == null)
            {
                return;
            }
            
            // A null result skips all of the creation below.
            hkClip[] clips = hkChooseAnimationForm.GetClipsFromUserChosenAnimations(parRefFile);
            
            if (clips != null)
            {
                // Create state machine and add clips as states inside it
                hkStateMachine newStateMachine = 
                    hkDataStore.CreateObject(hkClassEnum.StateMachine, parRefFile, (int)hkPositionedBaseNode.Size.MEDIUM) as hkStateMachine;

                for (int i = 0; i < clips.Length; i++)
                {
                    // Each clip's state is placed at a cascading point derived from its index i,
                    // so positions differ per clip.
                    newStateMachine.AddState(clips[i], hkScreenUtils.GetCascadingPointForGraphViewNode(i));
                }
                
                // Create a nesting state with the new state machine
                hkState nestedState = StateMachine.AddState(newStateMachine, Point.Empty);

                hkDataStore.Selection.SelectExistingObjectOrParent(StateMachine, true); // from any ref
                hkDataStore.Selection.SelectChild(nestedState);
                hkMessagePump.Send(this, "SelectionChange", null, null, null);

                hkDataStore.FixGraphOnNewNodesAdded(true, parRefFile);
            }
        }
    }
}
