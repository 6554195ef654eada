using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace LanroRen
{
    /// <summary>
    /// The graph of the selected state machine (or of the state machine above the selected node):
    /// its states, with a line for each transition between two of them; or, when the selection is
    /// in no state machine, of the selected node's behavior file: its positioned nodes that nothing
    /// uses. Each node is a box at its X, Y with its name, the selected ones filled. A click selects
    /// a node; a right-click shows its context menu, or on the background the behavior file's menu
    /// of new nodes for that spot. A drag carrying an hkDragAndDropCommandBroker drops its command
    /// on the node under it.
    /// </summary>
    public class hkGraphView : Panel
    {
        private const int BoxWidth = 120;
        private const int BoxHeight = 30;
        private hkStateMachine m_stateMachine;
        private hkRefFile m_file;
        // While set, a new selection doesn't change the graph shown (a right-click on a node).
        private bool m_keepGraph;

        public hkGraphView()
        {
            Name = "m_graphView";
            BackColor = Color.White;
            DoubleBuffered = true;
            AllowDrop = true;
        }

        /// <summary>
        /// The context menu shown last; it is disposed when the next one is shown.
        /// </summary>
        internal ContextMenuStrip ShownMenu { get; private set; }

        /// <summary>
        /// Takes the graph to show from the selection and draws it again.
        /// </summary>
        public void ShowSelection()
        {
            hkBaseNode selected = hkDataStore.Selections.QuickDeref(0);
            if (!m_keepGraph)
            {
                m_stateMachine = selected == null || selected.IsRefFile ? null : hkDataStore.Selection.GetNearestParentStateMachine();
                m_file = selected == null ? null : selected.GetRefFile();
                if (m_file != null && !hkDataStore.Behaviors.ChildFiles.ContainsRef(m_file.RefEntryPoint))
                {
                    m_file = null;
                }
            }
            Invalidate();
        }

        private IEnumerable<hkPositionedBaseNode> GraphNodes()
        {
            if (m_stateMachine != null)
            {
                return m_stateMachine.States.DerefAll();
            }
            return m_file == null ? new hkPositionedBaseNode[0] : m_file.Items.OfType<hkPositionedBaseNode>().Where(node => node.ParentNodes.RefCount == 0);
        }

        private static Rectangle Box(hkPositionedBaseNode node)
        {
            return new Rectangle((int)node.X, (int)node.Y, BoxWidth, BoxHeight);
        }

        private hkPositionedBaseNode NodeAt(Point point)
        {
            return GraphNodes().LastOrDefault(node => Box(node).Contains(point));
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (m_stateMachine != null)
            {
                foreach (hkTransition transition in m_stateMachine.Transitions.DerefAll())
                {
                    hkState from = transition.StateFrom.QuickDeref(0);
                    hkState to = transition.StateTo.QuickDeref(0);
                    if (from != null && to != null)
                    {
                        Rectangle fromBox = Box(from);
                        Rectangle toBox = Box(to);
                        e.Graphics.DrawLine(Pens.Black, fromBox.X + BoxWidth / 2, fromBox.Y + BoxHeight / 2, toBox.X + BoxWidth / 2, toBox.Y + BoxHeight / 2);
                    }
                }
            }
            hkBaseNode[] selected = hkDataStore.Selections.DerefAll();
            foreach (hkPositionedBaseNode node in GraphNodes())
            {
                Rectangle box = Box(node);
                e.Graphics.FillRectangle(selected.Contains(node) ? Brushes.LightSteelBlue : Brushes.WhiteSmoke, box);
                e.Graphics.DrawRectangle(Pens.Black, box);
                TextRenderer.DrawText(e.Graphics, node.Name, Font, box, ForeColor);
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            hkPositionedBaseNode node = NodeAt(e.Location);
            if (node != null && !hkDataStore.Selections.DerefAll().Contains(node))
            {
                m_keepGraph = e.Button == MouseButtons.Right;
                hkDataStore.Selection.SelectFromScratch(node);
                m_keepGraph = false;
            }
            if (e.Button != MouseButtons.Right)
            {
                return;
            }
            ContextMenuStrip menu = node != null ? hkContextMenuFactory.CreateFromBaseNode(node, node.ParentNodes.QuickDeref(0), null) : hkContextMenuFactory.CreateFromBehaviorFile(m_file, e.X, e.Y);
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

        protected override void OnDragOver(DragEventArgs e)
        {
            base.OnDragOver(e);
            hkBaseNode node = NodeAt(PointToClient(new Point(e.X, e.Y)));
            e.Effect = node != null && hkDragAndDropCommandBroker.CanDropInto(e, node.GetType()) ? DragDropEffects.Copy : DragDropEffects.None;
        }

        protected override void OnDragDrop(DragEventArgs e)
        {
            base.OnDragDrop(e);
            hkBaseNode node = NodeAt(PointToClient(new Point(e.X, e.Y)));
            if (node != null)
            {
                hkDragAndDropCommandBroker.ExecuteDrop(e, node);
            }
        }
    }
}
