/*
 * Runs the single-node auto rename on each selected node after one Yes/No/Cancel prompt that
 * decides whether children are renamed too. Each inner hkAutoRenameNodeCommand has its own prompt
 * turned off and gets the shared recursion choice. The user is therefore asked once for the whole
 * batch.
 */
using System.Windows.Forms;

namespace LanroRen
{
    public class hkAutoRenameNodesCommand : hkMultipleBaseNodesCommand
    {
        public hkAutoRenameNodesCommand(hkBaseNode[] nodes)
            : base(nodes)
        {
        }

        #region hkRightClickMenu.IMenuCommand implementation 

        public override string Name
        {
            get
            {
                return "Perform Auto Rename";
            }
        }

        public override void Execute()
        {
            if (m_baseNodes == null || m_baseNodes.Length == 0)
            {
                return;
            }

            bool recurse = false;

            // Show dialog box for recursion
            System.Windows.Forms.DialogResult result = System.Windows.Forms.MessageBox.Show("Would you also like to recursively rename the children of these nodes?", "Auto Rename", MessageBoxButtons.YesNoCancel);
            // Yes turns recursion on, No keeps it off, and Cancel ends the command before any node
            // is renamed.
            switch (result)
            {
                case DialogResult.No:
                    recurse = false;
                    break;
                case DialogResult.Cancel:
                    return;
                case DialogResult.Yes:
                    recurse = true;
                    break;
            }

            foreach (var node in m_baseNodes)
            {
                var command = new hkAutoRenameNodeCommand(node);
                // Without this, each node's command would ask the same question again.
                command.m_shouldPromptUser = false;
                command.m_shouldRecurse = recurse;
                command.Execute();
            }
        }

        #endregion
    }
}
