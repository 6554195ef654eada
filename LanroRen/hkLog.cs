using System;
using System.Collections.Generic;

namespace LanroRen
{
    /// <summary>
    /// The log of the tool (hkDataStore.Log): messages, warnings and errors kept in the order they
    /// came, each announced by EntryAdded as it comes (the main window's log pane shows them).
    /// </summary>
    public class hkLog
    {
        private List<string> m_entries = new List<string>();

        /// <summary>
        /// Raised with each new entry, on the thread that added it.
        /// </summary>
        public event Action<string> EntryAdded;

        /// <summary>
        /// The entries so far, oldest first.
        /// </summary>
        public string[] Entries
        {
            get
            {
                lock (m_entries)
                {
                    return m_entries.ToArray();
                }
            }
        }

        /// <summary>
        /// Adds a message.
        /// </summary>
        public void AddMessage(string message)
        {
            Add(message);
        }

        /// <summary>
        /// Adds a warning, written "Warning: message".
        /// </summary>
        public void AddWarning(string message)
        {
            Add("Warning: " + message);
        }

        /// <summary>
        /// Adds an error, written "Error: message".
        /// </summary>
        public void AddError(string message)
        {
            Add("Error: " + message);
        }

        private void Add(string entry)
        {
            lock (m_entries)
            {
                m_entries.Add(entry);
            }
            Action<string> handler = EntryAdded;
            if (handler != null)
            {
                handler(entry);
            }
        }
    }
}
