using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Xml.Linq;

namespace LanroRen
{
    /// <summary>
    /// Cut, copy and paste of the selected nodes. Each copy goes into a history of buffers, the
    /// latest last: the text of the nodes with all they use in their file, as their file writes it,
    /// and the nodes themselves. Paste reads a copy into the file of the paste target, with unique
    /// names; paste special asks whether to do that or to add the nodes themselves as new uses.
    /// Either way each node goes to the first of the first selected node, the selection trace and
    /// the current character's root state machine that takes it; a node none takes stays in the
    /// file unused (paste) or is left (special).
    /// </summary>
    public static class hkCutCopyPaste
    {
        private static readonly List<Buffer> s_buffers = new List<Buffer>();

        public static bool CanCutAndCopy()
        {
            return SelectedNodes().Length > 0;
        }

        public static bool CanPaste()
        {
            return s_buffers.Count > 0 && PasteTargets().Length > 0;
        }

        public static void Copy()
        {
            CopySelection();
        }

        /// <summary>
        /// Copies the selection, then deletes the copied nodes, but a file's top-level node.
        /// </summary>
        public static void Cut()
        {
            Buffer buffer = CopySelection();
            if (buffer == null)
            {
                return;
            }
            hkUndoSystem.BeginGroup("Cut");
            foreach (hkBaseNode node in buffer.Nodes.Where(node => node.Priority != 1))
            {
                hkDataStore.DeleteObject(node);
            }
            hkUndoSystem.EndGroup("Cut");
        }

        public static void Paste()
        {
            PasteFromHistory(s_buffers.Count - 1);
        }

        public static void PasteSpecial()
        {
            PasteSpecialFromHistory(s_buffers.Count - 1);
        }

        public static int GetBufferCount()
        {
            return s_buffers.Count;
        }

        public static string GetBufferDisplayString(int index)
        {
            return s_buffers[index].DisplayString;
        }

        /// <summary>
        /// Pastes a copy of the buffer at index.
        /// </summary>
        public static void PasteFromHistory(int index)
        {
            hkBaseNode[] targets = PasteTargets();
            if (targets.Length == 0)
            {
                return;
            }
            Buffer buffer = s_buffers[index];
            hkRefFile copy = new hkRefFile(buffer.Filename);
            copy.ReadFromString(buffer.Xml);
            hkBaseNode[] pasted = copy.Items.ToArray();
            hkBaseNode[] top = buffer.Ids.Select(id => pasted.First(node => node.Id == id)).ToArray();
            hkRefFile file = targets[0].GetRefFile();
            hkUndoSystem.BeginGroup("Paste");
            foreach (hkBaseNode node in pasted)
            {
                copy.RemoveItem(node);
                file.AddItem(node);
                node.Name = hkDataStore.ForceUniqueObjectName(node, file, node.GetType(), node.Name, false);
            }
            Attach(targets, top, false);
            hkMessagePump.Send(null, "ObjectsAdded", pasted, null, null);
            hkUndoSystem.EndGroup("Paste");
        }

        /// <summary>
        /// Asks how to paste the buffer at index: as a copy, or as new uses of its nodes that are
        /// still in the project, where that makes no cycle and the target doesn't use them yet.
        /// </summary>
        public static void PasteSpecialFromHistory(int index)
        {
            bool asCopies;
            if (!hkPasteSpecialForm.DoPasteSpecialForm(s_buffers[index].DisplayString, out asCopies))
            {
                return;
            }
            hkUndoSystem.BeginGroup("Paste Special");
            if (asCopies)
            {
                PasteFromHistory(index);
            }
            else
            {
                Attach(PasteTargets(), s_buffers[index].Nodes.Where(node => node.GetRefFile() != null).ToArray(), true);
            }
            hkUndoSystem.EndGroup("Paste Special");
        }

        /// <summary>
        /// The selected nodes of the first one's file, but root items of files, and transitions
        /// between states not all selected.
        /// </summary>
        private static hkBaseNode[] SelectedNodes()
        {
            hkBaseNode[] selected = hkDataStore.Selections.DerefAll().Where(node => !node.IsRefFile && node.GetRefFile() != null).ToArray();
            return selected.Where(node => node.GetRefFile() == selected[0].GetRefFile() && (!(node is hkTransition) ||
                ((hkTransition)node).StateFrom.DerefAll().Concat(((hkTransition)node).StateTo.DerefAll()).All(selected.Contains))).ToArray();
        }

