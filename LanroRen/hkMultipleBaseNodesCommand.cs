using System.Windows.Forms;

namespace LanroRen
{
    /// <summary>
    /// This is a base class for uses of multiselect.
    /// </summary>
    public abstract class hkMultipleBaseNodesCommand : hkRebuildCommand
    {
        /// <summary>
        /// The array of nodes.
        /// </summary>
        protected hkBaseNode[] m_baseNodes;
        
        /// <summary>
        /// The constructor.
        /// </summary>
        public hkMultipleBaseNodesCommand(hkBaseNode[] baseNodes)
        {
            // The array is stored as given. Derived Enabled checks handle a null or empty array.
            m_baseNodes = baseNodes;
        }
    }
}
