/*
 * Builds WinForms ToolStrip menu items from hkCommand objects and sends clicks back to them. Each
 * item created by InsertMenuItemAtIndex keeps its command in Tag, and OnMenuItemClicked reads it
 * back, checks for hkNonUndoableCommandAttribute and wraps undoable commands in an undo group.
 * Tooltips come from a public ToolTip string property, or else the hkToolTip attribute, with an
 * undo note appended. Flyout commands recurse through BuildMenuItemsFromObjects to build their
 * submenus. The remaining helpers turn undo/redo history, the copy buffer or the current selection
 * into commands for these menus.
 */
using System;
using System.Collections.Generic;

using System.Windows.Forms;
using System.Drawing;
using System.Reflection;

using LanroRen;

namespace LanroRen
{
    public class hkMenuFactoryUtils
    {
        /// <summary>
        /// Takes a mix of hkCommand and hkCommandMenuItem objects and skips any other object, null
        /// included. A throwaway ToolStripMenuItem collects the items so InsertMenuItemAtIndex can
        /// be reused, and its items are then copied out into the returned array.
        /// </summary>
        public static ToolStripItem[] BuildMenuItemsFromObjects(object[] commands)
        {
            ToolStripMenuItem topLevelItem = new ToolStripMenuItem();

            foreach (object o in commands)
            {
                if (o is hkCommand)
                    AddMenuItemToEnd(topLevelItem.DropDownItems, o as hkCommand);
                else if (o is hkCommandMenuItem)
                {
                    hkCommandMenuItem commandMenuItem = (hkCommandMenuItem)o;
                    AddMenuItemToEnd(topLevelItem.DropDownItems, commandMenuItem.Command);

                    // The just-appended item is the last one; the cast gives null for a separator
                    // (a command named "-"), so Checked and the name override apply only to real
                    // menu items.
                    ToolStripMenuItem menuItem = topLevelItem.DropDownItems[topLevelItem.DropDownItems.Count - 1] as ToolStripMenuItem;
                    if (menuItem != null)
                    {
                        menuItem.Checked = commandMenuItem.Checked;
                        // An empty Name keeps the command's own Name as the text; a null Name is
                        // not equal to string.Empty, so it also replaces the text.
                        if (commandMenuItem.Name != string.Empty)
                        {
                            menuItem.Text = commandMenuItem.Name;
                        }
                    }
                }
            }

            ToolStripItem[] retVal = new ToolStripItem[topLevelItem.DropDownItems.Count];
            for (int i = 0; i < topLevelItem.DropDownItems.Count; i++)
                retVal[i] = topLevelItem.DropDownItems[i];

            return retVal;
        }

        public static void AddMenuItemToStart(ToolStripItemCollection menuItems, hkCommand command)
        {
            InsertMenuItemAtIndex(menuItems, command, 0);
        }

        public static void AddMenuItemToEnd(ToolStripItemCollection menuItems, hkCommand command)
        {
            InsertMenuItemAtIndex(menuItems, command, menuItems.Count);
        }

        /// <summary>
        /// Matches the first item whose Text equals the given string exactly and appends when none
        /// matches; for items "Cut", "Copy", "Paste", passing "Copy" inserts at index 2.
        /// </summary>
        public static void AddMenuItemAfterFirst(ToolStripItemCollection menuItems, hkCommand command, string afterThisMenuItem)
        {
            foreach (ToolStripItem existingItem in menuItems)
            {
                if (existingItem.Text == afterThisMenuItem)
                {
                    int index = menuItems.IndexOf(existingItem);
                    InsertMenuItemAtIndex(menuItems, command, index + 1);
                    return;
                }
            }
            AddMenuItemToEnd(menuItems, command);
        }

        public static void AddMenuItemBeforeFirst(ToolStripItemCollection menuItems, hkCommand command, string beforeThisMenuItem)
        {
            foreach (ToolStripItem existingItem in menuItems)
            {
                if (existingItem.Text == beforeThisMenuItem)
                {
                    int index = menuItems.IndexOf(existingItem);
                    InsertMenuItemAtIndex(menuItems, command, index);
                    return;
                }
            }
            AddMenuItemToEnd(menuItems, command);
        }

