using System.Windows.Forms;

namespace LanroRen
{
    /// <summary>
    /// The hkDeleteNode command fully deletes a node and all it references.
    /// </summary>
    [hkToolTip("Fully deletes the currently selected item(s), including every reference to them.")]
    public class hkDeleteNodeCommand : hkBaseNodeCommand
    {
        /// <summary>
        /// The constructor.
        /// </summary>
        public hkDeleteNodeCommand(hkBaseNode baseNode)
            : base(baseNode)
        {
        }

        /// <summary>
        /// Enabled in all contexts.
        /// </summary>
        public override bool Enabled
        {
            get 
            { 
                bool returnVal = true;
                // Disabled when there is no node. Also disabled for the hkProject node with
                // priority 1, so the command never offers to delete that project node.
                if (m_baseNode == null)
                {
                    returnVal = false;
                }
                else if (m_baseNode.Priority == 1 && m_baseNode.ClassType == hkClassEnum.hkProject)
                {
                    returnVal = false;
                }
                
                return returnVal;
            }
        }
        
        /// <summary>
        /// The name of the command.
        /// </summary>
        public override string Name
        {
            get { return "Delete"; }
        }

        /// <summary>
        /// Execute the command.
        /// </summary>
        public override void Execute()
        {
            if (m_baseNode == null)
            {
                return;
            }
            // The root item of a file stands for the whole file, which is deleted with it.
            if (m_baseNode.IsRefFile && m_baseNode.GetRefFile() != null)
            {
                hkDataStore.DeleteFile(m_baseNode.GetRefFile());
                return;
            }
            // DeleteObject also removes every reference to the node, as the tooltip describes, not
            // only the node itself.
            hkDataStore.DeleteObject(m_baseNode);
        }
    }
}
