using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace LanroRen
{
    /// <summary>
    /// The save prompt: lists the project's changed files, all checked. OK saves the checked ones;
    /// No saves none and lets the caller go on; Cancel saves none and tells the caller to stop.
    /// </summary>
    public class hkSaveChangesForm : hkDialogForm
    {
        private CheckedListBox m_fileList;

        public hkSaveChangesForm(List<hkRefFile> files) : base("Save Changes")
        {
            AddLabel("m_label", "Save changes to these files?");
            m_fileList = AddControl("m_fileList", new CheckedListBox());
            m_fileList.CheckOnClick = true;
            foreach (hkRefFile file in files)
            {
                m_fileList.Items.Add(file.LongFilename, true);
            }
            AddOkCancel();
            AddButton("m_noButton", "No", DialogResult.No);
        }

        public static bool AreAnyFilesDirty()
        {
            return hkDataStore.DirtyFiles().Count > 0;
        }

        /// <summary>
        /// Asks which changed files to save, if there are any, and saves them; false when the user
        /// cancels.
        /// </summary>
        public static bool DoSaveChangesForm()
        {
            List<hkRefFile> files = hkDataStore.DirtyFiles();
            if (files.Count == 0)
            {
                return true;
            }
            using (hkSaveChangesForm form = new hkSaveChangesForm(files))
            {
                DialogResult result = form.ShowDialog();
                if (result != DialogResult.OK)
                {
                    return result == DialogResult.No;
                }
                hkDataStore.SaveProject(form.m_fileList.CheckedIndices.Cast<int>().Select(i => files[i]).ToList());
                return true;
            }
        }

        /// <summary>
        /// Saves the project and every changed file without asking.
        /// </summary>
        public static void QuickSaveAllModified()
        {
            hkDataStore.SaveProject(null);
        }
    }
}
