using System.Drawing;

namespace LanroRen
{
	[hkToolTip("Creates a new state containing a reference to another behavior file.")]
	[hkUndoDescription("Add Behavior Reference to State Machine...")]
	public class hkAddStateWithBehaviorFileReferenceCommand : hkStateMachineCommand
	{
		public hkAddStateWithBehaviorFileReferenceCommand(hkStateMachine stateMachine)
			: base(stateMachine)
		{
		}

		public override string Name
		{
			get
			{
				return "Behavior Reference...";
			}
		}

		public override bool RequiresRebuild { get { return false; } }

		public override void Execute()
		{
			if (StateMachine == null)
			{
				return;
			}

			hkRefFile parentRefFile = StateMachine.ParentFile.QuickDeref(0);
			// The dialog and the graph fix-up both need the parent file, so without one the
			// command does nothing.
			if (parentRefFile == null)
			{
				return;
			}

			// The behavior file is chosen in a dialog; null when cancelled.
			hkBehaviorFileReference reference = hkSelectObjectsForm.CreateUserChosenBehaviorFileReference(typeof(hkBehaviorFileReference), parentRefFile, null);

			if (reference != null)
			{
				// The new state goes in at Point.Empty, that is (0, 0). The state machine is
				// selected first, then the state and the reference as its children.
				hkState state = StateMachine.AddState(reference, Point.Empty);
				hkDataStore.Selection.SelectExistingObjectOrParent(StateMachine, true);
				hkDataStore.Selection.SelectChild(state);
				hkDataStore.Selection.SelectChild(reference);
				hkDataStore.FixGraphOnNewNodesAdded(true, parentRefFile);
			}
		}
	}
}
