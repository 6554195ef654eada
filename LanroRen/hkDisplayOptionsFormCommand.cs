using System.Windows.Forms;

namespace LanroRen
{
    /// <summary>
    /// Encapsulation of a call to show the Havok Options Form.
    /// </summary>
    [hkToolTip("Displays the general Options dialog.")]
    [hkNonUndoableCommand]
    public class hkDisplayOptionsFormCommand : hkCommand
    {
        #region - Public Properties -
        /// <summary>
        /// Always enabled.
        /// </summary>
        public bool Enabled
        {
            get { return true; }
        }

        /// <summary>
        /// Returns the name of this.
        /// </summary>
        public string Name
        {
            get { return "Options..."; }
        }
        #endregion

        /// <summary>
        /// Constructor.
        /// </summary>
        public hkDisplayOptionsFormCommand()
        {
        }

        #region - Execute -
        /// <summary>
        /// Display the Options form.
        /// </summary>
        public void Execute()
        {
            // Passes an empty string to DoConfigForm, so the options dialog gets no specific entry
            // to show. The command is tagged non-undoable, so nothing is recorded for undo.
            hkDataStore.DoConfigForm(string.Empty);
        }
        #endregion
    }
}
