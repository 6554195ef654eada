/*
 * Lets the user pick an animation from a dialog and assigns the first pick to the clip. The clip's
 * current animation name, if any, is passed into the chooser.
 */
using System.Windows.Forms;

namespace LanroRen
{
    /// <summary>
    /// lets the user choose an animation and assigns it to the clip
    /// </summary>
    [hkToolTip("Assigns the child animation of the current selection.")]
    public class hkAssignAnimationToClipCommand : hkClipCommand
    {
        public hkAssignAnimationToClipCommand(hkClip clip) : base(clip) {}

        public override string Name
        {
            get
            {
                return "Assign Animation...";
            }
        }

        public override void Execute()
        {
            if (Clip == null)
            {
                return;
            }

            hkAnimation existingAnim = null;
            // RefCount is checked so that QuickDeref(0) runs only when the clip holds a reference;
            // otherwise the name passed on stays empty.
            if (Clip.Animation != null && Clip.Animation.RefCount > 0)
            {
                existingAnim = Clip.Animation.QuickDeref(0);
            }

            string existingName = string.Empty;
            if (existingAnim != null)
            {
                existingName = existingAnim.Name;
            }

            hkAnimation[] animations = hkChooseAnimationForm.GetUserChosenAnimations(false, existingName);
            // A null or empty result, such as from a cancelled dialog, leaves the clip unchanged.
            // Any picks after the first are ignored.
            if (animations != null && animations.Length > 0)
            {
                Clip.AssignAnimation(animations[0]);
            }
        }
    }
}
