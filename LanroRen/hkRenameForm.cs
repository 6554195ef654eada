using System.Windows.Forms;

namespace LanroRen
{
    /// <summary>
    /// Renames a node. An empty name, or one that another node of its class in its file has, is
    /// refused and the dialog stays open.
    /// </summary>
    public class hkRenameForm : hkDialogForm
    {
        private hkBaseNode m_node;
        private TextBox m_nameBox;
        private Label m_errorLabel;

        public hkRenameForm(hkBaseNode node)
            : base("Rename")
        {
            m_node = node;
            AddLabel("m_nameLabel", "New name:");
            m_nameBox = AddControl("m_nameBox", new TextBox());
            m_nameBox.Text = node.Name;
            m_errorLabel = AddLabel("m_errorLabel", string.Empty);
            m_errorLabel.ForeColor = System.Drawing.Color.Red;
            AddOkCancel();
        }

        protected override bool Accept()
        {
            string name = m_nameBox.Text.Trim();
            if (name.Length == 0)
            {
                m_errorLabel.Text = "The name must not be empty.";
                return false;
            }
            if (!hkDataStore.NameUnique(m_node, m_node.GetRefFile(), m_node.GetType(), name, false, false))
            {
                m_errorLabel.Text = "\"" + name + "\" is already taken.";
                return false;
            }
            m_node.Name = name;
            hkDataStore.DataChanged(m_node, "Name");
            return true;
        }
    }

    /// <summary>
    /// The auto-rename settings, kept in the settings under AutoRename: which nodes an automatic
    /// rename names after what they hold.
    /// </summary>
    public class hkAutoRenameForm : hkDialogForm
    {
        private CheckBox m_renameClips;
        private CheckBox m_renameStates;

        public hkAutoRenameForm()
            : base("Auto-Rename Settings")
        {
            m_renameClips = AddControl("m_renameClips", new CheckBox());
            m_renameClips.Text = "Name clips after their animation";
            m_renameClips.Checked = RenameClips;
            m_renameStates = AddControl("m_renameStates", new CheckBox());
            m_renameStates.Text = "Name states after their child";
            m_renameStates.Checked = RenameStates;
            AddOkCancel();
        }

        /// <summary>
        /// Whether an automatic rename names a clip after its animation.
        /// </summary>
        public static bool RenameClips
        {
            get { return hkDataStore.Config.GetValueAsBool("AutoRename.RenameClips", true); }
        }

        /// <summary>
        /// Whether an automatic rename names a state after its child.
        /// </summary>
        public static bool RenameStates
        {
            get { return hkDataStore.Config.GetValueAsBool("AutoRename.RenameStates", true); }
        }

        protected override bool Accept()
        {
            hkDataStore.Config.SetValue("AutoRename.RenameClips", m_renameClips.Checked);
            hkDataStore.Config.SetValue("AutoRename.RenameStates", m_renameStates.Checked);
            return true;
        }
    }
}
