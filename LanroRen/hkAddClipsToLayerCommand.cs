using LanroRen;

namespace LanroRen
{
    /// <summary>
    /// Adds the selected clips to the specified LayerGenerator.
    /// </summary>
    [hkToolTip("Adds one or more clips to the selected layer generator. The clips are chosen in a dialog.")]
    [hkUndoDescription("Add Clips to Layer Generator...")]
    public class hkAddClipsToLayerCommand : hkLayerGeneratorNodeCommand
    {
        /// <summary>
        /// A list of clips to wrap while executing.
        /// </summary>
        private hkClip[] m_clips;

        /// <summary>
        /// 
        /// </summary>
        /// <param name="layerGenerator">The LayerGenerator containing these nodes is specified.</param>
        public hkAddClipsToLayerCommand(hkLayerGenerator layerGenerator)
            : base(layerGenerator)
        {
        }

        public hkAddClipsToLayerCommand(hkLayerGenerator layerGenerator, hkClip[] clips)
            : base(layerGenerator)
        {
            // The clips may be null when the first constructor is used.
            this.m_clips = clips;
        }

        public override string Name
        {
            get { return "Clips..."; }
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
            // The node is cast with as, so a layer generator that does not expose generator
            // children passes null here.
            hkGeneratorCommandUtils.AddClipsToNode(m_baseNode as hkIHasGeneratorChildren, m_baseNode.ParentFile.QuickDeref(0), m_clips);
        }
    }
}
