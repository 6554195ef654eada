/*
 * Creates a new medium-sized clip node at the coordinates given to the constructor, after the user
 * picks animations in a dialog. A null result from the dialog creates nothing. Otherwise the clip
 * is made in the first referenced file, positioned and selected.
 */
using System.Windows.Forms;
using System.Drawing;

using LanroRen;
using CommonDialogs;

namespace LanroRen
{
    [hkToolTip("Adds a new clip to the current behavior file.\r\nEnabled when you right-click on the background in the Graph View.")]
    public class hkAddClipToBehaviorFileCommand : hkAddNodeToBehaviorFileCommand
    {
        public hkAddClipToBehaviorFileCommand(hkRefFile refFile, float nodeX, float nodeY)
            : base(refFile, nodeX, nodeY)
        {
        }

        public override string Name
        {
            get
            {
                return "Add Clip...";
            }
        }

        public override void Execute()
        {
            hkAnimation[] animations = hkChooseAnimationForm.GetUserChosenAnimations(false, string.Empty);

            if (animations != null)
            {
                hkClip newClip = hkDataStore.CreateObject(hkClassEnum.Clip, m_refFiles[0], (int)hkPositionedBaseNode.Size.MEDIUM)
                    as hkClip;
                newClip.X = m_nodeX;
                newClip.Y = m_nodeY;
                // An empty array still creates a clip, just with no animation assigned; any
                // animations after the first are ignored.
                if (animations.Length > 0)
                {
                    newClip.AssignAnimation(animations[0]);
                }

                hkDataStore.Selection.SelectChild(newClip);
            }
        }
    }
}
