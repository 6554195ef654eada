using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace LanroRen
{
    /// <summary>
    /// Offers to make read-only files writable: lists them, all checked. OK makes the checked ones
    /// writable; Cancel leaves them.
    /// </summary>
    public class hkChangeRWForm : Form
    {
        private CheckedListBox m_fileList;

        public hkChangeRWForm(List<string> filenames)
        {
            Text = "Read-Only Files";
            Size = new Size(520, 320);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;

            Label label = new Label();
            label.Text = "These files are read-only. Make them writable?";
            label.Dock = DockStyle.Top;
            m_fileList = new CheckedListBox();
            m_fileList.Name = "m_fileList";
            m_fileList.Dock = DockStyle.Fill;
            m_fileList.CheckOnClick = true;
            foreach (string filename in filenames)
            {
                m_fileList.Items.Add(filename, true);
            }

            Button okButton = new Button();
            okButton.Name = "m_okButton";
            okButton.Text = "Make Writable";
            okButton.AutoSize = true;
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
