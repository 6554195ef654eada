/*
 * A command that only carries text: it is never enabled, its Name is the given text, and Execute
 * does nothing.
 */
using System.Windows.Forms;

namespace LanroRen
{
    public class hkDummyTextCommand : hkCommand
    {
        /// <summary>
        /// The constructor replaces this default, so a null argument makes Name null.
        /// </summary>
        private string m_text = string.Empty;

        public hkDummyTextCommand(string text)
        {
            m_text = text;
        }

        #region hkRightClickMenu.ICommand implementation
        public bool Enabled
        {
            get
            {
                return false;
            }
        }

        public string Name
        {
            get
            {
                return m_text;
            }
        }
        #endregion hkRightClickMenu.ICommand implementation

        #region hkRightClickMenu.IUndoableCommand implementation
        public void Execute()
        {
            // do nothing!
        }
        #endregion hkRightClickMenu.IUndoableCommand implementation
    }
}
