/*
 * Makes the command's state the start state of the given machine. It clears the machine's
 * start-state reference, then adds the state's entry point.
 */
namespace LanroRen
{
	[hkToolTip("Sets the selected state as the default start state of its parent behavior.\r\nEnabled if a single state is the only selection.")]
	public class hkSetAsDefaultStartStateCommand : hkStateCommand
	{
		hkStateMachine m_parentStateMachine;

		public hkSetAsDefaultStartStateCommand(hkState state, hkStateMachine parentStateMachine)
			: base(state)
		{
			m_parentStateMachine = parentStateMachine;
		}

		public override string Name
		{
			get
			{
				return "Set as Default Start State";
			}
		}

		public override void Execute()
		{
			if (State == null || m_parentStateMachine == null)
			{
				return;
			}
			// Clearing first keeps the start state to one reference instead of adding a second
			// one.
			m_parentStateMachine.StartState.ClearRefs();
			m_parentStateMachine.StartState.AddRef(State.RefEntryPoint);
		}
	}
}
