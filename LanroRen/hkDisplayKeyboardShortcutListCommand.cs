/*
 * Shows the shortcut keys of the menu items in every open form's main menu, one per line, in a
 * message box. Execute walks each form's MainMenuStrip and passes its items to AddShortcuts.
 * AddShortcuts recurses into the sub-menus, building a "menu > item" path and adding to the one
 * shared list.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace LanroRen
{
    /// <summary>
    /// Lists the keyboard shortcuts that the menus of the open windows define.
    /// </summary>
    [hkToolTip("Displays the keyboard shortcuts of the menus.")]
    [hkNonUndoableCommand]
    public class hkDisplayKeyboardShortcutListCommand : hkCommand
    {
        public bool Enabled
        {
            get { return true; }
        }

        public string Name
        {
            get { return "Keyboard Shortcuts..."; }
        }

        public void Execute()
        {
            List<string> shortcuts = new List<string>();
            foreach (Form form in Application.OpenForms)
            {
                if (form.MainMenuStrip != null)
                {
                    AddShortcuts(form.MainMenuStrip.Items, string.Empty, shortcuts);
                }
            }
            // With no shortcuts found, a fixed sentence is shown in place of an empty box.
            string text = shortcuts.Count > 0 ? string.Join("\r\n", shortcuts.ToArray()) : "The menus define no keyboard shortcuts.";
            MessageBox.Show(text, "Keyboard Shortcuts");
        }

        // Adds "menu > item: keys" for each item with a shortcut, its sub-menus included.
        private static void AddShortcuts(ToolStripItemCollection items, string path, List<string> shortcuts)
        {
            foreach (ToolStripItem item in items)
            {
                ToolStripMenuItem menuItem = item as ToolStripMenuItem;
                // Separators and other non-menu items are skipped, along with anything below them.
                if (menuItem == null)
                {
                    continue;
                }
                string itemPath = path + menuItem.Text;
                if (menuItem.ShortcutKeys != Keys.None)
                {
                    // Control|S on the Save item of File gives "File > Save: Ctrl+S".
                    shortcuts.Add(itemPath + ": " + new KeysConverter().ConvertToString(menuItem.ShortcutKeys));
                }
                // This recursion runs even when the item has no shortcut, so items below it are
                // still listed.
                AddShortcuts(menuItem.DropDownItems, itemPath + " > ", shortcuts);
            }
        }
    }
}
