/*
 * Reloads the files behind the selected nodes from disk. Enabled requires that no simulation is
 * running and that every selected node is a ref file. Execute collects each node's first parent
 * file, lets the data store prompt about the refresh, and refreshes by long filename only when
 * that prompt returns true.
 */
using System.Collections.Generic;

namespace LanroRen
{
    [hkNonUndoableCommand(true)] // show a warning
    [hkToolTipAttribute("Refresh the selected items from disk.")]
    public class hkRefreshNodesCommand : hkMultipleBaseNodesCommand
    {
        public hkRefreshNodesCommand(hkBaseNode[] baseNodes)
            : base(baseNodes)
        {
        }

        #region hkRightClickMenu.IMenuCommand implementation

        public override bool Enabled
        {
            get
            {
                if (hkDataStore.IsSimulating)
                {
                    return false;
                }

                // A single node that is not a ref file disables the whole command, while an empty
                // array leaves it enabled.
                foreach (var node in m_baseNodes)
                {
                    if (!node.IsRefFile)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public override string Name
        {
            get
            {
                return "Refresh Multiple Items";
            }
        }

        public override void Execute()
        {
            if (m_baseNodes == null || m_baseNodes.Length < 1)
            {
                return;
            }

            // Execute repeats the simulation check, so the rule also holds when it is called
            // without Enabled being consulted.
            if (hkDataStore.IsSimulating)
            {
                return;
            }

            List<string> filenames = new List<string>();
            List<hkRefFile> filesToRefresh = new List<hkRefFile>();

            //Get all of the long file filenames for refreshing
            for (int i = 0; i < m_baseNodes.Length; i++)
            {
                hkBaseNode node = m_baseNodes[i];
                // Null entries are skipped.
                if (node == null)
                {
                    continue;
                }

                // Nodes with no parent file are skipped, and only the first parent file is used.
                // Two nodes in the same file add that file twice.
                if (node.ParentFile.RefCount >= 1)
                {
                    // add this to the list
                    hkRefFile file = node.ParentFile.Deref(0);
                    filenames.Add(file.LongFilename);
                    filesToRefresh.Add(file);
                }
            }
            
            // save changes if the user wants
            bool doRefresh = hkDataStore.PromptForFileRefresh(filesToRefresh, false);

            if (doRefresh)
            {
                // Only the filenames are passed to RefreshFiles; they were collected in the same
                // order as filesToRefresh.
                hkDataStore.RefreshFiles(filenames.ToArray(), false);
            }
        }

        #endregion hkRightClickMenu.IMenuCommand implementation
    }
}
