using System;
using System.Windows.Forms;

namespace LanroRen
{
    /// <summary>
    /// The main window of the tool: a menu bar with one menu per hkToolStripMenuFactory.hkMenuType,
    /// filled by the factory each time it opens, and a log pane at the bottom showing
    /// hkDataStore.Log. It receives the message pump's messages; Exit closes it, and with it the
    /// program.
    /// </summary>
    public class hkMainForm : Form
    {
        private MenuStrip m_menuStrip;
        private ListBox m_logPane;

        public hkMainForm()
        {
            Text = "LanroRen";
            Width = 1024;
            Height = 768;

            m_menuStrip = new MenuStrip();
            m_menuStrip.Name = "m_menuStrip";
            foreach (hkToolStripMenuFactory.hkMenuType type in Enum.GetValues(typeof(hkToolStripMenuFactory.hkMenuType)))
            {
                ToolStripMenuItem menu = new ToolStripMenuItem(type.ToString());
                menu.Name = type.ToString();
                menu.Tag = type;
                // A placeholder item until the menu is first opened, so that it opens.
                menu.DropDownItems.Add(string.Empty);
                menu.DropDownOpening += OnMenuOpening;
                m_menuStrip.Items.Add(menu);
            }
            MainMenuStrip = m_menuStrip;
            Controls.Add(m_menuStrip);

            m_logPane = new ListBox();
            m_logPane.Name = "m_logPane";
            m_logPane.Dock = DockStyle.Bottom;
            m_logPane.Height = 120;
            m_logPane.IntegralHeight = false;
            m_logPane.Items.AddRange(hkDataStore.Log.Entries);
            Controls.Add(m_logPane);
            hkDataStore.Log.EntryAdded += OnLogEntryAdded;
            hkMessagePump.AddReceiver(OnMessagePumpMessage);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                hkDataStore.Log.EntryAdded -= OnLogEntryAdded;
                hkMessagePump.RemoveReceiver(OnMessagePumpMessage);
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Fills a menu with the commands the factory gives for it now; a click runs one through
        /// hkMenuFactoryUtils.OnMenuItemClicked.
        /// </summary>
        private void OnMenuOpening(object sender, EventArgs e)
        {
            ToolStripMenuItem menu = (ToolStripMenuItem)sender;
            hkToolStripMenuFactory.PopulateDropdownItemsFromType(menu, (hkToolStripMenuFactory.hkMenuType)menu.Tag);
        }

        /// <summary>
        /// Shows a new log entry at the end of the log pane, on the window's thread.
        /// </summary>
        private void OnLogEntryAdded(string entry)
        {
            if (m_logPane.InvokeRequired)
            {
                m_logPane.BeginInvoke(new Action<string>(OnLogEntryAdded), entry);
                return;
            }
            m_logPane.TopIndex = m_logPane.Items.Add(entry);
        }

        private object OnMessagePumpMessage(object sender, string message, object parm1, object parm2, object parm3)
        {
            if (message == "Exit")
            {
                Close();
            }
            return null;
        }

        public MenuStrip MenuStrip
        {
            get { return m_menuStrip; }
        }
    }
}