        /// <summary>
        /// A null collection or command adds nothing. A disabled flyout stays enabled and is only
        /// greyed through ForeColor, so its submenu can still open; an ordinary item is disabled
        /// through Enabled instead.
        /// </summary>
        private static void InsertMenuItemAtIndex(ToolStripItemCollection menuItems, hkCommand command, int index)
        {
            if (menuItems == null || command == null)
                return;

            ToolStripItem menuItem = null;

            if (command.Name == "-")
                menuItem = new ToolStripSeparator();
            else if (command is hkFlyoutCommand)
            {
                menuItem = new ToolStripMenuItem();
                menuItem.Text = command.Name;

                if (command.Enabled == false)
                    menuItem.ForeColor = SystemColors.GrayText;

                menuItem.Click += new EventHandler(OnMenuItemClicked);
                menuItem.Tag = command;

                (menuItem as ToolStripMenuItem).DropDownItems.AddRange(
                    BuildMenuItemsFromObjects((command as hkFlyoutCommand).ChildCommands));
            }
            else
            {
                menuItem = new ToolStripMenuItem();
                menuItem.Text = command.Name;
                menuItem.Enabled = command.Enabled;
                menuItem.Click += new EventHandler(OnMenuItemClicked);
                menuItem.Tag = command;
            }

            menuItem.ToolTipText = GetToolTipTextFromCommand(command);

            // The public helpers here pass 0, Count or a found index, so the insert branch is the
            // one they use; -1 appends.
            if (index > -1)
                menuItems.Insert(index, menuItem);
            else
                menuItems.Add(menuItem);
        }

        /// <summary>
        /// The first hkToolTip and first hkNonUndoableCommand attribute found, inherited ones
        /// included, are kept. Text precedence is a public instance string property named ToolTip,
        /// then the attribute text, then an empty string.
        /// </summary>
        public static string GetToolTipTextFromCommand(hkCommand command)
        {
            hkToolTipAttribute toolTipAttrib = null;
            hkNonUndoableCommandAttribute nonUndoableCommandAttrib = null;

            MemberInfo commandMemberInfo = command.GetType();
            object[] attributes = commandMemberInfo.GetCustomAttributes(true);
            foreach (System.Attribute a in attributes)
            {
                if (toolTipAttrib == null && a is hkToolTipAttribute)
                    toolTipAttrib = a as hkToolTipAttribute;
                else if (nonUndoableCommandAttrib == null && a is hkNonUndoableCommandAttribute)
                    nonUndoableCommandAttrib = a as hkNonUndoableCommandAttribute;
            } 

            string toolTipString = null;
            if (toolTipString == null)
            {
                // The getter is invoked on the command itself, so a computed tooltip such as
                // "Refresh Animations from disk." reflects its current state.
                PropertyInfo[] propInfo = command.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public);
                foreach (PropertyInfo pi in propInfo)
                {
                    if (pi.Name == "ToolTip" && pi.PropertyType == typeof(string))
                        toolTipString = pi.GetValue(command, null) as string;
                }
            }

            if (toolTipString == null && toolTipAttrib != null)
                toolTipString = toolTipAttrib.Text;

            if (toolTipString == null)
                toolTipString = string.Empty;
	
            string undoText = "";
            // The note is added only when the attribute asks for it, separated by CRLF from a
            // non-empty tooltip and left out if the tooltip already contains it; an empty tooltip
            // yields just the note.
            if (nonUndoableCommandAttrib != null && nonUndoableCommandAttrib.DisplayUndoableToolTip)
            {
                bool skipNewline = false;
                if (!string.IsNullOrEmpty(toolTipString))
                {
                    if (toolTipString.Contains(hkNonUndoableCommandAttribute.UndoableToolTip))
                        skipNewline = true;
                    else
                        undoText += "\r\n";
                }

                if (!skipNewline)
                    undoText += hkNonUndoableCommandAttribute.UndoableToolTip;
            }

