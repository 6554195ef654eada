using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace LanroRen
{
    /// <summary>
    /// Asks whether to delete one or several files from the project and the server: Yes or No.
    /// </summary>
    public class hkVersionControlConfirmDeleteForm : hkDialogForm
    {
        public hkVersionControlConfirmDeleteForm(bool plural, string shortName)
            : base("Delete")
        {
            AddLabel("m_questionLabel", plural ?
                "Delete \"" + shortName + "\" and the other files from the project and the server?" :
                "Delete \"" + shortName + "\" from the project and the server?");
            CancelButton = AddButton("m_noButton", "No", DialogResult.No);
            AcceptButton = AddButton("m_yesButton", "Yes", DialogResult.Yes);
        }
    }

    /// <summary>
    /// Asks for the description of a submit and which of the files to submit.
    /// </summary>
    public class hkSourceControlSubmitForm : hkDialogForm
    {
        private TextBox m_descriptionBox;
        private CheckedListBox m_fileList;

        public hkSourceControlSubmitForm()
            : base("Submit")
        {
            AddLabel("m_descriptionLabel", "Description:");
            m_descriptionBox = AddControl("m_descriptionBox", new TextBox());
            m_descriptionBox.Multiline = true;
            m_descriptionBox.Height = 80;
            AddLabel("m_filesLabel", "Files:");
            m_fileList = AddControl("m_fileList", new CheckedListBox());
            m_fileList.Height = 160;
            m_fileList.DisplayMember = "ItemName";
            AddOkCancel();
        }

        /// <summary>
        /// Shows the files, all checked; true when the user confirms and the source-control system
        /// submits the checked files with the description.
        /// </summary>
        public bool DoDialog(List<hkRefFile> files)
        {
            foreach (hkRefFile file in files)
            {
                m_fileList.Items.Add(file, true);
            }
            return ShowDialog() == DialogResult.OK &&
                hkSourceControlSystem.GetSourceControlSystem().Submit(m_fileList.CheckedItems.Cast<hkRefFile>().ToList(), m_descriptionBox.Text);
        }
    }
}
