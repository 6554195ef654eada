/*
 * Adds a state holding a new blend to the command's state machine. Every clip the user picks goes
 * into a fresh blend, and the blend is wrapped in a new state. The machine, the state and the
 * blend are then selected in that order, and the graph is fixed up for the new nodes.
 */
using System.Drawing;

namespace LanroRen
{
	[hkToolTip("Creates a new state containing a blend.")]
	[hkUndoDescription("Add Blend to State Machine...")]
	public class hkAddStateWithBlendCommand : hkStateMachineCommand
	{
		public hkAddStateWithBlendCommand(hkStateMachine stateMachine)
			: base(stateMachine)
		{
		}

		public override string Name
		{
			get
			{
				return "Blend...";
			}
		}

		public override bool RequiresRebuild { get { return false; } }

		public override void Execute()
		{
			if (StateMachine == null)
			{
				return;
			}

			// Both the animation chooser and object creation need the parent file, so the command
			// stops when there is none.
			hkRefFile parentRefFile = StateMachine.ParentFile.QuickDeref(0);
			if (parentRefFile == null)
			{
				return;
			}

			hkClip[] clips = hkChooseAnimationForm.GetClipsFromUserChosenAnimations(parentRefFile);

			if (clips != null)
			{
				hkBlend blend = hkDataStore.CreateObject(hkClassEnum.Blend, parentRefFile,
					(int)hkPositionedBaseNode.Size.MEDIUM) as hkBlend;
				foreach (hkClip clip in clips)
				{
					blend.AddNodeToBlend(clip);
				}

				hkState state = StateMachine.AddState(blend, Point.Empty);
				if (state != null)
				{
					hkDataStore.Selection.SelectExistingObjectOrParent(StateMachine, true);
					hkDataStore.Selection.SelectChild(state);
					hkDataStore.Selection.SelectChild(blend);
					hkDataStore.FixGraphOnNewNodesAdded(true, parentRefFile);
				}
			}
		}
	}
}
