using System;
using System.Windows.Forms;

namespace LanroRen
{
    /// <summary>
    /// The main window of the tool: a menu bar with one menu per hkToolStripMenuFactory.hkMenuType.
    /// </summary>
    public class hkMainForm : Form
    {
        private MenuStrip m_menuStrip;

        public hkMainForm()
        {
            Text = "LanroRen";
            Width = 1024;
            Height = 768;

            m_menuStrip = new MenuStrip();
            m_menuStrip.Name = "m_menuStrip";
            foreach (string type in new string[] { "File", "Edit", "Modify", "Layout", "Tools", "Network", "Help" })
            {
                ToolStripMenuItem menu = new ToolStripMenuItem(type);
                menu.Name = type;
                m_menuStrip.Items.Add(menu);
            }
            MainMenuStrip = m_menuStrip;
            Controls.Add(m_menuStrip);
        }

        public MenuStrip MenuStrip
        {
            get { return m_menuStrip; }
        }
    }
}