            return toolTipString + undoText;
        }

        public static void OrganizeSeparators(ToolStripItemCollection menuItems)
        {
            if (menuItems == null || menuItems.Count < 1)
                return;

            // Each item's flyout is organized too, the last item's included; each item is compared
            // with the next. After removing a duplicate separator, i-- re-checks the same position,
            // so a run of three separators collapses to one.
            for (int i = 0; i < menuItems.Count; i++)
            {
                if (menuItems[i] is ToolStripMenuItem)
                    OrganizeSeparators((menuItems[i] as ToolStripMenuItem).DropDownItems);

                if (i + 1 < menuItems.Count && menuItems[i] is ToolStripSeparator && menuItems[i + 1] is ToolStripSeparator)
                {
                    menuItems.RemoveAt(i + 1);
                    i--;
                }
            }

            // After runs are collapsed, a leading and a trailing separator are dropped; the loop
            // never empties the list, but removing index 0 can, hence the Count check below.
            if (menuItems[0] is ToolStripSeparator)
                menuItems.RemoveAt(0);

            if (menuItems.Count > 0 && menuItems[menuItems.Count - 1] is ToolStripSeparator)
                menuItems.RemoveAt(menuItems.Count - 1);
        }

        /// <summary>
        /// Any hkNonUndoableCommand attribute, inherited ones included, makes the command run
        /// directly. Otherwise Execute runs between BeginGroup and EndGroup so all its edits become
        /// one undo step, labelled by the hkUndoDescription text or the command name.
        /// </summary>
        public static void OnMenuItemClicked(object sender, EventArgs e)
        {
            ToolStripItem menuItem = sender as ToolStripMenuItem;
            if (menuItem != null)
            {
                hkCommand command = menuItem.Tag as hkCommand;
                if (command != null)
                {
                    bool CommandIsUndoable = true;

                    MemberInfo commandMemberInfo = command.GetType();
                    object[] attributes = commandMemberInfo.GetCustomAttributes(true);
                    foreach (System.Attribute a in attributes)
                    {
                        if (a is hkNonUndoableCommandAttribute)
                            CommandIsUndoable = false;
                    }

                    if (CommandIsUndoable)
                    {
                        string undoDescription = command.Name;

                        //Use alternate name if the command supplies one
                        object[] undoDescriptionAttributes = command.GetType().GetCustomAttributes(
                                                                        typeof(hkUndoDescriptionAttribute), false);
                        // The lookup passes false for inherit, so only an hkUndoDescription on the
                        // concrete command class replaces the name.
                        if (undoDescriptionAttributes.Length > 0)
                        {
                            hkUndoDescriptionAttribute attr = undoDescriptionAttributes[0] as hkUndoDescriptionAttribute;
                            undoDescription = attr.Text;
                        }

                        // Batch together multiple commands which appear to the user as one action
                        hkUndoSystem.BeginGroup(undoDescription);
                        
                        command.Execute();
                        
                        // Auto-organizing at the end of the group is skipped only for an
                        // hkRebuildCommand whose RequiresRebuild is true; every other command gets
                        // it.
                        bool DoAutoOrg = !(command is hkRebuildCommand && 
                                           (command as hkRebuildCommand).RequiresRebuild);

                        hkUndoSystem.EndGroup(undoDescription, DoAutoOrg);
                    }
                    else
                        command.Execute();
                }
            }
        }

        // Return hkCommands which can be used to restore to any state in the database's undo directory
        public static hkCommand[] BuildUndoCommands()
        {
            
            // At most 25 titles are requested; entry i undoes i + 1 steps, so the first menu item
            // reverts only the latest action and the third reverts three.
            List<string> titles = hkUndoSystem.GetUndoCommentStrings(25);
            hkCommand[] commands = new hkCommand[titles.Count];
            for(int i=0; i<titles.Count; i++)
                commands[i] = new hkUndoNTimesCommand(titles[i], i + 1);

            return commands;
        }

