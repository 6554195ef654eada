namespace LanroRen
{
    /// <summary>
    /// Abstract base class for commands dealing with multiple states.
    /// </summary>
    public abstract class hkMultipleStatesCommand : hkMultipleBaseNodesCommand
    {
        protected hkState[] States
        {
            // The 'as' cast succeeds only if the array's runtime type is hkState[]. An
            // hkBaseNode[] gives null here, and the command is then disabled.
            get { return m_baseNodes as hkState[]; }
        }

        public hkMultipleStatesCommand(hkState[] states) : base(states)
        {
        }

        public override bool Enabled
        {
            // Requires at least one state. Null entries are skipped later, in Execute.
            get { return States != null && States.Length > 0; }
        }
    }
}
