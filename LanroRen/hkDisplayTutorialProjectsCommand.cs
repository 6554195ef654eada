/*
 * Opens Windows Explorer on the most specific tutorial folder that exists. It tries the versioned
 * folder under Havok in the user's Personal folder first, then the Havok folder, then the Personal
 * folder itself. Nothing opens if the Personal folder is missing.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Design;
using System.IO;

namespace LanroRen
{
    /// <summary>
    /// Brings up the folder containing the tutorials.
    /// </summary>
    [hkToolTip("Displays the Havok Animation Tool tutorials on your computer.")]
    [hkNonUndoableCommand]
    public class hkDisplayTutorialProjectsCommand : hkCommand
    {
        public hkDisplayTutorialProjectsCommand()
        {
        }

        public bool Enabled
        {
            get { return true; }
        }

        public string Name
        {
            get { return "Sample Projects..."; }
        }

        public void Execute()
        {
            string root = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            if (Directory.Exists(root))
            {
                string folder = root + "\\Havok";
                if (Directory.Exists(folder))
                {
                    // The subfolder name is the product name and version string joined by one
                    // space.
                    string subfolder = folder + "\\" + hkVersionInfo.GetProductName() + " " + hkVersionInfo.GetVersionString();
                    if (Directory.Exists(subfolder))
                    {
                        System.Diagnostics.Process.Start("explorer.exe", subfolder);
                        return;
                    }
                    // Reached only when the Havok folder exists but the versioned subfolder does
                    // not.
                    System.Diagnostics.Process.Start("explorer.exe", folder);
                }
                else
                {
                    System.Diagnostics.Process.Start("explorer.exe", root);
                }
            }
        }
    }
}