        // Return hkCommands which can be used to restore to any state in the database's redo directory
        public static hkCommand[] BuildRedoCommands()
        {
            // Same numbering as undo: entry i redoes i + 1 steps.
            List<string> titles = hkUndoSystem.GetRedoCommentStrings(25);
            hkCommand[] commands = new hkCommand[titles.Count];
            for (int i = 0; i < titles.Count; i++)
                commands[i] = new hkRedoNTimesCommand(titles[i], i + 1);

            return commands;
        }

        public static hkCommand[] BuildPasteCommands()
        {
            // Lists the buffer newest first: with a count of 3, menu positions 0, 1, 2 map to
            // buffer indices 2, 1, 0, and each command stores that buffer index for pasting.
            int count = hkCutCopyPaste.GetBufferCount();
            
            hkCommand[] commands = new hkCommand[count];

            for (int i = 0; i < count; ++i)
            {
                string commandName = hkCutCopyPaste.GetBufferDisplayString(hkCutCopyPaste.GetBufferCount() - 1 - i);
                commands[i] = new hkPasteFromHistoryCommand(commandName, hkCutCopyPaste.GetBufferCount() - 1 - i);
            }

            return commands;
        }

        public static hkCommand[] BuildPasteSpecialCommands()
        {
            // Uses the same newest-first mapping as BuildPasteCommands so both menus list items in
            // the same order.
            int count = hkCutCopyPaste.GetBufferCount();

            hkCommand[] commands = new hkCommand[count];

            for (int i = 0; i < count; ++i)
            {
                string commandName = hkCutCopyPaste.GetBufferDisplayString(hkCutCopyPaste.GetBufferCount() - 1 - i);
                commands[i] = new hkPasteSpecialFromHistoryCommand(commandName, hkCutCopyPaste.GetBufferCount() - 1 - i);
            }

            return commands;
        }

        /// <summary>
        /// Returns null when nothing is selected or the first selection is null. A single
        /// folder-type node deletes its parent file from project and depot, any other single node
        /// gets a node delete, and two or more selections share one multi-node delete.
        /// </summary>
        public static hkCommand GetDeleteCommand()
        {
            hkCommand command = null;

            hkBaseNode[] selectedObjects = hkDataStore.Selection.Selections.DerefAll();

            if (selectedObjects.Length == 0 || selectedObjects[0] == null)
                command = null;
            else if (selectedObjects.Length == 1)
            {
                hkBaseNode refObject = selectedObjects[0];

                switch (refObject.ClassType)
                {
                    case hkClassEnum.BehaviorFolder:
                    case hkClassEnum.AnimationFolder:
                    case hkClassEnum.MeshFolder:
                    case hkClassEnum.TerrainFolder:
                    {
                        command = new hkDeleteFromProjectAndServerCommand(refObject.ParentFile.QuickDeref(0));
                        break;
                    }
                    default:
                    {
                        command = new hkDeleteNodeCommand(refObject);
                        break;
                    }
                }
            }
            else
                command = new hkDeleteNodesCommand(selectedObjects);

            return command;
        }

        /// <summary>
        /// Returns null for an empty selection. A single node is paired with the first entry of the
        /// selection trace; two or more selections get a command with null node and trace.
        /// </summary>
        public static hkCommand GetRemoveThisUseCommand()
        {
            hkCommand command = null;

            hkBaseNode[] selectedObjects = hkDataStore.Selection.Selections.DerefAll();

            if (selectedObjects.Length == 0)
                command = null;
            else if (selectedObjects.Length == 1)
            {
                hkBaseNode refObject = selectedObjects[0];
                command = new hkRemoveThisUseCommand(refObject, hkDataStore.SelectionTrace.QuickDeref(0));
            }
            else
                command = new hkRemoveThisUseCommand(null, null);

            return command;
        }
    }
}
