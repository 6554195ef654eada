using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace LanroRen
{
    /// <summary>
    /// Offers to make read-only files writable: lists them, all checked. OK makes the checked ones
    /// writable; Cancel leaves them.
    /// </summary>
    public class hkChangeRWForm : hkDialogForm
    {
        private CheckedListBox m_fileList;

        public hkChangeRWForm(List<string> filenames) : base("Read-Only Files")
        {
            AddLabel("m_label", "These files are read-only. Make them writable?");
            m_fileList = AddControl("m_fileList", new CheckedListBox());
            m_fileList.CheckOnClick = true;
            foreach (string filename in filenames)
            {
                m_fileList.Items.Add(filename, true);
            }
            AddOkCancel();
        }

        /// <summary>
        /// Asks about the files and the other file names; true when the user chose OK.
        /// </summary>
        public static bool DoChangeRWForm(List<hkRefFile> files, List<string> filenames)
        {
            using (hkChangeRWForm form = new hkChangeRWForm(files.Select(file => file.LongFilename).Concat(filenames).ToList()))
            {
                if (form.ShowDialog() != DialogResult.OK)
                {
                    return false;
                }
                foreach (string filename in form.m_fileList.CheckedItems.Cast<string>())
                {
                    hkDataStore.ChangeToReadWrite(filename);
                }
                return true;
            }
        }
    }
}
