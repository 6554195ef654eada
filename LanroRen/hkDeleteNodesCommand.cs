/*
 * Deletes every non-null node in the given array through the data store, wrapping all the
 * deletions in a single undo group.
 */
using System;

namespace LanroRen
{
    [hkToolTip("Fully deletes the currently selected item(s), including every reference to them.\r\nThis option will be disabled if nothing is selected.")]
    public class hkDeleteNodesCommand : hkMultipleBaseNodesCommand
    {
        public hkDeleteNodesCommand(hkBaseNode[] baseNodes) : base(baseNodes) { }

        public override bool Enabled
        {
            get
            {
                if (m_baseNodes == null || m_baseNodes.Length < 1)
                {
                    return false;
                }

                foreach (hkBaseNode baseNode in m_baseNodes)
                {
                    // One state machine with Priority 1 in the selection is enough to disable
                    // deleting all of the selected nodes.
                    if (baseNode.Priority == 1 && baseNode.ClassType == hkClassEnum.StateMachine)
                    {
                        return false; // Disallow deletions of internal nodes
                    }
                }
                return true;
            }
        }

        public override string Name
        {
            get
            {
                return "Delete";
            }
        }

        public override void Execute()
        {
            // Begin and end use the same name, so all the deletions below undo as one step.
            hkUndoSystem.BeginGroup("Delete Object(s)");

            foreach (hkBaseNode baseNode in m_baseNodes)
            {
                if (baseNode != null)
                {
                    hkDataStore.DeleteObject(baseNode);
                }
            }

            hkUndoSystem.EndGroup("Delete Object(s)");
        }
    }
}
