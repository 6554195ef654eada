using System.Diagnostics;
using System.IO;

namespace LanroRen
{
    /// <summary>
    /// Opens the folder holding the file of a node (an animation, a file's root item) in the
    /// system's file viewer.
    /// </summary>
    [hkToolTip("Opens the folder containing the file on disk.")]
    [hkNonUndoableCommand]
    public class hkOpenContainingFolderCommand : hkCommand
    {
        private object m_node;

        public hkOpenContainingFolderCommand(object node)
        {
            m_node = node;
        }

        /// <summary>
        /// The folder holding the node's file, or null when the node has no file on disk.
        /// </summary>
        private string Folder
        {
            get
            {
                hkBaseNode node = m_node as hkBaseNode;
                hkRefFile refFile = node == null ? null : node.GetRefFile();
                string folder = refFile == null ? null : Path.GetDirectoryName(Path.GetFullPath(refFile.LongFilename));
                return folder != null && Directory.Exists(folder) ? folder : null;
            }
        }

        public bool Enabled
        {
            get { return Folder != null; }
        }

        public string Name
        {
            get { return "Open Containing Folder"; }
        }

        public void Execute()
        {
            string folder = Folder;
            if (folder != null)
            {
                // The shell opens a folder with the system's file viewer.
                Process.Start(folder);
            }
        }
    }
}
