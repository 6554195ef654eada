using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace LanroRen
{
    /// <summary>
    /// The find window: a search text, Find Next and Find All, which run hkFindNextCommand and
    /// hkFindAllCommand. Their messages (FindNextItem, FindAllItems) come back to FindNext and
    /// FindAll here: the project's nodes whose names hold the text, in any case, are found (none
    /// for an empty text, which the log tells); Find All lists them in the log and selects them
    /// all, Find Next selects the one after the first selected node (the first after the last).
    /// </summary>
    public class hkFindForm : Form
    {
        private TextBox m_text;

        public hkFindForm()
        {
            Text = "Find";
            Width = 300;
            Height = 120;
            ShowInTaskbar = false;
            Button findAll = new Button();
            findAll.Name = "m_findAllButton";
            findAll.Text = "Find All";
            findAll.Dock = DockStyle.Top;
            findAll.Click += delegate { new hkFindAllCommand().Execute(); };
            Controls.Add(findAll);
            Button findNext = new Button();
            findNext.Name = "m_findNextButton";
            findNext.Text = "Find Next";
            findNext.Dock = DockStyle.Top;
            findNext.Click += delegate { new hkFindNextCommand().Execute(); };
            Controls.Add(findNext);
            m_text = new TextBox();
            m_text.Name = "m_text";
            m_text.Dock = DockStyle.Top;
            Controls.Add(m_text);
            AcceptButton = findNext;
            ActiveControl = m_text;
        }

        private List<hkBaseNode> Find()
        {
            List<hkBaseNode> found = hkDataStore.AllFiles().SelectMany(file => file.Items).Where(node => m_text.Text.Length > 0 && node.Name != null &&
                node.Name.IndexOf(m_text.Text, StringComparison.OrdinalIgnoreCase) >= 0).ToList();
            if (found.Count == 0)
            {
                hkDataStore.Log.AddMessage("Nothing found for \"" + m_text.Text + "\"");
            }
            return found;
        }

        public void FindAll()
        {
            List<hkBaseNode> found = Find();
            found.ForEach(node => hkDataStore.Log.AddMessage("Found " + node.Name + " in " + node.GetRefFile().ItemName));
            if (found.Count > 0)
            {
                hkDataStore.Selection.SelectFromScratch(found, null);
            }
        }

        public void FindNext()
        {
            List<hkBaseNode> found = Find();
            if (found.Count > 0)
            {
                hkDataStore.Selection.SelectFromScratch(found[(found.IndexOf(hkDataStore.Selections.QuickDeref(0)) + 1) % found.Count]);
            }
        }
    }
}