        private static hkBaseNode[] PasteTargets()
        {
            IEnumerable<hkBaseNode> targets = hkDataStore.Selections.DerefAll().Take(1).Concat(hkDataStore.SelectionTrace.DerefAll());
            if (hkDataStore.CurrentCharacter != null)
            {
                targets = targets.Concat(hkDataStore.CurrentCharacter.StateMachine.DerefAll());
            }
            return targets.Where(node => node != null && node.GetRefFile() != null).ToArray();
        }

        private static Buffer CopySelection()
        {
            hkBaseNode[] nodes = SelectedNodes();
            if (nodes.Length == 0)
            {
                return null;
            }
            hkRefFile file = nodes[0].GetRefFile();
            List<hkBaseNode> contained = new List<hkBaseNode>();
            foreach (hkBaseNode node in nodes)
            {
                hkDataStore.GetAllChildrenOfType(node, typeof(hkBaseNode), contained, false);
            }
            HashSet<string> ids = new HashSet<string>(contained.Where(node => node.GetRefFile() == file && !node.IsRefFile).Select(node => node.Id.ToString()));
            // The file's text without the other nodes, and without references to them.
            XElement xml = XElement.Parse(file.WriteToString());
            xml.Elements("node").Where(element => !ids.Contains((string)element.Attribute("id"))).Remove();
            xml.Descendants("ref").Where(element => element.Attribute("file") == null && !ids.Contains((string)element.Attribute("id"))).Remove();
            Buffer buffer = new Buffer(file.LongFilename, xml.ToString(), nodes);
            s_buffers.Add(buffer);
            return buffer;
        }

        /// <summary>
        /// Gives each node to the first target that takes it; with uses, not where the node would
        /// be a use of itself or the target uses it already.
        /// </summary>
        private static void Attach(hkBaseNode[] targets, hkBaseNode[] nodes, bool uses)
        {
            foreach (hkBaseNode node in nodes)
            {
                foreach (hkBaseNode target in targets)
                {
                    if ((!uses || (hkDataStore.GetCircularDependencies(target, new List<hkIRefBase> { node.ParentNodes }).Count == 0 && !target.GetChildren().Contains(node))) &&
                        Attach(target, node))
                    {
                        break;
                    }
                }
            }
            hkDataStore.FixGraphOnNewNodesAdded(false, null);
        }

        /// <summary>
        /// A state machine takes states (the first becomes the start state), transitions, events,
        /// attributes, and other generators in a new state; a state without a child, a blend and a
        /// layer generator take generators.
        /// </summary>
        private static bool Attach(hkBaseNode target, hkBaseNode node)
        {
            hkStateMachine stateMachine = target as hkStateMachine;
            hkState state = target as hkState;
            if (stateMachine != null && node is hkState)
            {
                stateMachine.States.AddRef(node.ParentNodes);
                if (stateMachine.StartState.RefCount == 0)
                {
                    stateMachine.StartState.AddRef(node.RefEntryPoint);
                }
            }
            else if (stateMachine != null && node is hkTransition)
            {
                stateMachine.Transitions.AddRef(node.ParentNodes);
            }
            else if (stateMachine != null && node is hkEvent)
            {
                stateMachine.AddEvent((hkEvent)node);
            }
            else if (stateMachine != null && node is hkAttribute)
            {
                stateMachine.AddAttribute((hkAttribute)node);
            }
            else if (stateMachine != null && node is hkIGeneratorCLI)
            {
                stateMachine.AddState(node, Point.Empty);
            }
            else if (target is hkIHasGeneratorChildren && node is hkIGeneratorCLI && (state == null || state.Child == null))
            {
                ((hkIHasGeneratorChildren)target).AddNewChildGenerator(node);
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// A copy: the text of the nodes, the path of their file, the numbers of the copied nodes
        /// there and the nodes themselves.
        /// </summary>
        private class Buffer
        {
            public Buffer(string filename, string xml, hkBaseNode[] nodes)
            {
                Filename = filename;
                Xml = xml;
                Nodes = nodes;
                Ids = nodes.Select(node => node.Id).ToArray();
                DisplayString = string.Join(", ", nodes.Select(node => node.Name));
            }

            public string Filename;
            public string Xml;
            public hkBaseNode[] Nodes;
            public int[] Ids;
            public string DisplayString;
        }
    }
}
