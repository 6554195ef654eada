using System.Collections.Generic;
using System.Linq;
using System.Drawing;

namespace LanroRen
{
    /*
        Create a state that contains a layer generator, and manage references.
    */
    [hkToolTip("Creates a new state with a Layer Generator wrapping the selected states.")]
    [hkUndoDescription("Wrap Nodes in Layer Generator...")]
    public class hkWrapStatesInsideLayerGeneratorCommand : hkMultipleBaseNodesCommand
    {
        /// <summary>
        /// The state machine that holds the wrapped states and will receive the new wrapping state.
        /// </summary>
        hkStateMachine m_parentStateMachine;
        List<hkState> m_states; // used for checking reference validity and wrapping states

        /// <summary>
        /// Only nodes of class State are kept, so transitions or other nodes passed in are ignored
        /// when wrapping.
        /// </summary>
        public hkWrapStatesInsideLayerGeneratorCommand(hkBaseNode[] baseNodes, hkStateMachine parentStateMachine)
            : base(baseNodes)
        {
            m_parentStateMachine = parentStateMachine;
            m_states = new List<hkState>();
            foreach (hkBaseNode state in baseNodes)
            {
                if (state.ClassType == hkClassEnum.State)
                {
                    m_states.Add(state as hkState);
                }
            }
        }

        public hkWrapStatesInsideLayerGeneratorCommand(hkState[] states, hkStateMachine parentStateMachine)
            : base(states)
        {
            m_parentStateMachine = parentStateMachine;
            m_states = new List<hkState>(states);
        }

        public override string Name
        {
            get { return "Wrap Inside Layer Generator"; }
        }

        /// <summary>
        /// Enabled only when every state shares the first state's file and has the given state
        /// machine as its direct parent.
        /// </summary>
        public override bool Enabled
        {
            get
            {
                // Verify we have a valid parent state machine
                if (m_parentStateMachine == null)
                {
                    return false;
                }

                // Verify states exist
                if (m_states == null || m_states.Count == 0)
                {
                    return false;
                }

                // If the first state has no file, this is null, and any state with a file then
                // fails the same-file check.
                hkRefFile parRefFile = m_states[0].ParentFile.QuickDeref(0);
                foreach (hkState state in m_states)
                {
                    // Verify all states come from the same ref
                    if (!object.ReferenceEquals(state.ParentFile.QuickDeref(0), parRefFile))
                    {
                        return false;
                    }
                    // Verify the state's parent state machine is the same as the parent state machine
                    if (!object.ReferenceEquals(state.ParentNodes.QuickDeref(0) as hkStateMachine, m_parentStateMachine))
                    {
                        return false;
                    }
                }

                return true;
            }
        }

        /// <summary>
        /// The checks from Enabled are repeated here so that a stale or directly invoked command
        /// does nothing on mixed input.
        /// </summary>
        public override void Execute()
        {
            if (m_states == null || m_states.Count == 0)
            {
                return;
            }

            // Verify the states are all from the same ref file
            hkRefFile parRefFile = m_states[0].ParentFile.QuickDeref(0);
            if (parRefFile == null)
            {
                return;
            }
            foreach (hkState state in m_states)
            {
                // Verify all states come from the same ref
                if (!object.ReferenceEquals(state.ParentFile.QuickDeref(0), parRefFile))
                {
                    return;
                }
                // Verify the state's parent state machine is the same as the parent state machine
                if (!object.ReferenceEquals(state.ParentNodes.QuickDeref(0) as hkStateMachine, m_parentStateMachine))
                {
                    return;
                }
            }

            // Create the layer generator that will reside inside a state within the parent state machine
            hkLayerGenerator layGenerator =
                hkDataStore.CreateObject(hkClassEnum.LayerGenerator, parRefFile, (int)hkPositionedBaseNode.Size.MEDIUM) as hkLayerGenerator;

            // Connect all children nodes to layer generator
            hkBaseNode child;
            bool setDefaultState = false;
            foreach (hkState state in m_states)
            {
                // This is recorded before the states are deleted, because afterwards the start
                // state reference can no longer be compared.
                if (object.ReferenceEquals(m_parentStateMachine.StartState.QuickDeref(0), state))
                {
                    setDefaultState = true;
                }

                child = state.ChildNode.QuickDeref(0);
                if (child != null)
                {
                    // The child's parent link must be cleared before its state is deleted, or the
                    // delete below would take the child with it.
                    child.ParentNodes.ClearRefs(); // First disconnect child node (so it doesn't get deleted)

                    // Add the child node to the layer generator. This will connect it to the generator so it can be parented in a state
                    layGenerator.AddNodeToLayer(child);
                }
            }

            // Now delete all original states, making sure it doesn't destroy their children
            foreach (hkState state in m_states)
            {
                // The children are already detached, so this removes only the state wrappers.
                hkDataStore.DeleteObject(state);
            }
            hkMessagePump.Send(null, "ObjectsDeleted", null, null, null);

            // The new state is added only after the old ones are gone, and it takes over the start
            // role if one of them held it.
            hkState nestedState = m_parentStateMachine.AddState(layGenerator, Point.Empty); // add the state to the state machine
            if (setDefaultState && nestedState != null)
            {
                // The start state is cleared and then set, so it holds exactly one reference, to
                // the new state.
                m_parentStateMachine.StartState.ClearRefs();
                m_parentStateMachine.StartState.AddRef(nestedState.RefEntryPoint);
            }

            if (nestedState != null)
            {
                hkDataStore.Selection.SelectExistingObjectOrParent(m_parentStateMachine, true); // from any ref, clip
                hkDataStore.Selection.SelectChild(nestedState);
                hkDataStore.Selection.SelectChild(layGenerator);
            }
        }
    }
}
