using System.Windows.Forms;

namespace LanroRen
{
    /// <summary>
    /// The hkAddGeneratorToBlendCommand adds a child of an unlisted type to a blend. The child is chosen in a dialog.
    /// </summary>
    [hkToolTip("Adds a child of a type not listed in other commands to the selected blend. The child is chosen in a dialog.")]
    [hkUndoDescription("Add Generator to Blend...")]
    public class hkAddGeneratorToBlendCommand : hkBlendNodeCommand
    {
        /// <summary>
        /// The constructor.
        /// </summary>
        public hkAddGeneratorToBlendCommand(hkBlend blend)
            : base(blend)
        {
        }

        /// <summary>
        /// The name of this command.
        /// </summary>
        public override string Name
        {
            get { return "Generator..."; }
        }

        /// <summary>
        /// If this command requires a rebuild.
        /// </summary>
        public override bool RequiresRebuild
        {
            // Returns false because AddOtherToNode completes the graph change itself, so no
            // rebuild is needed afterwards.
            get { return false; }
        }

        /// <summary>
        /// Execute the command.
        /// </summary>
        public override void Execute()
        {
            // Uses the blend's first owning file as the target. Execute assumes Enabled was
            // checked first, since BlendNode is not tested for null here.
            hkGeneratorCommandUtils.AddOtherToNode(BlendNode, BlendNode.ParentFile.QuickDeref(0));
        }
    }
}
