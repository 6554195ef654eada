/*
 * Graph-view background command that lets the user pick animations. It creates a medium-sized
 * state machine at the stored click point, adds one state per chosen clip and selects the new
 * machine. Nothing is created when the animation chooser returns null.
 */
using System.Drawing;

namespace LanroRen
{
	/// <summary>
	/// Relative to a background click in GraphViewer and clicking menu item
	/// </summary>
	[hkToolTip("Adds a new state machine to the current behavior file.\r\nEnabled when you right-click on the background in the Graph View.")]
	public class hkAddStateMachineToBehaviorFileCommand : hkAddNodeToBehaviorFileCommand
	{
		public hkAddStateMachineToBehaviorFileCommand(hkRefFile refFile, float nodeX, float nodeY)
			: base(refFile, nodeX, nodeY)
		{
		}

		public override string Name { get { return "Add State Machine..."; } }

		public override void Execute()
		{
			hkClip[] clips = hkChooseAnimationForm.GetClipsFromUserChosenAnimations(m_refFiles[0]);

			if (clips != null)
			{
				hkStateMachine stateMachine = hkDataStore.CreateObject(hkClassEnum.StateMachine, m_refFiles[0],
					(int)hkPositionedBaseNode.Size.MEDIUM) as hkStateMachine;
				stateMachine.X = m_nodeX;
				stateMachine.Y = m_nodeY;

				for (int i = 0; i < clips.Length; ++i)
				{
					// Point.Empty gives no explicit location, so AddState decides where each state
					// goes.
					stateMachine.AddState(clips[i], Point.Empty);
				}

				hkDataStore.Selection.SelectChild(stateMachine);
			}
		}
	}
}
