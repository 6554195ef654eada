using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace LanroRen
{
    /// <summary>
    /// The save prompt: lists the project's changed files, all checked. OK saves the checked ones;
    /// Cancel saves none and tells the caller to stop.
    /// </summary>
    public class hkSaveChangesForm : Form
    {
        private CheckedListBox m_fileList;

        public hkSaveChangesForm(List<hkRefFile> files)
        {
            Text = "Save Changes";
            Size = new Size(520, 320);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;

            Label label = new Label();
            label.Text = "Save changes to these files?";
            label.Dock = DockStyle.Top;
            m_fileList = new CheckedListBox();
            m_fileList.Name = "m_fileList";
            m_fileList.Dock = DockStyle.Fill;
            m_fileList.CheckOnClick = true;
            foreach (hkRefFile file in files)
            {
                m_fileList.Items.Add(file.LongFilename, true);
            }

            Button okButton = new Button();
            okButton.Name = "m_okButton";
            okButton.Text = "OK";
            okButton.DialogResult = DialogResult.OK;
            Button cancelButton = new Button();
            cancelButton.Name = "m_cancelButton";
            cancelButton.Text = "Cancel";
            cancelButton.DialogResult = DialogResult.Cancel;
            FlowLayoutPanel buttons = new FlowLayoutPanel();
            buttons.Dock = DockStyle.Bottom;
            buttons.FlowDirection = FlowDirection.RightToLeft;
            buttons.Height = 34;
            buttons.Controls.Add(cancelButton);
            buttons.Controls.Add(okButton);

            Controls.Add(m_fileList);
            Controls.Add(label);
            Controls.Add(buttons);
            AcceptButton = okButton;
            CancelButton = cancelButton;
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
                if (form.ShowDialog() != DialogResult.OK)
                {
                    return false;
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

namespace CommonDialogs
{
    // The commands' dialogs are in LanroRen; some command files import this namespace too.
}
