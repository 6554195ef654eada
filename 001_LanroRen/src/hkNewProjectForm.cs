using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace LanroRen
{
    /// <summary>
    /// Asks for the name and folder of a new project. OK, with both given, sets
    /// hkDataStore.NewProjectPath: the project goes into a folder of its name in that folder.
    /// </summary>
    public class hkNewProjectForm : Form
    {
        private TextBox m_nameBox;
        private TextBox m_folderBox;

        public hkNewProjectForm()
        {
            Text = "New Project";
            Size = new Size(460, 160);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;

            TableLayoutPanel table = new TableLayoutPanel();
            table.Dock = DockStyle.Fill;
            table.ColumnCount = 2;
            table.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            m_nameBox = new TextBox();
            m_nameBox.Name = "m_nameBox";
            m_nameBox.Dock = DockStyle.Fill;
            m_folderBox = new TextBox();
            m_folderBox.Name = "m_folderBox";
            m_folderBox.Dock = DockStyle.Fill;
            m_folderBox.Text = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            table.Controls.Add(new Label { Text = "Name:", AutoSize = true, Anchor = AnchorStyles.Left }, 0, 0);
            table.Controls.Add(m_nameBox, 1, 0);
            table.Controls.Add(new Label { Text = "Folder:", AutoSize = true, Anchor = AnchorStyles.Left }, 0, 1);
            table.Controls.Add(m_folderBox, 1, 1);

            Button okButton = new Button();
            okButton.Name = "m_okButton";
            okButton.Text = "OK";
            okButton.Click += OnOkClicked;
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

            Controls.Add(table);
            Controls.Add(buttons);
            AcceptButton = okButton;
            CancelButton = cancelButton;
        }

        private void OnOkClicked(object sender, EventArgs e)
        {
            string name = m_nameBox.Text.Trim();
            if (name.Length == 0 || m_folderBox.Text.Trim().Length == 0)
            {
                return;
            }
            hkDataStore.NewProjectPath = Path.Combine(m_folderBox.Text.Trim(), name, name + ".hkp");
            DialogResult = DialogResult.OK;
        }
    }
}
