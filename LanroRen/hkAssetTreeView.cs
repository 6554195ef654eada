using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using hkManagedDataModel;

namespace LanroRen
{
    /// <summary>
    /// The project tree: the project's folders, their files, and under each behavior file the
    /// positioned nodes that nothing uses, each node above the nodes it uses. Under a state machine
    /// its states, events and attributes are in the folders the context menus know ("States",
    /// "Events", "Attributes"), its transitions beside them; under a file's root state machine also
    /// the file's "Variables", "Character Properties", "Gamepad Configs" and "Sequences". A folder's
    /// tag is its name, a node's the node (a file's, its root item). A click selects the node in
    /// hkDataStore.Selection, a right-click shows the context menu, and an animation dragged away
    /// carries an hkAddAnimationToReceiverCommand in an hkDragAndDropCommandBroker. A file's label
    /// can be edited: the file is renamed to it in its folder, with its extension.
    /// </summary>
    public class hkAssetTreeView : TreeView
    {
        public hkAssetTreeView()
        {
            Name = "treeViewAssets";
            HideSelection = false;
            LabelEdit = true;
        }

        /// <summary>
        /// The context menu shown last; it is disposed when the next one is shown.
        /// </summary>
        internal ContextMenuStrip ShownMenu { get; private set; }

        /// <summary>
        /// Builds the tree again from the project, keeping what was expanded, and marks the selection.
        /// </summary>
        public void Rebuild()
        {
            HashSet<string> expanded = new HashSet<string>(AllNodes(Nodes).Where(node => node.IsExpanded).Select(node => node.FullPath));
            BeginUpdate();
            Nodes.Clear();
            if (hkDataStore.ProjectLoaded)
            {
                foreach (hkRefDirectory folder in hkDataStore.Root.ChildDirectories)
                {
                    TreeNode folderNode = Nodes.Add(folder.Name);
                    folderNode.Tag = folder.Name;
                    foreach (hkRefFile file in folder.ChildFiles.SafeDerefAllToList())
                    {
                        TreeNode fileNode = folderNode.Nodes.Add(file.ItemName);
                        fileNode.Tag = file.ChildItems.QuickDeref(0);
                        foreach (hkBaseNode node in file.Items.OfType<hkPositionedBaseNode>().Where(node => node.ParentNodes.RefCount == 0))
                        {
                            AddNode(fileNode.Nodes, node, new List<hkBaseNode>());
                        }
                    }
                }
            }
            foreach (TreeNode node in AllNodes(Nodes).Where(node => expanded.Contains(node.FullPath)).ToList())
            {
                node.Expand();
            }
            EndUpdate();
            MarkSelection();
        }

        /// <summary>
        /// Marks the selected nodes, building the tree again first if one of them isn't in it yet.
        /// </summary>
        public void ShowSelection()
        {
            List<TreeNode> all = AllNodes(Nodes).ToList();
            if (hkDataStore.Selections.DerefAll().Any(node => !all.Any(treeNode => treeNode.Tag == node)))
            {
                Rebuild();
            }
            else
            {
                MarkSelection();
            }
        }

        private void MarkSelection()
        {
            hkBaseNode[] selected = hkDataStore.Selections.DerefAll();
            hkBaseNode traceStart = hkDataStore.SelectionTrace.QuickDeref(0);
            List<TreeNode> all = AllNodes(Nodes).ToList();
            foreach (TreeNode node in all)
            {
                node.BackColor = selected.Length > 1 && selected.Contains(node.Tag) ? Color.LightSteelBlue : Color.Empty;
            }
            // The first selected node where the trace says it was selected, else anywhere.
            SelectedNode = all.Where(node => selected.Length > 0 && node.Tag == selected[0]).OrderBy(node => Trace(node).FirstOrDefault() == traceStart ? 0 : 1).FirstOrDefault();
            if (SelectedNode != null)
            {
                SelectedNode.EnsureVisible();
            }
        }

        private static void AddNode(TreeNodeCollection nodes, hkBaseNode node, List<hkBaseNode> above)
        {
            TreeNode treeNode = nodes.Add(node.Name);
            treeNode.Tag = node;
            if (above.Contains(node))
            {
                return;
            }
            above = new List<hkBaseNode>(above) { node };
            hkStateMachine stateMachine = node as hkStateMachine;
            if (stateMachine == null)
            {
                foreach (hkBaseNode child in node.GetChildren())
                {
                    AddNode(treeNode.Nodes, child, above);
                }
                return;
            }
            AddFolder(treeNode, "States", stateMachine.States.DerefAll(), above);
            AddFolder(treeNode, "Events", stateMachine.Events.DerefAll(), above);
            AddFolder(treeNode, "Attributes", stateMachine.Attributes.DerefAll(), above);
            if (stateMachine.Priority == 1)
            {
                hkRefFile file = stateMachine.GetRefFile();
                AddFolder(treeNode, "Variables", file.Items.OfType<hkFloatVariable>(), above);
                AddFolder(treeNode, "Character Properties", file.Items.OfType<hkCharacterProperty>(), above);
                AddFolder(treeNode, "Gamepad Configs", file.Items.OfType<hkGamepadConfig>(), above);
                AddFolder(treeNode, "Sequences", file.Items.OfType<hkSequence>(), above);
            }
            foreach (hkTransition transition in stateMachine.Transitions.DerefAll())
            {
                AddNode(treeNode.Nodes, transition, above);
            }
        }

