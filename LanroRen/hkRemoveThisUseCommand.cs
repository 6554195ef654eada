/*
 * Removes a node from one parent only, leaving its other references in place, by passing the node
 * and that parent to hkDataStore.RemoveThisUse. Enabled refuses children of an "Evaluate
 * Expression Modifier" custom modifier and state machines with Priority 1, and otherwise requires
 * a parent.
 */
namespace LanroRen
{
    [hkToolTip("Removes a single use of the selected item(s).\r\nIf the items are not referenced elsewhere this is the same as using Delete.\r\nIf the items are multiply referenced then this will remove the selected ones only - the other references will remain.")]
    public class hkRemoveThisUseCommand : hkBaseNodeCommand
    {
        private hkBaseNode m_parentNode;

        public hkRemoveThisUseCommand(hkBaseNode node, hkBaseNode parentNode)
            : base(node)
        {
            m_parentNode = parentNode;
        }

        #region hkRightClickMenu.IMenuCommand implementation 
        public override bool Enabled
        {
            get
            {
                if (m_baseNode == null)
                {
                    return false;
                }
                // The custom node type is compared with an exact, case-sensitive string.
                if (m_parentNode != null && m_parentNode.ClassType == hkClassEnum.CustomModifier && (m_parentNode as hkCustomModifier).CustomNodeType == "Evaluate Expression Modifier")
                {
                    return false;
                }

                if (m_baseNode.ClassType == hkClassEnum.StateMachine)
                {
                    // A state machine is judged by Priority alone, so the parent check below is
                    // skipped for it: Priority 2 with no parent gives true.
                    return m_baseNode.Priority != 1;
                }

                return m_parentNode != null;
            }
        }

        public override string Name
        {
            get
            {
                return "Remove This Use";
            }
        }

        public override void Execute()
        {
            if (m_baseNode == null && m_parentNode != null)
            {
                return;
            }
            // What removing one use actually does is decided inside hkDataStore.RemoveThisUse.
            hkDataStore.RemoveThisUse(m_baseNode, m_parentNode);
        }
        #endregion hkRightClickMenu.IMenuCommand
    }
}
