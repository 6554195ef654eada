using System.Windows.Forms;

namespace LanroRen
{
    /// <summary>
    /// A base class for rebuild commands pertaining to one state machine.
    /// </summary>
    public abstract class hkStateMachineCommand : hkBaseNodeCommand
    {
        protected hkStateMachine StateMachine
        {
            // Null when the stored node is not an hkStateMachine. Enabled uses this to gate every
            // derived command.
            get { return m_baseNode as hkStateMachine; }
        }
        
        public override bool Enabled
        {
            // Only a real state machine target enables commands built on this base.
            get { return StateMachine != null; }
        }

        /// <summary>
        /// The constructor.
        /// </summary>
        public hkStateMachineCommand(hkStateMachine stateMachine)
            : base(stateMachine)
        {
        }
    }
}
