using System;
using System.Collections.Generic;
using System.Windows.Forms;

using LanroRen;
using CommonDialogs;

namespace LanroRen
{
    /// <summary>
    /// Open the Assign Animation Bundles dialog set up with criteria based on the current right-click selection.
    /// </summary>
    [hkNonUndoableCommand]
    [hkToolTip("Opens Assign Animation Bundle dialog with non-shared clips checked.")]
    public class hkAssignClipsToAnimationBundleCommand : hkCommand
    {
        /// <summary>
        /// LeafwardClips is a list of the clips found beneath the given base nodes.
        /// </summary>
        protected List<hkClip> m_leafwardClips = new List<hkClip>();

        /// <summary>
        /// The character is used to select its bundles as "selected" bundles in the
        /// "assign bundles dialog". It may be null.
        /// </summary>
        protected hkCharacter m_character;

        public hkAssignClipsToAnimationBundleCommand(hkBaseNode[] baseNodes)
        {
            this.InitCharacter();

            foreach ( hkBaseNode bn in baseNodes )
            {
                AddLeafwardClips( bn );
            }
        }

        public hkAssignClipsToAnimationBundleCommand(hkBaseNode baseNode)
        {
            this.InitCharacter();
            AddLeafwardClips( baseNode );
        }

        /// <summary>
        /// The character is taken only when the last entry of the selection trace is one; otherwise
        /// it stays null.
        /// </summary>
        private void InitCharacter()
        {
            int idx = hkDataStore.Selection.SelectionTrace.RefCount - 1;
            if ( hkDataStore.Selection.SelectionTrace.RefCount > 0 )
            {
                this.m_character = hkDataStore.Selection.SelectionTrace.Deref( idx ) as hkCharacter;
            }
        }

        /// <summary>
        /// Gathers every clip beneath the node and adds only clips not already listed, so nodes
        /// that share subtrees do not list a clip twice.
        /// </summary>
        private void AddLeafwardClips( hkBaseNode baseNode )
        {
            if ( baseNode == null ) { return; }

            List<hkBaseNode> leafwardClips = new List<hkBaseNode>();
            hkDataStore.GetAllChildrenOfType(baseNode, typeof(hkClip), leafwardClips, true);

            foreach ( hkBaseNode bn in leafwardClips )
            {
                hkClip clip = (hkClip)bn;
                {
                    if ( !this.m_leafwardClips.Contains( clip ) )
                    {
                        this.m_leafwardClips.Add( clip );
                    }
                }
            }
        }

        /// <summary>
        /// Disabled when no clip was found under any of the given nodes.
        /// </summary>
        public virtual bool Enabled
        {
            get
            {
                return this.m_leafwardClips.Count != 0;
            }
        }

        public virtual string Name
        {
            get
            {
                return "Assign non-shared leafward clips to bundle...";
            }
        }

        public virtual void Execute()
        {
            using ( hkAssignAnimationBundlesForm bundlesForm = new hkAssignAnimationBundlesForm( this.m_character, this.m_leafwardClips ) )
            {
                bundlesForm.ShowDialog();
            }
        }
    }
}
