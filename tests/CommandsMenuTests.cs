/*
 * Checks that each top-level menu of the main window is filled when it opens, with items enabled
 * or disabled according to the current selection, and that clicking an item runs its command. The
 * test selects one state, opens every menu in turn and flattens its items into slash-joined paths,
 * so nested items can be checked by name. It then clicks Delete and reads the undo stack.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace LanroRen.Tests
{
    /// <summary>
    /// The main window's menus, as the factory fills them when they open.
    /// </summary>
    public class CommandsMenuTests : DataStoreSettings
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so the undo system is flushed before every
        /// one, ahead of the undo stack check at the end.
        /// </summary>
        public CommandsMenuTests()
        {
            hkUndoSystem.Flush();
        }

        // The items of an open menu by path ("State/Add New/Clip..."), with whether each is enabled.
        private static Dictionary<string, bool> Items(ToolStripItemCollection items, string path)
        {
            // Only ToolStripMenuItem entries are kept, so separators drop out. For example, State
            // > Add New > Clip... gives the keys "State", "State/Add New" and "State/Add
            // New/Clip...".
            Dictionary<string, bool> result = new Dictionary<string, bool>();
            foreach (ToolStripMenuItem item in items.OfType<ToolStripMenuItem>())
            {
                result[path + item.Text] = item.Enabled;
                // An item's own entry is set with the indexer, but its descendants are merged with
                // Add, which throws ArgumentException if a path repeats.
                foreach (KeyValuePair<string, bool> child in Items(item.DropDownItems, path + item.Text + "/"))
                    result.Add(child.Key, child.Value);
            }
            return result;
        }

        [Fact]
        public void EachMenuIsBuiltWhenItOpensAsTheSelectionImplies()
        {
            hkDataStore.NewProjectPath = Path.Combine(m_dir, "P", "P.hkp");
            hkDataStore.LoadProject("", true);
            // The new behavior file's first state machine gets one state, and that state becomes
            // the whole selection the menus are built from.
            hkStateMachine root = (hkStateMachine)hkDataStore.CreateBehaviorFile(m_dir, "Walk.hkb", false).EnumItems(typeof(hkStateMachine))[0];
            hkState state = root.AddState(null, Point.Empty);
            hkDataStore.Selection.SelectFromScratch(state);
            Dictionary<string, Dictionary<string, bool>> menus = new Dictionary<string, Dictionary<string, bool>>();

            using (hkMainForm form = new hkMainForm())
            {
                form.Show();
                foreach (ToolStripMenuItem menu in form.MainMenuStrip.Items)
                {
                    // Each drop-down is opened before its items are read and hidden before the
                    // next one, so only one menu is open at a time.
                    menu.ShowDropDown();
                    menus[menu.Text] = Items(menu.DropDownItems, string.Empty);
                    menu.HideDropDown();
                }

                // The dictionary indexer throws KeyNotFoundException for a missing path, so each
                // check also proves the item exists.
                Assert.True(menus["File"]["Configure Project..."]);
                Assert.True(menus["Edit"]["Delete"]);
                Assert.True(menus["Modify"]["State/Add New/Clip..."]);
                Assert.True(menus["Modify"]["State/Set as Default Start State"]);
                Assert.False(menus["Modify"]["Blend/Add New/Clips..."]);
                Assert.False(menus["Modify"]["State Machine/Create New/Empty State"]);
                Assert.True(menus["Modify"]["State Machine/Add Variable/Real"]);
                Assert.Empty(menus["Layout"]);
                Assert.True(menus["Tools"]["Options..."]);
                Assert.True(menus["Network"]["Remote Connection"]);
                Assert.True(menus["Help"]["Keyboard Shortcuts..."]);

                // A click runs the command in an undo group named after it.
                ToolStripMenuItem edit = (ToolStripMenuItem)form.MainMenuStrip.Items["Edit"];
                edit.ShowDropDown();
                UiTest.ClickMenu(edit.DropDownItems, "Delete");
                Assert.Null(state.GetRefFile());
                Assert.Equal("Delete", hkUndoSystem.UndoStack.Peek().Comment);
            }
        }
    }
}
