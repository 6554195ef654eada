using System.Windows.Forms;

namespace LanroRen
{
    /// <summary>
    /// The hkAddBlendToBlendCommand adds a blend to a given blend. The new blend is chosen in a dialog.
    /// </summary>
    [hkToolTip("Adds a child blend to the selected blend. The clips making up the blend are chosen in a dialog.")]
    [hkUndoDescription("Add Blend to Blend...")]
    public class hkAddBlendToBlendCommand : hkBlendNodeCommand
    {
        /// <summary>
        /// The constructor.
        /// </summary>
        public hkAddBlendToBlendCommand(hkBlend blend)
            : base(blend)
        {
        }

        /// <summary>
        /// The name of the command. "Blend..."
        /// </summary>
        public override string Name
        {
            get { return "Blend..."; }
        }

        /// <summary>
        /// Override to set this command as not requiring a rebuild.
        /// </summary>
        public override bool RequiresRebuild
        {
            // Returns false because AddBlendToNode finishes the graph change itself.
            get { return false; }
        }

        /// <summary>
        /// Execute the command. This function adds the blend.
        /// </summary>
        public override void Execute()
        {
            // The blend is not null-checked here. This relies on Enabled, which requires an
            // hkBlend target.
            hkGeneratorCommandUtils.AddBlendToNode(BlendNode, BlendNode.ParentFile.QuickDeref(0));
        }
    }
}
