using System.Windows.Forms;

namespace LanroRen
{
    // Base class for commands relating to a hkFolder object.
    public abstract class hkFolderCommand : hkRebuildCommand
    {
        /// <summary>
        /// Holds the folder name the command acts on, or the name for a new folder.
        /// </summary>
        protected string m_folderName; // Name of hkFolder (or to create a new hkFolder.)
        public hkFolderCommand(string folderName) { m_folderName = folderName; }
    }
}
