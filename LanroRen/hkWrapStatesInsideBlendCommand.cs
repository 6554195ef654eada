/*
 * Replaces several sibling states with one new state whose child is a blend generator holding
 * their former children. Execute checks that the states share a file and the given state machine,
 * then creates the blend and moves each state's child into it. It deletes the states and
 * broadcasts the deletion. It then adds a state for the blend, keeps it as start state if needed,
 * and selects the machine, the new state and the blend.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using LanroRen;
using CommonDialogs;

namespace LanroRen
{
    /// <summary>
    /// Wraps nodes in a blend state.
    /// </summary>
    [hkToolTip("Creates a new state with a Blend Generator wrapping the selected states.")]
    [hkUndoDescription("Wrap Nodes in Blend...")]
    public class hkWrapStatesInsideBlendCommand : hkMultipleBaseNodesCommand
    {
        private hkStateMachine m_parentStateMachine;

        /// <summary>
        /// Holds only the State entries of the node array; the first constructor drops other node
        /// types here.
        /// </summary>
        private List<hkState> m_states;

        public hkWrapStatesInsideBlendCommand(hkBaseNode[] baseNodes, hkStateMachine parentStateMachine)
            : base(baseNodes)
        {
            m_parentStateMachine = parentStateMachine;
            m_states = new List<hkState>();
            foreach (hkBaseNode baseNode in baseNodes)
            {
                if (baseNode.ClassType == hkClassEnum.State)
                {
                    m_states.Add(baseNode as hkState);
                }
            }
        }

        public hkWrapStatesInsideBlendCommand(hkState[] states, hkStateMachine parentStateMachine)
            : base(states)
        {
            m_parentStateMachine = parentStateMachine;
            // Keeps every entry as given, without the class-type filter the first constructor
            // applies.
            m_states = new List<hkState>(states);
        }

        public override string Name
        {
            get
            {
                return "Wrap Inside Blend";
            }
        }

        public override bool Enabled
        {
            get
            {
                // The states share a parent file
                if (m_parentStateMachine == null)
                {
                    return false;
                }

                // The node array may have held no states at all, which leaves this list empty even
                // when nodes were selected.
                if (m_states == null || m_states.Count == 0)
                {
                    return false;
                }

                hkRefFile refFile = m_states[0].ParentFile.QuickDeref(0);
                foreach (hkState state in m_states)
                {
                    // Every state must share the first state's file and have the given machine as
                    // its first parent.
                    if (state.ParentFile.QuickDeref(0) != refFile
                        || (state.ParentNodes.QuickDeref(0) as hkStateMachine) != m_parentStateMachine)
                    {
                        return false;
                    }
                }

                return true;
            }
        }

        public override void Execute()
        {
            if (m_states == null || m_states.Count == 0)
            {
                return;
            }

            // The states share a parent file
            hkRefFile refFile = m_states[0].ParentFile.QuickDeref(0);
            if (refFile == null)
            {
                return;
            }

            foreach (hkState state in m_states)
            {
                if (state.ParentFile.QuickDeref(0) != refFile
                    || (state.ParentNodes.QuickDeref(0) as hkStateMachine) != m_parentStateMachine)
                {
                    return;
                }
            }


            // Do it now
            hkBlend blendNode = hkDataStore.CreateObject(hkClassEnum.Blend, refFile, (int)hkPositionedBaseNode.Size.MEDIUM)
                    as hkBlend;

            {
                bool isStartState = false;
                foreach (hkState state in m_states)
                {
                    // Set if any wrapped state is the machine's start state, so that role passes
                    // to the replacement state.
                    if (m_parentStateMachine.StartState.QuickDeref(0) == state)
                    {
                        isStartState = true;
                    }

                    hkBaseNode childNode = state.ChildNode.QuickDeref(0);
                    if (childNode != null)
                    {
                        // Add the child node to the blend
                        childNode.ParentNodes.ClearRefs();
                        // The parent refs were cleared first, which detaches the child from the
                        // state that is about to be deleted.
                        blendNode.AddNodeToBlend(childNode);
                    }
                }

                // Delete the states
                foreach (hkState state in m_states)
                {
                    // Deletion runs in a second loop, after every child has been moved, so no
                    // child is still attached when its state is deleted.
                    hkDataStore.DeleteObject(state);
                }

                // Alert the datastore that objects were deleted
                hkMessagePump.Send(null, "ObjectsDeleted", null, null, null);


                // Add the new blend node to the specified state machine
                {
                    // Point.Empty places the new state at (0,0) in the graph.
                    hkState newState = m_parentStateMachine.AddState(blendNode, Point.Empty);
                    if (isStartState)
                    {
                        // Clearing before adding leaves the new state as the single start-state
                        // ref.
                        m_parentStateMachine.StartState.ClearRefs();
                        m_parentStateMachine.StartState.AddRef(newState.RefEntryPoint);
                    }
                    
                    if  (newState != null)
                    {
                        // Selects the machine for viewing first, then its new state, then the
                        // blend, stepping the selection down to the new node.
                        hkDataStore.Selection.SelectExistingObjectOrParent(m_parentStateMachine,/*forView=*/true);
                        hkDataStore.Selection.SelectChild(newState);
                        hkDataStore.Selection.SelectChild(blendNode);
                    }
                }
            }
        }
    }
}
