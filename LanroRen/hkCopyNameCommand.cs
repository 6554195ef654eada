/*
 * Copies a name to the clipboard from whichever source the command was built with: a node, a file
 * item or a tree node.
 */
using System;
using System.Windows.Forms;

namespace LanroRen
{
	/// <summary>
	/// Copy a name to the Windows clipboard.
	/// </summary>
	[hkToolTip("Copies the name of the selected object to the Windows clipboard.")]
	public class hkCopyNameCommand : hkCommand
	{
		private TreeNode m_treeNode;
		private hkBaseNode m_baseNode;
		private hkRefFile m_refFile;

		public hkCopyNameCommand(hkBaseNode baseNode)
		{
			m_baseNode = baseNode;
		}

		public hkCopyNameCommand(TreeNode treeNode)
		{
			m_treeNode = treeNode;
		}

		public hkCopyNameCommand(hkRefFile refFile)
		{
			m_refFile = refFile;
		}

		public bool Enabled
		{
			get
			{
				return (m_baseNode != null || m_treeNode != null || m_refFile != null);
			}
		}

		public string Name { get { return "Copy Name"; } }

		public void Execute()
		{
			// Each constructor sets only one source, so the chain checks the node, then the file,
			// then the tree node.
			if (m_baseNode != null)
			{
				System.Windows.Forms.Clipboard.SetText(m_baseNode.Name);
			}
			else if (m_refFile != null)
			{
				Clipboard.SetText(m_refFile.ItemName);
			}
			else if (m_treeNode != null)
			{
				// A tree node named like "State: Idle" has its colon at index 5, so Substring(7)
				// copies "Idle". With no colon, or nothing after the colon and the next character,
				// the full name is copied.
				int firstColon = m_treeNode.Name.IndexOf(":");
				if (firstColon > -1 && firstColon + 2 < m_treeNode.Name.Length)
				{
					// cut off the class name
					string nameOnly = m_treeNode.Name.Substring(firstColon + 2);
					System.Windows.Forms.Clipboard.SetText(nameOnly);
				}
				else
				{
					System.Windows.Forms.Clipboard.SetText(m_treeNode.Name);
				}
			}
		}
	}
}
