/*
 * Adds a new state to a state machine, holding a modifier generator the user picks in a dialog. It
 * then selects the machine, the state and the generator in turn, and has the data store fix up the
 * graph for the new nodes.
 */
using System.Drawing;

namespace LanroRen
{
	[hkToolTip("Creates a new state containing a modifier generator. The generator and modifier are chosen in a dialog.")]
	[hkUndoDescription("Add Modifier Generator to State Machine...")]
	public class hkAddStateWithModifierGeneratorCommand : hkStateMachineCommand
	{
		public hkAddStateWithModifierGeneratorCommand(hkStateMachine stateMachine)
			: base(stateMachine)
		{
		}

		public override string Name
		{
			get
			{
				return "Modifier Generator...";
			}
		}

		public override bool RequiresRebuild { get { return false; } }

		public override void Execute()
		{
			if (StateMachine == null)
			{
				return;
			}

			// Entry 0 of ParentFile is the file holding the machine. It is empty once the machine
			// is deleted, and then the command does nothing.
			hkRefFile parentRefFile = StateMachine.ParentFile.QuickDeref(0);
			if (parentRefFile == null)
			{
				return;
			}

			// Generators that would make a cycle below the state machine are left out of the choice.
			hkModifierGenerator modifierGenerator = hkSelectObjectsForm.CreateUserChosenModifierGenerator(typeof(hkModifierGenerator), parentRefFile, StateMachine, null, null, 0f, 0f);

			if (modifierGenerator != null)
			{
				hkBaseNode childNode = modifierGenerator.ChildNode.QuickDeref(0);
				// A child with no other parent than the new generator gets the cleanup sweep.
				bool cleanupSweepRequired = childNode != null && childNode.ParentNodes.RefCount < 2;
				// The new state is placed at the origin, since Point.Empty is (0, 0).
				hkState state = StateMachine.AddState(modifierGenerator, Point.Empty);
				// The machine is selected first, so that the state and then the generator can each
				// be selected as a child under it.
				hkDataStore.Selection.SelectExistingObjectOrParent(StateMachine, true);
				hkDataStore.Selection.SelectChild(state);
				hkDataStore.Selection.SelectChild(modifierGenerator);
				hkDataStore.FixGraphOnNewNodesAdded(cleanupSweepRequired, parentRefFile);
			}
		}
	}
}
