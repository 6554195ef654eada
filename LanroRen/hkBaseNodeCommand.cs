using System.Windows.Forms;

namespace LanroRen
{
    /// <summary>
    /// A rebuild command base class for a single base node.
    /// </summary>
    public abstract class hkBaseNodeCommand : hkRebuildCommand
    {
        /// <summary>
        /// This member variable is the associated base node.
        /// </summary>
        protected hkBaseNode m_baseNode;

        /// <summary>
        /// The constructor.
        /// </summary>
        public hkBaseNodeCommand(hkBaseNode baseNode)
        {
            // The node is stored without a null check. Derived Enabled and Execute methods test
            // it, or the typed cast of it, before use.
            m_baseNode = baseNode;
        }
    }
}
