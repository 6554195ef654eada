using System.Windows.Forms;

namespace LanroRen
{
    /// <summary>
    /// The hkAddGeneratorToStateCommand adds a new child of a type not listed in other commands,
    /// it chooses the child in a dialog.
    /// </summary>
    [hkToolTip("Adds a new child of a type not listed in other commands to the selected empty state.")]
    [hkUndoDescription("Add Generator to State...")]
    public class hkAddGeneratorToStateCommand : hkStateCommand
    {
        /// <summary>
        /// The constructor.
        /// </summary>
        public hkAddGeneratorToStateCommand(hkState state)
            : base(state)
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
        /// Overriden to disable the action if there is already a generator underneath the selected state.
        /// </summary>
        public override bool Enabled
        {
            get
            {
                bool isEnabled = false;

                if (State != null)
                {
                    // Enabled only while the state has no child. Once a generator is attached,
                    // RefCount is no longer 0 and the command greys out.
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
        /// Execute the command.
        /// </summary>
        public override void Execute()
        {
            // Check to see if we have a valid state.
            if (State == null)
            {
                return;
            }
            // Every step below needs the owning file and the parent state machine. If either is
            // missing, the command returns without making any change.
            hkRefFile refFile = State.ParentFile.QuickDeref(0);
            if (refFile == null)
            {
                return;
            }
            hkStateMachine stateMachine = State.ParentNodes.QuickDeref(0) as hkStateMachine;
            if (stateMachine == null)
            {
                return;
            }
            // Passes 0 as the expected array length to match the empty child slot, and opens the
            // picker on hkClip first.
            hkSelectObjectsForm.PickAndAssignSingleChild("State",           // "parent" name
                                                         State,             // parent generator
                                                         "Generator",       // child name
                                                         State.ChildNode,   // ref to child node
                                                         0,                 // expected array length           
                                                         hkClassEnum.hkGenerator,
                                                         typeof(hkClip),    // initial form type
                                                         false);
            // Reads the child back after the dialog. It stays null if the user cancelled or picked
            // nothing.
            hkBaseNode newChild = State.Child;
            if (newChild != null)
            {
                // RefCount below 2 means the picked node has only this state as a parent, so the
                // value is true when the node was not shared before. It is passed on unchanged.
                bool targetIsSingleUse = newChild.ParentNodes.RefCount < 2;
                hkDataStore.FixGraphOnNewNodesAdded(targetIsSingleUse, refFile);
            }
        }
    }
}
