/*
 * Creates transitions from a set of sibling states to states the user picks. Both Enabled and
 * Execute require every from-state to share the first state's file and parent state machine.
 * Execute lists the machine's states, sorted, in a picker dialog. For each from/to pair it gets an
 * event, either created automatically or chosen by the user, and collects transition settings from
 * a dialog. It may add event triggers to the from-state's clips, then asks the state machine to
 * add the transition.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

using LanroRen;
using CommonDialogs;

namespace LanroRen
{
    /// <summary>
    /// Use this command to create new transitions coming from the specified 'from states' to user-chosen 'to states'.
    /// This command is enabled when the from states are all in same state machine and ref file.
    /// </summary>
    [hkToolTip("Creates one or more new transitions from the selected state(s) to one or more chosen states.\r\nThis is enabled when all states selected are siblings in the same behavior.")]
    [hkUndoDescription("Add Transitions From Here...")]
    public class hkCreateTransitionsFromStatesCommand : hkMultipleStatesCommand
    {
        /// <summary>
        /// When true, each transition gets a newly created event instead of asking the user to pick
        /// one.
        /// </summary>
        private bool m_autoCreateEvent;
        private float m_transitionDuration;

        public hkCreateTransitionsFromStatesCommand(hkState[] states, bool autoCreateEvent, float transitionDuration)
            : base(states)
        {
            m_autoCreateEvent = autoCreateEvent;
            m_transitionDuration = transitionDuration;
        }

        public override string Name
        {
            get
            {
                return "From Here...";
            }
        }

        public override bool Enabled
        {
            get
            {
                if ((this.States == null) || (this.States.Length == 0))
                {
                    return false;
                }

                hkRefFile refFile = this.States[0].ParentFile.QuickDeref(0);
                // The as cast gives null for a parent that isn't a state machine; Enabled then
                // checks only that all states agree on it.
                hkStateMachine parentStateMachine = this.States[0].ParentNodes.QuickDeref(0) as hkStateMachine;
            

                foreach (hkState state in this.States)
                {
                    if (state.ParentFile.QuickDeref(0) != refFile
                        || (state.ParentNodes.QuickDeref(0) as hkStateMachine) != parentStateMachine)
                    {
                        return false;
                    }
                }

                return true;
            }
        }

        public override void Execute()
        {
            if ((this.States == null) || (this.States.Length == 0))
            {
                return;
            }

            // Set up from states criteria
            hkRefFile refFile = this.States[0].ParentFile.QuickDeref(0);
            if (refFile == null)
            {
                return;
            }
            
            hkStateMachine parentStateMachine = (this.States[0].ParentNodes.QuickDeref(0) as hkStateMachine);
            // Unlike Enabled, Execute also refuses states whose parent is not a state machine,
            // since the to-state list is read from that machine.
            if (parentStateMachine == null)
            {
                return;
            }


            // Verify every from state has same parent file and state machine
            foreach (hkState state in this.States)
            {
                // Any mismatch stops the command before a dialog is shown, so nothing is created.
                if (state.ParentFile.QuickDeref(0) != refFile
                    || (state.ParentNodes.QuickDeref(0) as hkStateMachine) != parentStateMachine)
                {
                    return;
                }
            }

            
            // Set up to states criteria
            hkState[] toStates = null;

            // pick from state machine
            hkSelectObjectsForm form = new hkSelectObjectsForm("Select To State", false, true, false, hkClassEnum.State, refFile);
            List<hkIRefFileItem> toStatesList = new List<hkIRefFileItem>();
            // Null entries in the machine's state refs are skipped. The picker therefore lists
            // every real sibling, including the from-states themselves.
            for (int i = 0; i < parentStateMachine.States.RefCount; i++)
            {
                if (parentStateMachine.States.QuickDeref(i) != null)
                {
                    toStatesList.Add(parentStateMachine.States.QuickDeref(i));
                }
            }
            toStatesList.Sort(new hkIRefFileItemComparer());
            hkSelectObjectsForm.AppendList(form.TargetList, toStatesList);

            // Cancel, an empty pick, or a first target that isn't a state leaves toStates null and
            // ends the command.
            if (form.ShowDialog() == DialogResult.OK && form.NewSelectionTargets.Count > 0 &&
                form.NewSelectionTargets[0] != null && form.NewSelectionTargets[0].OwnerObj is hkState)
            {
                toStates = new hkState[form.NewSelectionTargets.Count];
                for (int i = 0; i < toStates.Length; ++i)
                {
                    toStates[i] = form.NewSelectionTargets[i].OwnerObj as hkState;
                }
            }

            if (toStates == null)
            {
                return;
            }


            // Create transitions
            foreach (hkState fromState in this.States)
            {
                // Each from/to pair is handled separately: two from-states and three to-states
                // give six rounds of event and setup dialogs.
                foreach (hkState toState in toStates)
                {
                    // Get event from user
                    refFile.EnumItems(typeof(hkEvent), string.Empty, (int)hkPositionedBaseNode.Size.TINY, 1);

                    hkEvent userChosenEvent;
                    bool noEventTrigger = false;

                    if (this.m_autoCreateEvent)
                    {
                        // The new event is created tiny-sized in the same file and announced as
                        // added before the transition uses it.
                        userChosenEvent = (hkEvent)hkDataStore.CreateObject(typeof(hkEvent), refFile, (int)hkPositionedBaseNode.Size.TINY);
                        hkDataStore.SendObjectsAddedMessage(userChosenEvent, false);
                    }
                    else
                    {
                        string commentTitle = "Select Event for Transition From \"" + fromState.Name + "\""
                            + " to \"" + toState.Name + "\"";
                        // Abort ends the whole command and keeps transitions already added; Cancel
                        // skips only this pair.
                        DialogResult result = hkSelectObjectsForm.GetUserChosenEvent(refFile, out userChosenEvent, ref noEventTrigger, true, commentTitle);

                        if (result == DialogResult.Abort)
                        {
                            return;
                        }
                        else if (result == DialogResult.Cancel)
                        {
                            continue;
                        }
                    }


                    // All clips under the from-state are gathered for triggers, but only the
                    // to-state's first clip goes to the setup dialog.
                    List<hkClip> fromClips = fromState.GetChildClips();
                    hkClip toClip = toState.GetFirstChildClip();


                    
                    // Get setup info from user
                    hkTransitionSetupInfo info = hkCreateTransitionDialog.CreateTransitionSetupInfo(fromClips, toClip, 
                        fromState.Name, toState.Name, fromState.ParentFile.QuickDeref(0));

                    // A null setup info skips the pair, adding neither trigger nor transition.
                    if (info != null)
                    {
                        if (info.m_addEventTriggerToFromGenerator)
                        {
                            // Create event trigger
                            hkAddTriggerToClipsCommand command = new hkAddTriggerToClipsCommand(
                                fromClips, userChosenEvent, info.m_eventTriggerTimeFractions);
                            // Triggers go on all from-clips at the time fractions chosen in the
                            // dialog, before the transition itself is added.
                            command.Execute();
                        }

                        // Add transition
                        parentStateMachine.AddTransition(fromState, toState, userChosenEvent, info, noEventTrigger);
                    }
                }
            }
        }
    }
}
