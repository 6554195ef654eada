using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace LanroRen
{
    /// <summary>
    /// Lets the user choose among the project's animations (those of the Animations folder).
    /// </summary>
    public class hkChooseAnimationForm : hkDialogForm
    {
        private ListBox m_list;

        private hkChooseAnimationForm(bool multiple, string selectedName)
            : base(multiple ? "Choose Animations" : "Choose Animation")
        {
            List<hkRefFile> files = new List<hkRefFile>();
            hkDataStore.Animations.EnumerateFiles(files);
            m_list = AddControl("m_list", new ListBox());
            m_list.Height = 280;
            m_list.SelectionMode = multiple ? SelectionMode.MultiExtended : SelectionMode.One;
            m_list.DisplayMember = "Name";
            m_list.Items.AddRange(files.SelectMany(file => file.EnumItems(typeof(hkAnimation), null, 1, 1)).OrderBy(animation => ((hkAnimation)animation).Name).ToArray());
            m_list.SelectedIndex = m_list.FindStringExact(selectedName);
            AddOkCancel();
        }

        /// <summary>
        /// The animations the user chooses (one or several), starting at the one named
        /// selectedName; null when cancelled.
        /// </summary>
        public static hkAnimation[] GetUserChosenAnimations(bool multiple, string selectedName)
        {
            using (hkChooseAnimationForm form = new hkChooseAnimationForm(multiple, selectedName))
            {
                return form.ShowDialog() == DialogResult.OK ? form.m_list.SelectedItems.Cast<hkAnimation>().ToArray() : null;
            }
        }

        /// <summary>
        /// A clip in the file for each animation the user chooses; null when cancelled.
        /// </summary>
        public static hkClip[] GetClipsFromUserChosenAnimations(hkRefFile file)
        {
            hkAnimation[] animations = GetUserChosenAnimations(true, string.Empty);
            return animations == null ? null : hkDataStore.CreateClips(file, animations);
        }
    }
}
