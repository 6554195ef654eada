using System.Windows.Forms;

namespace LanroRen
{
    /// <summary>
    /// An abstract base class for rebuildable actions requiring a blend.
    /// </summary>
    public abstract class hkBlendNodeCommand : hkBaseNodeCommand
    {
        protected hkBlend BlendNode
        {
            // Null when the stored node is not an hkBlend. Enabled uses this so the command
            // applies only to blends.
            get { return m_baseNode as hkBlend; }
        }

        public hkBlendNodeCommand(hkBlend blend)
            : base(blend)
        {
        }

        public override bool Enabled
        {
            // Execute depends on this check, because it dereferences BlendNode without testing it.
            get { return BlendNode != null; }
        }
    }
}
