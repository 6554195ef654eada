namespace LanroRen
{
    /// <summary>
    /// A base class for rebuild commands pertaining to one state.
    /// </summary>
    public abstract class hkStateCommand : hkBaseNodeCommand
    {
        protected hkState State
        {
            // An 'as' cast, so this is null when the stored node is not an hkState. Enabled
            // depends on that null.
            get { return m_baseNode as hkState; }
        }

        /// <summary>
        /// The constructor.
        /// </summary>
        public hkStateCommand(hkState state)
            : base(state)
        {
        }

        /// <summary>
        /// Is this state command enabled in a given set of circumstances?
        /// </summary>
        public override bool Enabled
        {
            get { return State != null; }
        }
    }
}
