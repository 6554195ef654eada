/*
 * Creates a new state in a given state machine whose generator is a new layer generator with one
 * layer per clip the user picks. Execute stops early with nothing created if the machine or its
 * file is missing, or if the animation chooser returns null.
 */
using System.Drawing;

namespace LanroRen
{
	[hkToolTip("Creates a new state containing a layer generator.")]
	[hkUndoDescription("Add Layer Generator to State Machine...")]
	public class hkAddStateWithLayerCommand : hkStateMachineCommand
	{
		public hkAddStateWithLayerCommand(hkStateMachine stateMachine)
			: base(stateMachine)
		{
		}

		public override string Name
		{
			get
			{
				return "Layer Generator...";
			}
		}

		public override bool RequiresRebuild { get { return false; } }

		public override void Execute()
		{
			if (StateMachine == null)
			{
				return;
			}

			// The first reference to the machine's parent file is the file in which the new layer
			// generator is created.
			hkRefFile parentRefFile = StateMachine.ParentFile.QuickDeref(0);
			if (parentRefFile == null)
			{
				return;
			}

			hkClip[] clips = hkChooseAnimationForm.GetClipsFromUserChosenAnimations(parentRefFile);

			if (clips != null)
			{
				// This mirrors the blend command but uses a layer generator: each clip is added as
				// a layer and the generator is wrapped in a state.
				hkLayerGenerator layerGenerator = hkDataStore.CreateObject(hkClassEnum.LayerGenerator, parentRefFile,
					(int)hkPositionedBaseNode.Size.MEDIUM) as hkLayerGenerator;
				foreach (hkClip clip in clips)
				{
					layerGenerator.AddNodeToLayer(clip);
				}

				hkState state = StateMachine.AddState(layerGenerator, Point.Empty);
				// If AddState returns null, nothing is selected and graph layout is not fixed.
				if (state != null)
				{
					// Selecting the machine first lets the later child selections descend from it
					// to the new generator.
					hkDataStore.Selection.SelectExistingObjectOrParent(StateMachine, true);
					hkDataStore.Selection.SelectChild(state);
					hkDataStore.Selection.SelectChild(layerGenerator);
					hkDataStore.FixGraphOnNewNodesAdded(true, parentRefFile);
				}
			}
		}
	}
}
