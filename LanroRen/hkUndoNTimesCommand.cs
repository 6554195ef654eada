using System.Windows.Forms;

namespace LanroRen
{
    /// <summary>
    /// Encapsulation of a call to undo several times at once.
    /// </summary>
    [hkToolTip("Undoes the operation on the undo stack with the displayed name.")]
    [hkNonUndoableCommand]
    public class hkUndoNTimesCommand : hkCommand
    {
        // Member variables.
        private int m_numberOfEntriesToUndo;
        private string m_name;

        /// <summary>
        /// Constructor.
        /// </summary>
        public hkUndoNTimesCommand(string undoName, int numberOfEntriesToUndo)
        {
            m_numberOfEntriesToUndo = numberOfEntriesToUndo;
            m_name = undoName;
        }

        #region - Public Properties - 
        /// <summary>
        ///  Enabled if the undo stack contains enough things to undo.
        /// </summary>
        public bool Enabled
        {
            get
            {
                // Enabled only when the stack holds at least the requested count. A count of 0 or
                // less is always enabled.
                if (hkUndoSystem.UndoStack.Count >= m_numberOfEntriesToUndo)
                {
                    return true;
                }
                return false;
            } 
        }

        /// <summary>
        /// Name of the command.
        /// </summary>
        public string Name
        {
            get { return m_name; }
        }
        #endregion

        #region - Execute - 
        /// <summary>
        /// Undo the requested number of entries.
        /// </summary>
        public void Execute()
        {
            // The count is passed as given. The Enabled check above is what keeps it within the
            // stack size.
            hkDataStore.DoUndo(m_numberOfEntriesToUndo);
        }
        #endregion
    }
}
