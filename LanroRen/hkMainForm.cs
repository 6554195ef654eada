using System;
using System.Drawing;
using System.Windows.Forms;

namespace LanroRen
{
    /// <summary>
    /// The main window of the tool: a menu bar with one menu per hkToolStripMenuFactory.hkMenuType,
    /// filled by the factory each time it opens, a tool strip (Save All, Undo, Redo), the project
    /// tree beside the graph view, and a log pane at the bottom showing hkDataStore.Log. It
    /// receives the message pump's messages: Exit closes it, and with it the program;
    /// ShowScratchPad and ShowFindForm open the properties and find windows, FindAllItems and
    /// FindNextItem search in the find window; ShowConnectDialog shows the remote debugger and its
    /// connect dialog (hkDebuggerHost); the selection and the messages of changes bring the tree,
    /// the graph and the properties up to date.
    /// </summary>
    public class hkMainForm : Form
    {
        private MenuStrip m_menuStrip;
        private ListBox m_logPane;
        private ToolStrip m_toolStrip;
        private hkAssetTreeView m_treeView;
        private hkGraphView m_graphView;
        private hkPropertiesForm m_propertiesForm;
        private hkFindForm m_findForm;
        private hkDebuggerHost m_debugger = new hkDebuggerHost();
        // The undo step on top when the views were last built (null for none).
        private hkUndoSystem.UndoStep m_lastUndoStep;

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

            // The tool strip's art is missing: blank images stand in for it.
            m_toolStrip = new ToolStrip();
            m_toolStrip.Name = "m_toolStrip";
            m_toolStrip.Items.Add(new hkCommandToolStripButton(new hkSaveAllCommand(), new Bitmap(16, 16), "Save All", null));
            hkCommandToolStripSplitButton undo = new hkCommandToolStripSplitButton(new hkUndoNTimesCommand("Undo", 1), new Bitmap(16, 16), "Undo", null);
            undo.DropDownItems.Add(string.Empty);
            undo.DropDownOpening += delegate
            {
                undo.DropDownItems.Clear();
                undo.DropDownItems.AddRange(hkMenuFactoryUtils.BuildMenuItemsFromObjects(hkMenuFactoryUtils.BuildUndoCommands()));
            };
            m_toolStrip.Items.Add(undo);
            hkCommandDynamicToolStripSplitButton redo = new hkCommandDynamicToolStripSplitButton(new Bitmap(16, 16), "Redo", hkMenuFactoryUtils.BuildRedoCommands);
            redo.Name = "Redo";
            redo.Text = "Redo";
            redo.DropDownItems.Add(string.Empty);
            m_toolStrip.Items.Add(redo);
            Controls.Add(m_toolStrip);

            SplitContainer split = new SplitContainer();
            split.Dock = DockStyle.Fill;
            split.FixedPanel = FixedPanel.Panel1;
            m_treeView = new hkAssetTreeView();
            m_treeView.Dock = DockStyle.Fill;
            split.Panel1.Controls.Add(m_treeView);
            m_graphView = new hkGraphView();
            m_graphView.Dock = DockStyle.Fill;
            split.Panel2.Controls.Add(m_graphView);
            Controls.Add(split);
            // Docked in reverse order: the log, the menus, the tool strip, then the rest filled.
            m_toolStrip.BringToFront();
            split.BringToFront();
            split.SplitterDistance = 260;
            m_treeView.Rebuild();
            m_graphView.ShowSelection();

            hkDataStore.Log.EntryAdded += OnLogEntryAdded;
            hkMessagePump.AddReceiver(OnMessagePumpMessage);
            Application.Idle += OnIdle;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                hkDataStore.Log.EntryAdded -= OnLogEntryAdded;
                hkMessagePump.RemoveReceiver(OnMessagePumpMessage);
                Application.Idle -= OnIdle;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Leaving the tool closes the project, asking first to save changed files as Close
        /// Project does; a cancel keeps the project and the tool open.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            if (hkDataStore.ProjectLoaded)
            {
                new hkCloseProjectCommand(true).Execute();
                e.Cancel = hkDataStore.ProjectLoaded;
            }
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
            switch (message)
            {
                case "Exit":
                    Close();
                    break;
                case "ShowScratchPad":
                    m_propertiesForm = ShowToolWindow(m_propertiesForm);
                    break;
                case "ShowFindForm":
                    m_findForm = ShowToolWindow(m_findForm);
                    break;
                case "FindAllItems":
                    m_findForm.FindAll();
                    break;
                case "FindNextItem":
                    m_findForm.FindNext();
                    break;
                case "ShowConnectDialog":
                    m_debugger.ShowConnectDialog(this);
                    break;
                case "CurrentCharacterChange":
                    m_debugger.CurrentCharacterChanged();
                    m_treeView.Rebuild();
                    m_graphView.ShowSelection();
                    break;
                case "SelectionChange":
                    m_treeView.ShowSelection();
                    m_graphView.ShowSelection();
                    ShowPropertiesOfSelection();
                    break;
                case "ProjectChange":
                case "ObjectsAdded":
                case "ObjectsDeleted":
                case "DataChanged":
                case "SimplePropertyChangedOnNode":
                case "SimplePropertyChangedOnNodeCollection":
                case "RebuildAssetViewer":
                case "RebuildAssetsTab":
                case "RefreshSourceControl":
                case "RefreshCharacterEditor":
                case "RefreshTerrain":
                    m_treeView.Rebuild();
                    m_graphView.ShowSelection();
                    break;
            }
            return null;
        }

        /// <summary>
        /// Most commands change the model in an undo group without a message: once another undo
        /// step is on top, the views are built again.
        /// </summary>
        private void OnIdle(object sender, EventArgs e)
        {
            hkUndoSystem.UndoStep step = hkUndoSystem.UndoStack.Count == 0 ? null : hkUndoSystem.UndoStack.Peek();
            if (step != m_lastUndoStep)
            {
                m_lastUndoStep = step;
                m_treeView.Rebuild();
                m_graphView.ShowSelection();
                ShowPropertiesOfSelection();
            }
        }

        private void ShowPropertiesOfSelection()
        {
            if (m_propertiesForm != null && !m_propertiesForm.IsDisposed)
            {
                m_propertiesForm.ShowSelection();
            }
        }

        /// <summary>
        /// Shows the tool window, made anew (owned by this window) when there is none open.
        /// </summary>
        private T ShowToolWindow<T>(T form) where T : Form, new()
        {
            if (form == null || form.IsDisposed)
            {
                form = new T();
                form.Owner = this;
            }
            form.Show();
            form.Activate();
            return form;
        }

        public MenuStrip MenuStrip
        {
            get { return m_menuStrip; }
        }
    }
}
