using System.Windows.Forms;

namespace LanroRen
{
    /// <summary>
    /// Adds a clip underneath an empty state.
    /// </summary>
    [hkUndoDescription("Add Clip to State...")]
    [hkToolTip("Adds a new clip as the child of the selected empty state. The animation is chosen in a dialog.")]
    public class hkAddClipToStateCommand : hkStateCommand
    {
        public hkAddClipToStateCommand(hkState state)
            : base(state)
        {
        }

        public override string Name
        {
            get { return "Clip..."; }
        }

        public override bool Enabled
        {
            get
            {
                // A clip can only be added to an empty state.
                return State != null && State.ChildNode.RefCount == 0;
            }
        }

        public override bool RequiresRebuild
        {
            get { return false; }
        }

        public override void Execute()
        {
            if (State == null)
            {
                return;
            }
            hkRefFile refFile = State.ParentFile.QuickDeref(0);
            if (refFile == null)
            {
                return;
            }
            // A single animation is chosen; a cancelled or empty choice adds nothing.
            hkAnimation[] animations = hkChooseAnimationForm.GetUserChosenAnimations(false, string.Empty);
            if (animations != null && animations.Length > 0)
            {
                hkClip clip = hkDataStore.CreateClips(refFile, new hkAnimation[] { animations[0] })[0];
                State.AddNewChildGenerator(clip);
                hkDataStore.Selection.SelectChild(clip);
                hkDataStore.FixGraphOnNewNodesAdded(true, refFile);
            }
        }
    }
}
