/*
 * Tests the main window as a user drives it, on a new project whose animation folder holds two
 * empty .hkx files. The constructor loads the project and creates a behavior file, taking that
 * file's first state machine as m_root. It then flushes the undo system and shows hkMainForm.
 * Tests find controls by name, call protected event methods through reflection to stand in for
 * mouse and drag input, and let UiTest helpers click menus and answer dialogs. They then check the
 * data store, the tree, the top undo comment and files on disk. Dispose closes the form before the
 * base cleanup.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace LanroRen.Tests
{
    /// <summary>
    /// The main window's jobs: tree and graph menus, drag and drop, tool strip, properties and find.
    /// </summary>
    public class WindowTests : DataStoreSettings
    {
        private readonly hkRefFile m_file;
        private readonly hkStateMachine m_root;
        private readonly hkMainForm m_form;

        public WindowTests()
        {
            // These empty files are later found as animations named Run and Walk.
            Directory.CreateDirectory(Path.Combine(m_dir, "P", "Animations"));
            File.WriteAllText(Path.Combine(m_dir, "P", "Animations", "Run.hkx"), "");
            File.WriteAllText(Path.Combine(m_dir, "P", "Animations", "Walk.hkx"), "");
            hkDataStore.NewProjectPath = Path.Combine(m_dir, "P", "P.hkp");
            hkDataStore.LoadProject("", true);
            m_file = hkDataStore.CreateBehaviorFile(false);
            m_root = (hkStateMachine)m_file.EnumItems(typeof(hkStateMachine))[0];
            // Setup changes stay off the undo stack, so a test can Peek the comment of its own
            // last command.
            hkUndoSystem.Flush();
            m_form = new hkMainForm();
            m_form.Show();
        }

        public override void Dispose()
        {
            m_form.Dispose();
            base.Dispose();
        }

        private T Find<T>(string name) where T : Control
        {
            // Searches nested controls and takes the first match; throws if no control has that
            // name.
            return (T)m_form.Controls.Find(name, true)[0];
        }

        // Calls a control's protected event method, as WinForms does for a mouse or drag event.
        private static void Raise(Control control, string method, EventArgs e)
        {
            // Looks up the method as an instance non-public method of the control's runtime type,
            // which also finds protected members inherited from base classes. The caller keeps the
            // args object, so it can read back values the handler sets, such as a drag effect.
            control.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { e });
        }

        private static IEnumerable<TreeNode> TreeNodes(TreeNodeCollection nodes)
        {
            // Flattens the tree depth first, each node before its children.
            return nodes.Cast<TreeNode>().SelectMany(node => new[] { node }.Concat(TreeNodes(node.Nodes)));
        }

        [Fact]
        public void TreeContextMenuBuildsAndRunsACommand()
        {
            hkAssetTreeView tree = Find<hkAssetTreeView>("treeViewAssets");
            TreeNode states = TreeNodes(tree.Nodes).Single(node => node.Text == "States");

            // A right click through OnNodeMouseClick builds the context menu, which the tree
            // exposes as ShownMenu.
            Raise(tree, "OnNodeMouseClick", new TreeNodeMouseClickEventArgs(states, MouseButtons.Right, 1, 5, 5));
            UiTest.ClickMenu(tree.ShownMenu.Items, "Empty State");

            Assert.Equal(1, m_root.States.RefCount);
            Assert.Equal("Add Empty State", hkUndoSystem.UndoStack.Peek().Comment);
            // After the add, the tree selects the node of the new state.
            Assert.Same(m_root.States[0], tree.SelectedNode.Tag);
        }

        [Fact]
        public void StatesAddedThroughTheMenuStandSideBySide()
        {
            hkAssetTreeView tree = Find<hkAssetTreeView>("treeViewAssets");
            for (int i = 0; i < 3; i++)
            {
                Raise(tree, "OnNodeMouseClick", new TreeNodeMouseClickEventArgs(TreeNodes(tree.Nodes).Single(node => node.Text == "States"), MouseButtons.Right, 1, 5, 5));
                UiTest.ClickMenu(tree.ShownMenu.Items, "Empty State");
            }

            // Each state added this way sits 150 units to the right of the previous one on the
            // same row: 0, 150, 300.
            Assert.Equal(new[] { new PointF(0, 0), new PointF(150, 0), new PointF(300, 0) }, m_root.States.DerefAll().Select(state => new PointF(state.X, state.Y)));
        }

        [Fact]
        public void ExitWithAChangedFileAsksAndCancelKeepsTheToolWhileNoLeavesWithoutSaving()
        {
            // Saving first puts the unchanged name on disk, so "Changed" exists only in memory.
            hkDataStore.SaveProject(null);
            m_root.Name = "Changed";
            m_file.Dirty = true;
            ToolStripMenuItem menu = (ToolStripMenuItem)m_form.MainMenuStrip.Items["File"];
            Action exit = () =>
            {
                menu.ShowDropDown();
                UiTest.ClickMenu(menu.DropDownItems, "Exit");
            };

            // Cancel keeps the window open, the project loaded and the file dirty.
            UiTest.Drive<hkSaveChangesForm>(exit, form => UiTest.Click(form, "m_cancelButton"));
            Assert.False(m_form.IsDisposed);
            Assert.True(hkDataStore.ProjectLoaded && m_file.Dirty);
            // "No" closes the window and unloads the project without writing the change, so the
            // file on disk still lacks "Changed".
            UiTest.Drive<hkSaveChangesForm>(exit, form => UiTest.Click(form, "m_noButton"));

            Assert.True(m_form.IsDisposed);
            Assert.False(hkDataStore.ProjectLoaded);
            Assert.DoesNotContain("Changed", File.ReadAllText(m_file.LongFilename));
        }

        [Fact]
        public void GraphBackgroundMenuAddsANodeWhereItWasClicked()
        {
            // Selecting the file's first item makes the graph show its contents.
            hkDataStore.Selection.SelectFromScratch(m_file.ChildItems[0]);
            hkGraphView graph = Find<hkGraphView>("m_graphView");
            // A right mouse-up on the empty graph at (200, 150) opens the background menu and
            // records that point.
            Raise(graph, "OnMouseUp", new MouseEventArgs(MouseButtons.Right, 1, 200, 150, 0));

            // Choosing the first list entry, which is the Run animation, adds a blend with that
            // clip as its first generator.
            UiTest.Drive<hkDialogForm>(() => UiTest.ClickMenu(graph.ShownMenu.Items, "Add Blend..."), dialog =>
            {
                UiTest.Find<ListBox>(dialog, "m_list").SelectedIndex = 0;
                UiTest.Click(dialog, "m_okButton");
            });

            hkBlend blend = (hkBlend)m_file.EnumItems(typeof(hkBlend))[0];
            // The new blend is placed where the menu was opened.
            Assert.Equal(new PointF(200, 150), new PointF(blend.X, blend.Y));
            Assert.Equal("Run", blend.Generators[0].Name);
        }

        [Fact]
        public void DropOfAnAnimationOnABlendAddsAClip()
        {
            hkBlend blend = (hkBlend)hkDataStore.CreateObject(typeof(hkBlend), m_file, 50);
            blend.X = 40;
            blend.Y = 60;
            hkDataStore.Selection.SelectFromScratch(blend);
            hkAnimation walk = hkDataStore.Animations.ChildFiles.DerefAll().Select(file => (hkAnimation)file.ChildItems[0]).Single(a => a.Name == "Walk");
            hkGraphView graph = Find<hkGraphView>("m_graphView");
            // Drag args take screen coordinates. Client point (50, 70) lies 10 units right of and
            // below the blend at (40, 60), where the graph treats the drop as landing on the
            // blend.
            Point at = graph.PointToScreen(new Point(50, 70));
            // The data object carries a broker that wraps the add-animation command; Copy is the
            // allowed effect and the current effect starts as None.
            DragEventArgs e = new DragEventArgs(new DataObject(new hkDragAndDropCommandBroker(new hkAddAnimationToReceiverCommand(walk))), 0, at.X, at.Y, DragDropEffects.Copy, DragDropEffects.None);

            // OnDragOver sets Effect to Copy on a valid target, and the same args are then used
            // for the drop.
            Raise(graph, "OnDragOver", e);
            Assert.Equal(DragDropEffects.Copy, e.Effect);
            Raise(graph, "OnDragDrop", e);

            Assert.Same(walk, ((hkClip)blend.Generators[0]).Animation[0]);
            // The undo comment names the target blend.
            Assert.Equal("Add Animation to " + blend.Name, hkUndoSystem.UndoStack.Peek().Comment);
        }

        [Fact]
        public void CharacterFileMenuActivatesAndDeletesTheCharacter()
        {
            hkDataStore.CreateCharacter(false);
            hkAssetTreeView tree = Find<hkAssetTreeView>("treeViewAssets");
            TreeNode file = TreeNodes(tree.Nodes).Single(node => node.Text == "Character.hkc");

            Raise(tree, "OnNodeMouseClick", new TreeNodeMouseClickEventArgs(file, MouseButtons.Right, 1, 5, 5));
            UiTest.ClickMenu(tree.ShownMenu.Items, "Active in Viewport");

            Assert.True(((hkCharacter)file.Tag).IsActive());
            Raise(tree, "OnNodeMouseClick", new TreeNodeMouseClickEventArgs(file, MouseButtons.Right, 1, 5, 5));
            // Delete asks for confirmation, which is answered Yes.
            UiTest.AnswerMessageBox(() => UiTest.ClickMenu(tree.ShownMenu.Items, "Delete"), "Yes");
            Assert.Empty(hkDataStore.Characters.ChildFiles.DerefAll());
            Assert.DoesNotContain(TreeNodes(tree.Nodes), node => node.Text == "Character.hkc");
        }

        [Fact]
        public void FileLabelEditRenamesTheFileOnDiskButNotToAnEmptyOrTakenName()
        {
            // A second behavior file takes the name Behavior1, which makes that name taken for the
            // rename below.
            hkDataStore.CreateBehaviorFile(false);
            hkDataStore.SaveProject(null);
            string old = m_file.LongFilename;
            hkAssetTreeView tree = Find<hkAssetTreeView>("treeViewAssets");
            TreeNode folder = TreeNodes(tree.Nodes).First(node => node.Text == "States");
            // Folder nodes such as "States" refuse label editing.
            folder.BeginEdit();
            Assert.False(folder.IsEditing);
            TreeNode file = TreeNodes(tree.Nodes).Single(node => node.Text == "Behavior.hkb");
            Action<string> edit = label =>
            {
                file.BeginEdit();
                // BeginEdit places a TextBox inside the tree, and EndEdit(false) commits its text
                // instead of cancelling.
                tree.Controls.OfType<TextBox>().Single().Text = label;
                file.EndEdit(false);
            };

            edit("");
            edit("Behavior1");
            // Neither an empty name nor a name already taken changes the file's path.
            Assert.Equal(old, m_file.LongFilename);
            edit("Run");

            // Renaming moves the file on disk within its folder, renames the root item to match,
            // and records one "Rename File" entry.
            Assert.Equal(Path.Combine(Path.GetDirectoryName(old), "Run.hkb"), m_file.LongFilename);
            Assert.True(File.Exists(m_file.LongFilename) && !File.Exists(old));
            Assert.Equal("Run", m_file.ChildItems[0].Name);
            Assert.Equal("Rename File", hkUndoSystem.UndoStack.Peek().Comment);
        }

        [Fact]
        public void ExportedFilesShowInTheTreeAtOnce()
        {
            hkDataStore.SaveProject(null);

            new hkExportAllCommand().Execute();

            // The exported .xml file appears in the tree as soon as the command returns.
            Assert.Contains(TreeNodes(Find<hkAssetTreeView>("treeViewAssets").Nodes), node => node.Text == "Behavior.hkb.xml");
        }

        [Fact]
        public void UndoAndRedoFromTheToolStrip()
        {
            hkUndoSystem.BeginGroup("Add State");
            m_root.AddState(null, Point.Empty);
            hkUndoSystem.EndGroup("Add State");
            ToolStrip strip = Find<ToolStrip>("m_toolStrip");

            ((ToolStripSplitButton)strip.Items["Undo"]).PerformButtonClick();
            // The Undo split button's main part undoes the latest step, and Redo adds the state
            // back.
            Assert.Equal(0, m_root.States.RefCount);
            ((ToolStripSplitButton)strip.Items["Redo"]).PerformButtonClick();
            Assert.Equal(1, m_root.States.RefCount);
        }

        [Theory]
        [InlineData(1)]
        [InlineData(2)]
        public void PropertyEditThroughThePropertiesWindowLandsAndUndoes(int count)
        {
            // States are placed 40 units apart vertically, so none overlap, and all start at X 0.
            hkState[] states = Enumerable.Range(0, count).Select(i => m_root.AddState(null, new Point(0, 40 * i))).ToArray();
            hkDataStore.Selection.SelectFromScratch(states.ToList<hkBaseNode>(), null);
            // The message opens the properties window as a form owned by the main form.
            hkMessagePump.Send(null, "ShowScratchPad");
            PropertyGrid grid = (PropertyGrid)m_form.OwnedForms.OfType<hkPropertiesForm>().Single().Controls["m_grid"];

            // Setting the value through TypeDescriptor, as the grid does, writes X to every
            // selected state as one "Set X" step.
            TypeDescriptor.GetProperties(grid.SelectedObject)["X"].SetValue(grid.SelectedObject, 75f);
            Assert.All(states, state => Assert.Equal(75f, state.X));
            Assert.Equal("Set X", hkUndoSystem.UndoStack.Peek().Comment);

            hkDataStore.DoUndo(1);
            Assert.All(states, state => Assert.Equal(0f, state.X));
            // The grid's object reads back 0 after the undo.
            Assert.Equal(0f, TypeDescriptor.GetProperties(grid.SelectedObject)["X"].GetValue(grid.SelectedObject));
        }

        [Fact]
        public void FindNextSelectsTheNextMatchAndAnEmptySearchFindsNothing()
        {
            hkState[] states = new[] { "Stride Left", "Idle", "stride right" }.Select(name =>
            {
                hkState state = m_root.AddState(null, Point.Empty);
                state.Name = name;
                return state;
            }).ToArray();
            new hkFindCommand().Execute();
            hkFindForm find = m_form.OwnedForms.OfType<hkFindForm>().Single();
            Button next = (Button)find.Controls["m_findNextButton"];

            // The match ignores case, so "STRIDE" finds states 0 and 2 and skips Idle; the third
            // click wraps around to state 0.
            find.Controls["m_text"].Text = "STRIDE";
            next.PerformClick();
            Assert.Same(states[0], hkDataStore.Selections[0]);
            next.PerformClick();
            Assert.Same(states[2], hkDataStore.Selections[0]);
            next.PerformClick();
            Assert.Same(states[0], hkDataStore.Selections[0]);

            find.Controls["m_text"].Text = "";
            // An empty search leaves the selection unchanged and only logs a message.
            next.PerformClick();
            Assert.Same(states[0], hkDataStore.Selections[0]);
            Assert.Equal("Nothing found for \"\"", hkDataStore.Log.Entries.Last());
        }
    }
}
