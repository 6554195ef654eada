/*
 * Replaces a state's child with a given node. Execute checks the state and its file, and asks for
 * confirmation when a child already exists. An animation is first wrapped in a newly created clip.
 * The new node is then added as a reference and the older references are stripped inside an
 * auto-deleting block.
 */
using System.Windows.Forms;
using LanroRen;

namespace LanroRen
{
    /// <summary>
    /// Assigns the given node as the child of the given state, replacing any current child.
    /// </summary>
    public class hkAssignNodeToStateCommand : hkStateCommand
    {
        private hkBaseNode m_newChild;

        public hkAssignNodeToStateCommand(hkState state, hkBaseNode node)
            : base(state)
        {
            m_newChild = node;
        }

        public override bool Enabled
        {
            get
            {
                return (State != null) && (m_newChild != null);
            }
        }

        public override string Name
        {
            get
            {
                return "Assign Node to State";
            }
        }

        public override void Execute()
        {
            if (!Enabled)
            {
                return;
            }

            hkRefFile refFile = State.ParentFile.QuickDeref(0);
            if (refFile == null)
            {
                return;
            }

            if (State.ChildNode.RefCount > 0)
            {
                string message = "This will remove the current node. Are you sure you want to replace it?";
                string caption = "Confirm Node Replacement";
                // Any answer other than Yes returns before anything has been created or changed.
                DialogResult result = MessageBox.Show(null, message, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation);
                if (result != DialogResult.Yes)
                {
                    return;
                }
            }

            // Animations are wrapped in a new clip first
            if (m_newChild.ClassType == hkClassEnum.Animation)
            {
                hkClip[] clips = hkDataStore.CreateClips(refFile, new hkAnimation[] { m_newChild as hkAnimation });
                m_newChild = clips[0];
            }

            // The trimming loop below keeps only the last ref, so this relies on the new node
            // being appended after the existing children.
            State.ChildNode.AddRef(m_newChild.ParentNodes);

            // Remove the previous children, keeping only the new one
            hkRefUtils.BeginAutoDeleting();
            // Removes index 0 until one ref remains: with two old children plus the new one, the
            // loop runs twice and leaves only the new node.
            while (State.ChildNode.RefCount > 1)
            {
                State.ChildNode.RemoveRefAt(0);
            }
            hkRefUtils.EndAutoDeleting();
        }
    }
}
