/*
 * Creates transitions from the command's state to other states of the parent state machine. The
 * user picks one or more targets from a sorted list of the machine's states. For each target, an
 * event is either auto-created or chosen in a dialog, and a setup dialog supplies the transition
 * settings. Event triggers may then be added to the source state's clips before the transition is
 * added. The graph is fixed up once, after all targets.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace LanroRen
{
	[hkUndoDescription("Add Transitions From Here...")]
	public class hkCreateTransitionFromStateCommand : hkStateCommand
	{
		private hkStateMachine m_parentStateMachine;
		private bool m_autoCreateEvent;
		private float m_transitionDuration;

		public hkCreateTransitionFromStateCommand(hkState state, hkStateMachine parentStateMachine, bool autoCreateEvent, float transitionDuration)
			: base(state)
		{
			m_parentStateMachine = parentStateMachine;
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

		public override bool RequiresRebuild { get { return false; } }

		public override void Execute()
		{
			if (State == null)
			{
				return;
			}

			hkRefFile refFile = State.ParentFile.QuickDeref(0);
			if (refFile == null)
			{
				return;
			}

			// pick a list of next states and create transitions to them
			hkState[] toStates = null;
			hkSelectObjectsForm selectForm = new hkSelectObjectsForm("Select To State", false, true, false, hkClassEnum.State, refFile);
			List<hkIRefFileItem> targetItems = new List<hkIRefFileItem>();
			// Null state references are skipped, so the picker lists only real states.
			for (int i = 0; i < m_parentStateMachine.States.RefCount; ++i)
			{
				if (m_parentStateMachine.States.QuickDeref(i) != null)
				{
					targetItems.Add(m_parentStateMachine.States.QuickDeref(i));
				}
			}
			targetItems.Sort(new hkIRefFileItemComparer());
			hkSelectObjectsForm.AppendList(selectForm.TargetList, targetItems);
			if (selectForm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				// Only the first selected entry is checked for being a state before the target
				// array is built.
				if ((selectForm.NewSelectionTargets.Count > 0) &&
					(selectForm.NewSelectionTargets[0] != null) &&
					(selectForm.NewSelectionTargets[0].OwnerObj is hkState))
				{
					toStates = new hkState[selectForm.NewSelectionTargets.Count];
					for (int i = 0; i < toStates.Length; ++i)
					{
						toStates[i] = selectForm.NewSelectionTargets[i].OwnerObj as hkState;
					}
				}
			}

			// A cancelled dialog, or an empty or non-state selection, leaves toStates null, and
			// nothing is created.
			if (toStates == null)
			{
				return;
			}

			foreach (hkState toState in toStates)
			{
				refFile.EnumItems(typeof(hkEvent), "", 1, 1);

				hkEvent hkeventRef;
				bool allowCreateEvent = false;
				// With auto-creation, each target gets its own new tiny event, which is announced
				// as an added object.
				if (m_autoCreateEvent)
				{
					hkeventRef = hkDataStore.CreateObject(typeof(hkEvent), refFile,
						(int)hkPositionedBaseNode.Size.TINY) as hkEvent;
					hkDataStore.SendObjectsAddedMessage(hkeventRef, false);
				}
				else
				{
					// choose an event for the new transition
					string msgEnumerateEvents = "Select Event for Transition From \"" + State.Name +
						"\" to \"" + toState.Name + "\"";
					DialogResult eventAssignResult = hkSelectObjectsForm.GetUserChosenEvent(
						refFile, out hkeventRef, ref allowCreateEvent, true, msgEnumerateEvents);
					// Abort ends the whole command, including the final graph fix-up. Cancel skips
					// only this target state.
					if (eventAssignResult == DialogResult.Abort)
					{
						return;
					}
					else if (eventAssignResult == DialogResult.Cancel)
					{
						continue;
					}
				}

				// Get the setup of the transition and add it to the state machine
				List<hkClip> fromClips = State.GetChildClips();
				hkTransitionSetupInfo setup = hkCreateTransitionDialog.CreateTransitionSetupInfo(fromClips, toState.GetFirstChildClip(),
					State.Name, toState.Name, State.ParentFile.QuickDeref(0));
				// A null setup skips this target without adding a transition; an event
				// auto-created above is kept.
				if (setup != null)
				{
					if (setup.m_addEventTriggerToFromGenerator)
					{
						// Triggers for this transition's event are placed on the source state's
						// clips at the time fractions from the setup.
						hkAddTriggerToClipsCommand addTriggerToClipsCommand = new hkAddTriggerToClipsCommand(fromClips,
							hkeventRef, setup.m_eventTriggerTimeFractions);
						addTriggerToClipsCommand.Execute();
					}

					m_parentStateMachine.AddTransition(State, toState, hkeventRef, setup, allowCreateEvent);
				}
			}

			// A single fix-up covers all the transitions added in the loop.
			hkDataStore.FixGraphOnNewNodesAdded(false, refFile);
		}
	}
}
