using System;
using System.IO;
using System.Windows.Forms;

namespace LanroRen
{
    /// <summary>
    /// Asks for the name and folder of a new project. OK, with both given, sets
    /// hkDataStore.NewProjectPath: the project goes into a folder of its name in that folder.
    /// </summary>
    public class hkNewProjectForm : hkDialogForm
    {
        private TextBox m_nameBox;
        private TextBox m_folderBox;

        public hkNewProjectForm() : base("New Project")
        {
            AddLabel("m_nameLabel", "Name:");
            m_nameBox = AddControl("m_nameBox", new TextBox());
            AddLabel("m_folderLabel", "Folder:");
            m_folderBox = AddControl("m_folderBox", new TextBox());
            m_folderBox.Text = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            AddOkCancel();
        }

        protected override bool Accept()
        {
            string name = m_nameBox.Text.Trim();
            if (name.Length == 0 || m_folderBox.Text.Trim().Length == 0)
            {
                return false;
            }
            hkDataStore.NewProjectPath = Path.Combine(m_folderBox.Text.Trim(), name, name + ".hkp");
            return true;
        }
    }
}
