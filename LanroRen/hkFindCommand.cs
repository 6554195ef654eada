using System.Windows.Forms;

namespace LanroRen
{
    /// <summary>
    /// The hkFindCommand.
    /// </summary>
    [hkToolTip("Brings up the Find-Select dialog to allow you to quickly locate items in your project.\r\nFound items are listed in the Output Window / Find tab.")]
    [hkNonUndoableCommand]
    public class hkFindCommand : hkCommand
    {
        /// <summary>
        /// The constructor.
        /// </summary>
        public hkFindCommand()
        {
        }

        /// <summary>
        /// Is this command enabled at this time?
        /// </summary>
        public bool Enabled
        {
            // Find has nothing to search until a project is loaded, so the command stays disabled
            // until then.
            get { return hkDataStore.ProjectLoaded; }
        }

        /// <summary>
        /// The name of this command.
        /// </summary>
        public string Name
        {
            get { return "Find..."; }            
        }


        /// <summary>
        /// Execute the command.
        /// </summary>
        public void Execute()
        {
            // Execute does not open the form itself. It sends a "ShowFindForm" message, and
            // whatever listens for that message opens the dialog.
            hkMessagePump.Send(this, "ShowFindForm");            
        }
    }
}
