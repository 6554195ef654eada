using System.Collections.Generic;
using System.Windows.Forms;

namespace LanroRen
{
    /// <summary>
    /// Names a node after what it holds, as the auto-rename settings say (hkAutoRenameForm): a
    /// clip after its animation, a state after its child; other nodes keep their names. With
    /// recursion, the nodes below it are renamed first, so a state takes its child's new name.
    /// </summary>
    [hkToolTip("Renames the node after what it holds, as set in Tools > Auto-Rename Settings.")]
    public class hkAutoRenameNodeCommand : hkBaseNodeCommand
    {
        /// <summary>
        /// Whether Execute asks the user whether to rename the nodes below too.
        /// </summary>
        public bool m_shouldPromptUser = true;

        /// <summary>
        /// Whether the nodes below are renamed too (asked for when m_shouldPromptUser is set).
        /// </summary>
        public bool m_shouldRecurse = false;

        public hkAutoRenameNodeCommand(hkBaseNode node)
            : base(node)
        {
        }

        public override string Name
        {
            get { return "Perform Auto Rename"; }
        }

        public override bool Enabled
        {
            get { return m_baseNode != null; }
        }

        public override bool RequiresRebuild
        {
            get { return false; }
        }

        public override void Execute()
        {
            if (m_baseNode == null)
            {
                return;
            }

            if (m_shouldPromptUser)
            {
                DialogResult result = MessageBox.Show("Would you also like to recursively rename the children of this node?", "Auto Rename", MessageBoxButtons.YesNoCancel);
                if (result == DialogResult.Cancel)
                {
                    return;
                }
                m_shouldRecurse = result == DialogResult.Yes;
            }

            List<hkBaseNode> nodes = new List<hkBaseNode>();
            if (m_shouldRecurse)
            {
                hkDataStore.GetAllChildrenOfType(m_baseNode, typeof(hkBaseNode), nodes, false);
            }
            else
            {
                nodes.Add(m_baseNode);
            }

            // A node comes after the node it was reached through in the list, so the reverse order
            // renames a child before its parent.
            for (int i = nodes.Count - 1; i >= 0; i--)
            {
                hkBaseNode node = nodes[i];
                hkBaseNode namedAfter = null;
                if (node is hkClip && hkAutoRenameForm.RenameClips)
                {
                    namedAfter = ((hkClip)node).Animation.QuickDeref(0);
                }
                else if (node is hkState && hkAutoRenameForm.RenameStates)
                {
                    namedAfter = ((hkState)node).Child;
                }
                hkRefFile refFile = node.GetRefFile();
                if (namedAfter != null && refFile != null)
                {
                    string name = hkDataStore.ForceUniqueObjectName(node, refFile, node.GetType(), namedAfter.Name, false);
                    if (name != node.Name)
                    {
                        node.Name = name;
                        hkDataStore.DataChanged(node, "Name");
                    }
                }
            }
        }
    }
}
