/*
 * Sends a named event to the character selected in the remote debugger while a simulation runs.
 * Enabled and Execute test the same two conditions, and Execute logs either a warning or the
 * result.
 */
namespace LanroRen
{
    /// <summary>
    /// Raises an event in the running simulation: the remote debugger's (hkDataStore.IsSimulating),
    /// on the character it has selected, through its behavior client.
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
            // Checked again because the simulation may have stopped since Enabled was read; the
            // user gets a warning instead of a silent failure.
            if (!hkDataStore.IsSimulating)
            {
                hkDataStore.Log.AddWarning("Event \"" + m_event.Name + "\" was not raised: no simulation is running.");
                return;
            }
            hkVdbFrontEnd frontEnd = hkDataStore.VdbFrontEnd;
            // The event is sent by name, not as an object.
            frontEnd.BehaviorClient.raiseEvent(frontEnd.SelectedCharacterId, m_event.Name);
            hkDataStore.Log.AddMessage("Raised event \"" + m_event.Name + "\" on character " + frontEnd.SelectedCharacterId + ".");
        }
    }
}
