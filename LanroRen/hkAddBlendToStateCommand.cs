using System.Windows.Forms;

namespace LanroRen
{
    /// <summary>
    /// Adds a blend underneath an empty state.
    /// </summary>
    [hkUndoDescription("Add Blend to State...")]
    [hkToolTip("Adds a new blend as the child of the selected empty state.")]
    public class hkAddBlendToStateCommand : hkStateCommand
    {
        /// <summary>
        /// The constructor.
        /// </summary>
        public hkAddBlendToStateCommand(hkState state)
            : base(state)
        {
        }

        /// <summary>
        /// The name of this command.
        /// </summary>
        public override string Name
        {
            get { return "Blend..."; }
        }

        public override bool Enabled
        {
            get
            {
                bool isEnabled = false;

                if (State != null)
                {
                    // A blend can only be added to an empty state, one whose child reference count
                    // is 0.
                    isEnabled = State.ChildNode.RefCount == 0;
                }
                return isEnabled;
            }
        }
        
        /// <summary>
        /// Does this command require a rebuild?
        /// </summary>
        public override bool RequiresRebuild
        {
            get { return false; }
        }

        /// <summary>
        /// Execute the command. This function adds the blend.
        /// </summary>
        public override void Execute()
        {
            // Check to see if we have a valid state.
            if (State == null)
            {
                return;
            }
            hkRefFile refFile = State.ParentFile.QuickDeref(0);
            if (refFile == null)
            {
                return;
            }
            // A null result means the user cancelled, and nothing is created. An empty array still
            // creates a blend, but one with no clips.
            hkClip[] chosenAnims = hkChooseAnimationForm.GetClipsFromUserChosenAnimations(refFile);
            if (chosenAnims != null)
            {
                hkBlend newBlend = hkDataStore.CreateObject(hkClassEnum.hkBlend, refFile, (int)hkPositionedBaseNode.Size.MEDIUM) as hkBlend;
                foreach (hkClip clip in chosenAnims)
                {
                    newBlend.AddNodeToBlend(clip);
                }
                // The new blend must be attached before it is selected, because SelectChild
                // selects beneath the current selection.
                State.AddNewChildGenerator(newBlend);
                if (newBlend != null)
                {
                    hkDataStore.Selection.SelectChild(newBlend);
                    // Passes true because a newly created blend has no other parents.
                    hkDataStore.FixGraphOnNewNodesAdded(true, refFile);
                }
            }
        }
    }
}