        private static void AddFolder(TreeNode parent, string name, IEnumerable<hkBaseNode> nodes, List<hkBaseNode> above)
        {
            TreeNode folder = parent.Nodes.Add(name);
            folder.Tag = name;
            foreach (hkBaseNode node in nodes)
            {
                AddNode(folder.Nodes, node, above);
            }
        }

        private static IEnumerable<TreeNode> AllNodes(TreeNodeCollection nodes)
        {
            return nodes.Cast<TreeNode>().SelectMany(node => new[] { node }.Concat(AllNodes(node.Nodes)));
        }

        /// <summary>
        /// The nodes above a tree node, nearest first, as a selection trace (files left out).
        /// </summary>
        private static List<hkBaseNode> Trace(TreeNode treeNode)
        {
            List<hkBaseNode> trace = new List<hkBaseNode>();
            for (TreeNode parent = treeNode.Parent; parent != null; parent = parent.Parent)
            {
                hkBaseNode node = parent.Tag as hkBaseNode;
                if (node != null && !node.IsRefFile)
                {
                    trace.Add(node);
                }
            }
            return trace;
        }

        /// <summary>
        /// A click selects the node (a right-click on one of several selected nodes keeps them);
        /// a right-click shows the menu of the folder, the node or the selected nodes.
        /// </summary>
        protected override void OnNodeMouseClick(TreeNodeMouseClickEventArgs e)
        {
            base.OnNodeMouseClick(e);
            hkBaseNode node = e.Node.Tag as hkBaseNode;
            if (node != null && !(e.Button == MouseButtons.Right && hkDataStore.Selections.DerefAll().Contains(node)))
            {
                hkDataStore.Selection.SelectFromScratch(new List<hkBaseNode> { node }, Trace(e.Node));
            }
            if (e.Button != MouseButtons.Right)
            {
                return;
            }
            hkBaseNode[] selected = hkDataStore.Selections.DerefAll();
            ContextMenuStrip menu;
            if (node == null)
            {
                TreeNode stateMachine = e.Node.Parent;
                menu = hkContextMenuFactory.CreateFromFolderName((string)e.Node.Tag, stateMachine == null ? null : stateMachine.Tag as hkStateMachine);
            }
            else if (selected.Length > 1)
            {
                menu = hkContextMenuFactory.CreateFromMultipleBaseNodes(selected, this);
            }
            else
            {
                menu = hkContextMenuFactory.CreateFromBaseNode(node, Trace(e.Node).FirstOrDefault(), this);
            }
            if (ShownMenu != null)
            {
                ShownMenu.Dispose();
            }
            ShownMenu = menu;
            if (menu != null)
            {
                menu.Show(this, e.Location);
            }
        }

        protected override void OnBeforeLabelEdit(NodeLabelEditEventArgs e)
        {
            base.OnBeforeLabelEdit(e);
            e.CancelEdit = !(e.Node.Tag is hkFileBaseNode);
        }

        /// <summary>
        /// Renames the file in one undo step; the tree shows the new name when it is built again.
        /// </summary>
        protected override void OnAfterLabelEdit(NodeLabelEditEventArgs e)
        {
            base.OnAfterLabelEdit(e);
            e.CancelEdit = true;
            hkRefFile file = ((hkBaseNode)e.Node.Tag).GetRefFile();
            // The label is null when the edit was cancelled, empty when the name was erased.
            if (string.IsNullOrEmpty(e.Label) || file == null)
            {
                return;
            }
            hkUndoSystem.BeginGroup("Rename File");
            bool renamed = hkDataStore.RenameFile(file, e.Label, Path.GetExtension(file.LongFilename), false, false);
            hkUndoSystem.EndGroup("Rename File");
            if (renamed)
            {
                hkMessagePump.Send(this, "ProjectChange");
            }
        }

        protected override void OnItemDrag(ItemDragEventArgs e)
        {
            base.OnItemDrag(e);
            hkAnimation animation = ((TreeNode)e.Item).Tag as hkAnimation;
            if (animation != null)
            {
                DoDragDrop(new DataObject(new hkDragAndDropCommandBroker(new hkAddAnimationToReceiverCommand(animation))), DragDropEffects.Copy);
            }
        }
    }
}
