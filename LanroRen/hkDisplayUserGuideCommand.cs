using System.Windows.Forms;

namespace LanroRen
{
    /// <summary>
    /// Encapsulation of a call to display a user guide.
    /// </summary>
    [hkToolTip("Displays the Havok Animation Tool user guide for the current selection or dialog.")]
    [hkNonUndoableCommand]
    public class hkDisplayUserGuideCommand : hkCommand
    {
        // Member variables.
        private object m_objectForHelp;
        private string m_userGuideLanguage;

        /// <summary>
        /// Constructor.
        /// </summary>
        public hkDisplayUserGuideCommand(object objectForHelp, string guideLanguage)
        {
            // Both values are kept as given, with no null check. They are used later for both the
            // menu name and the help lookup.
            m_objectForHelp = objectForHelp;
            m_userGuideLanguage = guideLanguage;
        }

        #region - Public Properties -
        /// <summary>
        /// Always enabled.
        /// </summary>
        public bool Enabled
        {
            get { return true; }
        }

        /// <summary>
        /// Returns the name of this command.
        /// </summary>
        public string Name
        {
            // The menu text comes from the guide language rather than a fixed string, so it
            // changes with the language given at construction.
            get { return hkUserGuideUtils.GetHelpTopicName(m_userGuideLanguage); }
        }
        #endregion

        #region - Execute -
        /// <summary>
        /// Display the user guide.
        /// </summary>
        public void Execute()
        {
            // Passes the stored object and language to the help utility. The command is always
            // enabled, even when the stored object is null.
            hkUserGuideUtils.DisplayUserGuideForObject(m_objectForHelp, m_userGuideLanguage);
        }
        #endregion
    }
}
