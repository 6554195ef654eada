/*
 * An always-enabled command that shows the about dialog modally and disposes of it after it
 * closes.
 */
using System.Windows.Forms;
using LanroRen;

namespace LanroRen
{
    /// <summary>
    /// Shows the about box.
    /// </summary>
    [hkToolTip("Displays information about this version of Havok Animation Tool")]
    [hkNonUndoableCommand]
    public class hkDisplayAboutBoxCommand : hkCommand
    {
        public hkDisplayAboutBoxCommand()
        {
        }

        public bool Enabled
        {
            get { return true; }
        }

        public string Name
        {
            get { return "About Havok Animation Tool..."; }
        }

        public void Execute()
        {
            hkAboutBoxForm aboutBox = new hkAboutBoxForm();
            aboutBox.ShowDialog();
            // A form shown with ShowDialog is not disposed of when it closes, so it is released
            // here.
            aboutBox.Dispose();
        }
    }

}
