using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms; // Message Box

namespace LanroRen
{
    /*
        Moves the selected states and transitions into their parent state machine.
        The user must have the nested state machines expanded, so that the nodes being moved are the same as
        the nodes displayed in the graph.
    */
    [hkToolTip("Moves the selected states and transitions into their parent state machine.\r\nEnabled if only states and transitions are selected, the selected states and transitions are siblings within the same state machine, and the selected states and transitions are within a nested state machine.")]
    public class hkMoveStatesAndTransitionsIntoParentStateMachineCommand : hkMultipleBaseNodesCommand
    {
        /// <summary>
        /// The nested state machine that the states and transitions are moved out of.
        /// </summary>
        hkStateMachine m_donorStateMachine;
        List<hkState> m_states; // used for checking reference validity and wrapping states
        List<hkTransition> m_transitions;

        /// <summary>
        /// Only nodes of class State or Transition are kept. Any other node passed in is dropped.
        /// </summary>
        public hkMoveStatesAndTransitionsIntoParentStateMachineCommand(hkBaseNode[] statesAndTransitions, hkStateMachine donorStateMachine)
            : base(statesAndTransitions)
        {
            m_donorStateMachine = donorStateMachine;
            m_states = new List<hkState>();
            m_transitions = new List<hkTransition>();

            foreach (hkBaseNode node in statesAndTransitions)
            {
                if (node.ClassType == hkClassEnum.State)
                {
                    m_states.Add(node as hkState);
                }
                else if (node.ClassType == hkClassEnum.Transition)
                {
                    m_transitions.Add(node as hkTransition);
                }
            }
        }

        public override string Name
        {
            get { return "Move Into Parent State Machine"; }
        }

        /// <summary>
        /// Enabled only when the donor is itself nested and directly holds every selected state and
        /// transition.
        /// </summary>
        public override bool Enabled
        {
            get
            {
                // Verify we have a valid parent state machine
                if (m_donorStateMachine == null)
                {
                    return false;
                }

                // Verify states exist
                if (m_states == null || m_states.Count == 0)
                {
                    return false;
                }

                return (m_donorStateMachine.GetParentStateMachine() != null && DonorContainsStatesAndTransitions(m_states, m_transitions));
            }
        }

