/*
 * Wraps another command so that it runs with the undo system switched off, optionally after a
 * Yes/No warning. Enabled and Name are passed through from the wrapped command. After a confirmed
 * run, an empty undo group named "dummy" is opened and closed, which the code's comment ties to
 * refreshing the menu and changed status.
 */
using System.Windows.Forms;

namespace LanroRen
{
    [hkNonUndoableCommand(true)]
    public class hkNonUndoableCommand : hkCommand
    {
        private hkCommand m_command;
        /// <summary>
        /// The default is false; each constructor sets it explicitly.
        /// </summary>
        private bool m_showWarning = false;


        //Construct with an optional warning
        public hkNonUndoableCommand(hkCommand command, bool showWarning)
        {
            m_command = command;
            m_showWarning = showWarning;
        }

        //construct with a warning
        public hkNonUndoableCommand(hkCommand command)
        {
            // The single-argument constructor always turns the warning on.
            m_command = command;
            m_showWarning = true;
        }

        #region hkRightClickMenu.ICommand Members
        public bool Enabled
        {
            get
            {
                return m_command.Enabled;
            }
        }

        public string Name
        {
            get
            {
                return m_command.Name;
            }
        }
        #endregion hkRightClickMenu.ICommand Members

        #region hkRightClickMenu.IUndoableCommand Members

        public void Execute()
        {
            bool confirmed = true;
            if (m_showWarning)
            {
                DialogResult result = MessageBox.Show("This operation cannot be undone.\n\nContinue?", "Warning", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                // Any answer other than Yes cancels the run.
                confirmed = (result == DialogResult.Yes);
            }

            if (confirmed)
            {
                //disable the undo system so that this opertion won't be remembered
                using (new hkUndoSystem.DisableUndoSystem())
                {
                    m_command.Execute();
                }

                //Fake an "Undo Group" so that the menu and changed statuses will be updated
                hkUndoSystem.BeginGroup("dummy");
                hkUndoSystem.EndGroup("dummy");
            }

        }

        public string ToolTip
        {
            get
            {
                // Returns null when no command is wrapped; otherwise returns the tooltip derived
                // from the wrapped command.
                if (m_command != null)
                {
                    return hkMenuFactoryUtils.GetToolTipTextFromCommand(m_command);
                }
                return null;
            }
        }
        #endregion hkRightClickMenu.IUndoableCommand Members
    }
}
