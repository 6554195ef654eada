using LanroRen;

namespace LanroRen
{
    /// <summary>
    /// Adds the selected clips to the specified Blend.
    /// </summary>
    [hkToolTip("Adds one or more clips to the selected blend. The clips are chosen in a dialog.")]
    [hkUndoDescription("Add Clips to Blend...")]
    public class hkAddClipsToBlendCommand : hkBlendNodeCommand
    {
        /// <summary>
        /// A list of clips to add while executing; null to choose them in a dialog.
        /// </summary>
        private hkClip[] m_clips;

        public hkAddClipsToBlendCommand(hkBlend blend)
            : base(blend)
        {
        }

        public hkAddClipsToBlendCommand(hkBlend blend, hkClip[] clips)
            : base(blend)
        {
            this.m_clips = clips;
        }

        public override string Name
        {
            get { return "Clips..."; }
        }

        public override bool RequiresRebuild
        {
            get { return false; }
        }

        public override void Execute()
        {
            if (BlendNode == null)
            {
                return;
            }
            hkGeneratorCommandUtils.AddClipsToNode(BlendNode, BlendNode.ParentFile.QuickDeref(0), m_clips);
        }
    }
}
