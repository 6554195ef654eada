using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using LanroRen;

namespace CommonDialogs
{
    /// <summary>
    /// Assigns clips to an animation bundle: the clips used in one place only start checked, and
    /// the bundle name starts as the first clip's bundle, else the character's name.
    /// </summary>
    public class hkAssignAnimationBundlesForm : hkDialogForm
    {
        private TextBox m_bundleBox;
        private CheckedListBox m_clipList;

        public hkAssignAnimationBundlesForm(hkCharacter character, List<hkClip> clips)
            : base("Assign Animation Bundles")
        {
            AddLabel("m_bundleLabel", "Bundle:");
            m_bundleBox = AddControl("m_bundleBox", new TextBox());
            m_bundleBox.Text = clips.Select(clip => clip.AnimationBundle).FirstOrDefault(bundle => !string.IsNullOrEmpty(bundle)) ??
                (character != null ? character.Name : string.Empty);
            AddLabel("m_clipsLabel", "Clips:");
            m_clipList = AddControl("m_clipList", new CheckedListBox());
            m_clipList.Height = 220;
            m_clipList.DisplayMember = "Name";
            foreach (hkClip clip in clips)
            {
                m_clipList.Items.Add(clip, clip.ParentNodes.RefCount < 2);
            }
            AddOkCancel();
        }

        protected override bool Accept()
        {
            foreach (hkClip clip in m_clipList.CheckedItems)
            {
                clip.AnimationBundle = m_bundleBox.Text;
                hkDataStore.DataChanged(clip, "AnimationBundle");
            }
            return true;
        }
    }
}
