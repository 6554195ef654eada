/*
 * Adds a wildcard transition, one with no source state, into the command's state in its parent
 * machine. The event is either auto-created as a new tiny event or chosen in a dialog. A default
 * transition setup is used, and the graph is fixed up afterwards.
 */
using System.Windows.Forms;

namespace LanroRen
{
	[hkUndoDescription("Add Wild-Card Transitions To Here")]
	public class hkCreateWildcardTransitionToStateCommand : hkStateCommand
	{
		private bool m_autoCreateEvent;
		private float m_transitionDuration;
		private hkStateMachine m_parentStateMachine;

		public hkCreateWildcardTransitionToStateCommand(hkState state, hkStateMachine parentStateMachine, bool autoCreateEvent, float transitionDuration)
			: base(state)
		{
			m_autoCreateEvent = autoCreateEvent;
			m_parentStateMachine = parentStateMachine;
			m_transitionDuration = transitionDuration;
		}

		public override string Name
		{
			get
			{
				return "Wild-Card";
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

			refFile.EnumItems(typeof(hkEvent), "", 1, 1);

			// choose an event for the new transition
			hkEvent hkeventRef;
			bool allowCreateEvent = false;
			if (m_autoCreateEvent)
			{
				hkeventRef = hkDataStore.CreateObject(typeof(hkEvent), refFile,
					(int)hkPositionedBaseNode.Size.TINY) as hkEvent;
				hkDataStore.SendObjectsAddedMessage(hkeventRef, false);
			}
			else
			{
				string msgEnumerateEvents = "Select Event for Wildcard Transition to \"" + State.Name + "\"";
				DialogResult eventAssignResult = hkSelectObjectsForm.GetUserChosenEvent(
					refFile, out hkeventRef, ref allowCreateEvent, false, msgEnumerateEvents);
				// Only Cancel is checked here, so any other dialog result goes on to add the
				// transition.
				if (eventAssignResult == DialogResult.Cancel)
				{
					return;
				}
			}

			hkTransitionSetupInfo setup = new hkTransitionSetupInfo();
			// The null source state is what makes this transition a wildcard.
			m_parentStateMachine.AddTransition(null, State, hkeventRef, setup, allowCreateEvent);
			hkDataStore.FixGraphOnNewNodesAdded(false, refFile);
		}
	}
}
