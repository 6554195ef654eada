using System;
using System.Collections.Generic;

namespace LanroRen
{
	[hkToolTip("Creates a new state with a State Machine wrapping the selected states.")]
	[hkUndoDescription("Wrap Nodes in State Machine...")]
	public class hkWrapStatesAndTransitionsInBehaviorCommand : hkMultipleBaseNodesCommand
	{
		private hkStateMachine m_parentStateMachine;
		private List<hkState> m_states;
		private List<hkTransition> m_transitions;

		public hkWrapStatesAndTransitionsInBehaviorCommand(hkBaseNode[] statesAndTransitions, hkStateMachine parentStateMachine)
			: base(statesAndTransitions)
		{
			m_parentStateMachine = parentStateMachine;
			m_states = new List<hkState>();
			m_transitions = new List<hkTransition>();
			foreach (hkBaseNode node in statesAndTransitions)
			{
				// Selected nodes of any other class are ignored.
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
			get
			{
				return "Wrap Inside State Machine";
			}
		}

		public override bool Enabled
		{
			get
			{
				// The command is enabled only while every selected state and transition still
				// belongs to the parent machine.
				return m_parentStateMachine != null && ParentContainsStatesAndTransitions(m_states, m_transitions);
			}
		}

		public override void Execute()
		{
			if (m_parentStateMachine == null || m_states == null ||
				m_states.Count == 0)
			{
				return;
			}

			if (!ParentContainsStatesAndTransitions(m_states, m_transitions))
			{
				return;
			}

			hkRefFile parentRefFile = m_parentStateMachine.ParentFile.QuickDeref(0);
			if (parentRefFile == null)
			{
				return;
			}

			// create an SM state to wrap all of the states and transitions in
			hkStateMachine newSM = hkDataStore.CreateObject(hkClassEnum.StateMachine, parentRefFile,
				(int)hkPositionedBaseNode.Size.MEDIUM) as hkStateMachine;
			// The new machine is added to the parent as a state and takes the place of the wrapped
			// states.
			hkState wrapperState = m_parentStateMachine.AddState(newSM, System.Drawing.Point.Empty);
			bool foundStartState = false;

			// gather to-be orphan states and transitions in here
			List<hkBaseNode> loneWolves = new List<hkBaseNode>();

			// for each state
			// move state from old SM into new SM
			// if the old SM start referenced the state, move reference to new SM start
			// collect all transitions from the state except those going to the other objects in being wrapped
			// move transitions between the selected objects into new SM
			foreach (hkState state in m_states)
			{
				// move state from old SM into new SM
				if (state != null)
				{
					// A state is moved by moving its parent reference; it is neither copied nor
					// recreated.
					m_parentStateMachine.States.RemoveRef(state.ParentNodes);
					newSM.States.AddRef(state.ParentNodes);
				}

				// The foundStartState flag ensures the start reference is moved only once.
				if (m_parentStateMachine.StartState.QuickDeref(0) == state && !foundStartState)
				{
					// if the old SM start-state referenced the state, move reference to new SM start-state
					foundStartState = true;
					m_parentStateMachine.StartState.ClearRefs();
					newSM.StartState.AddRef(state.RefEntryPoint);
				}

				// collect all transitions from the state except those going to the other objects in being wrapped
				// we will delete these later 
				if (state.TransitionsIn != null)
				{
					// Transitions into or out of a wrapped state that are not selected would cross
					// the new boundary, so they are gathered to be deleted. Each is added only
					// once.
					for (int i = 0; i < state.TransitionsIn.RefCount; ++i)
					{
						hkTransition aTrans = state.TransitionsIn.QuickDeref(i);
						if (!m_transitions.Contains(aTrans) && !loneWolves.Contains(aTrans))
						{
							loneWolves.Add(aTrans);
						}
					}
				}

				if (state.TransitionsOut != null)
				{
					for (int j = 0; j < state.TransitionsOut.RefCount; ++j)
					{
						hkTransition aTrans = state.TransitionsOut.QuickDeref(j);
						if (!m_transitions.Contains(aTrans) && !loneWolves.Contains(aTrans))
						{
							loneWolves.Add(aTrans);
						}
					}
				}
			}

			foreach (hkTransition trans in m_transitions)
			{
				// move transitions between the selected objects into new SM
				if (trans != null)
				{
					// A selected transition is moved only if both ends are wrapped states;
					// otherwise it is deleted.
					if (trans.StateFrom.RefCount > 0 && trans.StateTo.RefCount > 0)
					{
						if (m_states.Contains(trans.StateFrom.QuickDeref(0)) &&
							m_states.Contains(trans.StateTo.QuickDeref(0)))
						{
							m_parentStateMachine.Transitions.RemoveRef(trans.ParentNodes);
							newSM.Transitions.AddRef(trans.ParentNodes);
						}
						else
						{
							loneWolves.Add(trans);
						}
					}
					else if (trans.StateFrom.RefCount == 0 && trans.StateTo.RefCount > 0)
					{
						if (m_states.Contains(trans.StateTo.QuickDeref(0)))
						{
							m_parentStateMachine.Transitions.RemoveRef(trans.ParentNodes);
							newSM.Transitions.AddRef(trans.ParentNodes);
						}
					}
					else
					{
						loneWolves.Add(trans);
					}
				}
			}

			if (!foundStartState)
			{
				// none of the wrapped states was the start state, so the new SM starts at the first wrapped state
				newSM.StartState.ClearRefs();
				newSM.StartState.AddRef(m_states[0].RefEntryPoint);
			}
			else
			{
				// When a wrapped state was the old start state, the wrapper state becomes the
				// parent's start state.
				m_parentStateMachine.StartState.AddRef(wrapperState.RefEntryPoint);
			}

			// delete the lone wolf transitions
			if (loneWolves.Count > 0)
			{
				// Lone wolf transitions are deleted only after all moves, so the loops above never
				// see deleted objects.
				hkRefUtils.DeleteObjects(loneWolves);
				hkMessagePump.Send(null, "ObjectsDeleted", null, null, null);
			}

			hkDataStore.Selection.SelectExistingObjectOrParent(m_parentStateMachine, true);
			hkDataStore.Selection.SelectChild(wrapperState);
		}

		/// <summary>
		/// Every item must be a direct child of the parent machine; empty lists return true.
		/// </summary>
		private bool ParentContainsStatesAndTransitions(List<hkState> states, List<hkTransition> transitions)
		{
			foreach (hkState state in states)
			{
				if (!m_parentStateMachine.States.ContainsRef(state.ParentNodes))
				{
					return false;
				}
			}

			foreach (hkTransition transition in transitions)
			{
				if (!m_parentStateMachine.Transitions.ContainsRef(transition.ParentNodes))
				{
					return false;
				}
			}
			return true;
		}
	}
}
