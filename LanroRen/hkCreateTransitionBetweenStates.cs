/*
 * Creates a transition between two states of the same state machine. The instance command checks
 * that exactly two states share one file and one parent state machine, then calls the static
 * CreateOneTransition, which other code can also call directly. CreateOneTransition gets an event,
 * either auto-created or chosen by the user, and gathers the source state's clips. It then asks a
 * setup dialog for the transition settings, optionally adds event triggers to those clips, and
 * finally has the state machine add the transition. Each refused step returns null, and the event
 * picker's dialog result comes back through an out parameter.
 */
using System.Windows.Forms;

namespace LanroRen
{
    [hkToolTip("Creates a transitions between the given states.")]
    public class hkCreateTransitionBetweenStates : hkMultipleStatesCommand
    {
        public hkCreateTransitionBetweenStates(hkState[] states)
            : base(states)
        {
        }

        #region hkRightClickMenu.IMenuCommand implementation
        public override bool Enabled
        {
            get
            {
                // Disable this command- it has been disabled previously as well, but now we formally
                // disable it
                return false;
            }
        }

        public override string Name
        {
            get
            {
                return "Create a transition between two states";
            }
        }

        public override void Execute()
        {
            // Exactly two states are required. States[0] is used as the source and States[1] as
            // the target.
            if (States == null || States.Length != 2)
            {
                return;
            }

            //ensure the two states are on the same file
            hkRefFile stateFile = States[0].ParentFile.QuickDeref(0);
            if (stateFile == null)
            {
                return;
            }

            // The first state's file and state machine are the reference that the loop compares
            // every state against, the first state included.
            hkStateMachine stateMachine = States[0].ParentNodes.QuickDeref(0) as hkStateMachine;
            if (stateMachine == null)
            {
                return;
            }

            //ensure both states are on the same state machine
            foreach (hkState state in States)
            {
                if (state.ParentFile.QuickDeref(0) != stateFile)
                {
                    return;
                }
                if ((state.ParentNodes.QuickDeref(0) as hkStateMachine) != stateMachine)
                {
                    return;
                }
            }

            DialogResult dlgResult;
            // Loopback is allowed and no abort is offered here. The returned transition and the
            // dialog result are both discarded.
            CreateOneTransition(stateMachine, States[0], States[1], true, false, out dlgResult);
        }

        public static hkTransition CreateOneTransition(hkStateMachine stateMachine, hkState fromState, hkState toState,
            bool allowLoopback, bool enableAbort, out DialogResult dialogResult)
        {
            // Starts as None, so a caller sees None when an early return or the auto-create path
            // skips the event dialog.
            dialogResult = DialogResult.None;

            //Create a new transition
            if (stateMachine == null || stateMachine.ParentFile.RefCount == 0)
            {
                return null;
            }

            // When loopback is disallowed, a transition from a state to itself returns null.
            if (!allowLoopback && fromState == toState)
            {
                return null;
            }

            bool eventExists = false;
            hkEvent newEvent;

            //Select Event Dialog box
            System.Collections.Generic.List<hkIRefFileItem> events = toState.ParentFile.Deref(0).EnumItems(typeof(hkEvent), "", 1, 1);

            if (AutoCreateEvent())
            {
                // The auto-created event goes into the state machine's first parent file at TINY
                // size, and eventExists stays false.
                newEvent = hkDataStore.CreateObject(typeof(hkEvent), stateMachine.ParentFile.QuickDeref(0), (int)hkPositionedBaseNode.Size.TINY) as hkEvent;
                hkDataStore.SendObjectsAddedMessage(newEvent, false);
            }
            else
            {
                string tip = "Select Event for Transition From \"" + fromState.Name + "\" to \"" + toState.Name + "\"";
                // The picker works on the target state's file. Abort or Cancel returns null, and
                // the result is handed out so a caller can tell an abort (offered only when
                // enableAbort is true) from a cancel.
                dialogResult = hkSelectObjectsForm.GetUserChosenEvent(toState.ParentFile.Deref(0), out newEvent, ref eventExists, enableAbort, tip);
                if (dialogResult == DialogResult.Abort || dialogResult == DialogResult.Cancel)
                {
                    return null;
                }
            }

            // Gather the clips of the source state
            System.Collections.Generic.List<hkClip> clips = fromState.GetChildClips();

            hkTransitionSetupInfo transitionSetupInfo = hkCreateTransitionDialog.CreateTransitionSetupInfo(clips, toState.GetFirstChildClip(), fromState.Name, toState.Name, fromState.ParentFile.QuickDeref(0));

            // A null setup ends the method with null and adds no transition.
            if (transitionSetupInfo != null)
            {
                if (transitionSetupInfo.m_addEventTriggerToFromGenerator == true)
                {
                    // Add trigger to leaf generators
                    var triggerCmd = new hkAddTriggerToClipsCommand(clips, newEvent, transitionSetupInfo.m_eventTriggerTimeFractions);
                    // When the setup asks for it, a trigger for the event is added to each
                    // gathered clip at the chosen time fractions, before the transition exists.
                    triggerCmd.Execute();
                }

                // eventExists comes from the picker and is false on the auto-create path.
                return stateMachine.AddTransition(fromState, toState, newEvent, transitionSetupInfo, eventExists);
            }
            
            return null;
        }

        /// <summary>
        /// Follows the data store's AutoCreateEvents setting, and holding Alt flips it. With the
        /// setting true plus Alt the event picker opens; with it false plus Alt an event is
        /// created. ModifierKeys must equal Keys.Alt exactly, so Alt held with Shift or Ctrl does
        /// not flip it.
        /// </summary>
        static bool AutoCreateEvent()
        {
            // Alt inverts autocreate the event for this transition
            bool invert = Control.ModifierKeys == Keys.Alt;
            return hkDataStore.AutoCreateEvents ^ invert;
        }
        #endregion hkRightClickMenu.IMenuCommand implementation
    }
}
