namespace LanroRen
{
    /// <summary>
    /// Raises an event in the running simulation. Simulations run in the game engine only
    /// (hkDataStore.IsSimulating is false here), so the command stays disabled and there is no
    /// simulation to raise the event in.
    /// </summary>
    [hkToolTip("Raises the event in the running simulation.\r\nThis is disabled while no simulation runs.")]
    [hkNonUndoableCommand]
    public class hkRaiseEventCommand : hkCommand
    {
        private hkEvent m_event;

        public hkRaiseEventCommand(hkEvent raisedEvent)
        {
            m_event = raisedEvent;
        }

        public bool Enabled
        {
            get { return m_event != null && hkDataStore.IsSimulating; }
        }

        public string Name
        {
            get { return "Raise Event"; }
        }

        public void Execute()
        {
            if (m_event == null)
            {
                return;
            }
            // Passing the event to a simulation is the engine's; say what could not be done.
            hkDataStore.Log.AddWarning("Event \"" + m_event.Name + "\" was not raised: no simulation is running.");
        }
    }
}