        public override void Execute()
        {
            if (m_states == null || m_states.Count == 0)
            {
                return;
            }

            if (!DonorContainsStatesAndTransitions(m_states, m_transitions))
            {
                return;
            }

            // Get the parent state machine, containing the donor state machine
            hkStateMachine parentStateMachine = m_donorStateMachine.GetParentStateMachine();
            if (parentStateMachine != null)
            {
                // foundStart records that the moved states included the donor's start state.
                // donorDeletedStart records that the donor then needs a new one.
                bool foundStart = false;    // Flags are used to manage a default start state within the state machine and within the donor state machine
                bool donorDeletedStart = false;

                List<hkBaseNode> nodesToDelete = new List<hkBaseNode>();    // some transitions may be deleted

                // Move each state within the donors state machine into the parent state machine
                foreach (hkState state in m_states)
                {
                    if (state != null)
                    {
                        // A state is moved by relinking its parent reference from the donor's list
                        // to the parent's list, so the object itself is kept.
                        m_donorStateMachine.States.RemoveRef(state.ParentNodes);
                        parentStateMachine.States.AddRef(state.ParentNodes);
                    }

                    // The donor's start state is handed to the parent only if the parent has none,
                    // so an existing parent start state is kept.
                    if (object.ReferenceEquals(m_donorStateMachine.StartState.QuickDeref(0), state) && !foundStart)
                    {
                        foundStart = true;
                        donorDeletedStart = true;
                        m_donorStateMachine.StartState.ClearRefs();

                        if (parentStateMachine.StartState.RefCount == 0)
                        {
                            parentStateMachine.StartState.ClearRefs();
                            parentStateMachine.StartState.AddRef(state.RefEntryPoint);
                        }
                    }

                    // Mark transitions for deletion that are connected to the moved state, but not moved themselves.
                    if (state.TransitionsIn != null && state.TransitionsIn.RefCount > 0)
                    {
                        for (int i = 0; i < state.TransitionsIn.RefCount; i++)
                        {
                            hkTransition trans = state.TransitionsIn.QuickDeref(i);
                            // A transition can be queued twice, once from each end, when both its
                            // states are moved.
                            if (!m_transitions.Contains(trans))
                            {
                                nodesToDelete.Add(trans);
                            }
                        }
                    }
                    if (state.TransitionsOut != null && state.TransitionsOut.RefCount > 0)
                    {
                        for (int i = 0; i < state.TransitionsOut.RefCount; i++)
                        {
                            hkTransition trans = state.TransitionsOut.QuickDeref(i);
                            if (!m_transitions.Contains(trans))
                            {
                                nodesToDelete.Add(trans);
                            }
                        }
                    }
                }

                // Move selected transitions, and delete others
                foreach (hkTransition transition in m_transitions)
                {
                    if (transition != null)
                    {
                        // A transition with both ends set moves only if both ends are moved
                        // states. Otherwise it is deleted.
                        if (transition.StateFrom.RefCount > 0 && transition.StateTo.RefCount > 0)
                        {
                            // Both refs must be selected
                            if (m_states.Contains(transition.StateFrom.QuickDeref(0)) && m_states.Contains(transition.StateTo.QuickDeref(0)))
                            {
                                m_donorStateMachine.Transitions.RemoveRef(transition.ParentNodes);
                                parentStateMachine.Transitions.AddRef(transition.ParentNodes);
                            }
                            else
                            {
                                nodesToDelete.Add(transition);
                            }
                        }
                        else if (transition.StateFrom.RefCount == 0 && transition.StateTo.RefCount > 0)
                        {
                            // Must be connected to a state that is selected.
                            if (m_states.Contains(transition.StateTo.QuickDeref(0)))
                            {
                                m_donorStateMachine.Transitions.RemoveRef(transition.ParentNodes);
                                parentStateMachine.Transitions.AddRef(transition.ParentNodes);
                            }
                        }
                        else
                        {
                            nodesToDelete.Add(transition);
                        }
                    }
                }

                // Make sure the parent state machine has a default start state
                if (!foundStart && parentStateMachine.States.RefCount == m_states.Count)
                {
                    parentStateMachine.StartState.ClearRefs();
                    parentStateMachine.StartState.AddRef(m_states[0].RefEntryPoint);
                }

                // Ensure donor state machine has a default start state
                if (donorDeletedStart && m_donorStateMachine.States.RefCount > 0)
                {
                    System.Windows.Forms.MessageBox.Show("The default start state has been moved to another state machine.\nThe start state will be reassigned to another state.",
                        "Warning", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                    m_donorStateMachine.StartState.AddRef(m_donorStateMachine.States.QuickDeref(0).RefEntryPoint);
                }

                // Delete remaining transitions still connected to the donor.
                if (nodesToDelete.Count > 0)
                {
                    hkRefUtils.DeleteObjects(nodesToDelete);
                    hkMessagePump.Send(null, "ObjectsDeleted", null, null, null);
                }

                // Select the parent state machine of the donor.
                hkDataStore.Selection.SelectExistingObjectOrParent(parentStateMachine, false);
            }
        }

        /// <summary>
        /// Membership is tested through each node's parent reference, the same reference that the
        /// move relinks.
        /// </summary>
        private bool DonorContainsStatesAndTransitions(List<hkState> states, List<hkTransition> transitions)
        {
            foreach (hkState state in states) // Verify that every state given exists in the donor state machine
            {
                if (!m_donorStateMachine.States.ContainsRef(state.ParentNodes))
                {
                    return false;
                }
            }
            foreach (hkTransition trans in transitions)  // Verify that every transition given exists in the donor state machine
            {
                if (!m_donorStateMachine.Transitions.ContainsRef(trans.ParentNodes))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
