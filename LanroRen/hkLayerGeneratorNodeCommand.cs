using System.Windows.Forms;

namespace LanroRen
{
    /// <summary>
    /// An abstract base class for rebuildable actions requiring a LayerGenerator.
    /// </summary>
    public abstract class hkLayerGeneratorNodeCommand : hkBaseNodeCommand
    {
        protected hkLayerGenerator LayerGeneratorNode
        {
            // Null when the stored node is not an hkLayerGenerator.
            get { return m_baseNode as hkLayerGenerator; }
        }

        public hkLayerGeneratorNodeCommand(hkLayerGenerator layerGenerator)
            : base(layerGenerator)
        {
        }

        public override bool Enabled
        {
            // Disabled unless the target is a layer generator.
            get { return LayerGeneratorNode != null; }
        }
    }
}
