/*
 * Adds a transition to each selected state, using either a newly created event or one the user
 * picks in a dialog. Null states are skipped, as are states with no parent file or whose first
 * parent node is not a state machine. After each transition is added, the graph is fixed up for
 * that state's file.
 */
using System.Windows.Forms;

namespace LanroRen
{
    /// <summary>
    /// This is a command encapsulating the addition of a wildcard transition.
    /// </summary>
    [hkUndoDescription("Add Wild-Card Transitions To Here")]
    [hkToolTip("Creates one or more new wildcard transitions to the selected state(s).\r\nThis is enabled when there are is one or more states selected.")]
    public class hkCreateWildcardTransitionsToStatesCommand : hkMultipleStatesCommand
    {
        /// <summary>
        /// When true, each state gets its own new event with no dialog. When false, the user picks
        /// an event for each state.
        /// </summary>
        private bool m_autoCreateEvent;
        private float m_transitionDuration;
        
        /// <summary>
        /// The Constructor.
        /// </summary>
        public hkCreateWildcardTransitionsToStatesCommand(hkState[] states, bool autoCreateEvent, float transitionDuration)
            : base(states)
        {
            m_autoCreateEvent = autoCreateEvent;
            m_transitionDuration = transitionDuration;
        }

        /// <summary>
        /// The name of this
        /// </summary>
        public override string Name
        {
            get 
            {
                return "Wild-Card";
            }
        }

        /// <summary>
        /// Execute the command.
        /// </summary>
        public override void Execute()
        {
            if (States == null || States.Length == 0)
            {
                return;
            }
            foreach(hkState state in States)
            {
                if (state == null)
                {
                    continue;
                }
                hkRefFile refFile = state.ParentFile.QuickDeref(0);
                if (refFile == null)
                {
                    continue;
                }
                hkStateMachine stateMachine = state.ParentNodes.QuickDeref(0) as hkStateMachine;
                if (stateMachine == null)
                {
                    continue;
                }
                hkEvent evt = null;
                bool attemptedToMakeEvent = false;
                // Each auto-created event is announced straight away, so selecting three states
                // creates three separate events.
                if (m_autoCreateEvent)
                {
                    evt = hkDataStore.CreateObject(typeof(hkEvent), refFile, (int)hkPositionedBaseNode.Size.TINY) as hkEvent;
                    hkDataStore.SendObjectsAddedMessage(evt, false);
                }
                else
                {
                    // The prompt quotes the state's name so the user knows which state this dialog
                    // is for.
                    string User_Message = "Select Event for Wildcard Transition to \"" + state.Name + "\"";
                    DialogResult result = hkSelectObjectsForm.GetUserChosenEvent(refFile, 
                                                                                 out evt, 
                                                                                 ref attemptedToMakeEvent,
                                                                                  true,
                                                                                  User_Message);
                    // Abort ends the whole loop, so later states get no transition but earlier
                    // ones keep theirs. Cancel skips only this state.
                    if (result == DialogResult.Abort)
                    {
                        break;
                    }
                    else if (result == DialogResult.Cancel)
                    {
                        continue;
                    }
                }
                hkTransitionSetupInfo info = new hkTransitionSetupInfo();
                // The first argument is null, the state comes next, and setup info uses its
                // defaults. attemptedToMakeEvent stays false on the auto-create path.
                stateMachine.AddTransition(null, state, evt, info, attemptedToMakeEvent);
                // Fix-up runs once per added transition, not once at the end, with false as its
                // first argument.
                hkDataStore.FixGraphOnNewNodesAdded(false, refFile);
            }
        }
    }
}
