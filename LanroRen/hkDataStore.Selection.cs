using System.Collections.Generic;
using System.Linq;

namespace LanroRen
{
    public static partial class hkDataStore
    {
        private static readonly hkSelection s_selection = new hkSelection();

        public static hkSelection Selection
        {
            get { return s_selection; }
        }

        /// <summary>
        /// The same list as Selection.Selections.
        /// </summary>
        public static hkRefMakerList<hkBaseNode> Selections
        {
            get { return s_selection.Selections; }
        }

        /// <summary>
        /// The same list as Selection.SelectionTrace.
        /// </summary>
        public static hkRefMakerList<hkBaseNode> SelectionTrace
        {
            get { return s_selection.SelectionTrace; }
        }
    }

    /// <summary>
    /// The selected nodes and the path above them: SelectionTrace holds the node the selection was
    /// made under first (its parent in the view), then that node's parent, and so on up. Both lists
    /// point at the nodes' RefEntryPoint, so a deleted node leaves them. Every change sends
    /// SelectionChange.
    /// </summary>
    public class hkSelection
    {
        private readonly hkRefMakerList<hkBaseNode> m_selections;
        private readonly hkRefMakerList<hkBaseNode> m_selectionTrace;

        public hkSelection()
        {
            m_selections = new hkRefMakerList<hkBaseNode>(this);
            m_selectionTrace = new hkRefMakerList<hkBaseNode>(this);
        }

        public hkRefMakerList<hkBaseNode> Selections
        {
            get { return m_selections; }
        }

        public hkRefMakerList<hkBaseNode> SelectionTrace
        {
            get { return m_selectionTrace; }
        }

        /// <summary>
        /// Selects node beneath the current selection, which joins the front of the trace.
        /// </summary>
        public void SelectChild(hkBaseNode node)
        {
            SelectChildren(new List<hkBaseNode> { node });
        }

        /// <summary>
        /// Selects the nodes beneath the current selection, which joins the front of the trace.
        /// </summary>
        public void SelectChildren(List<hkBaseNode> nodes)
        {
            List<hkBaseNode> trace = m_selectionTrace.DerefAll().ToList();
            if (m_selections.RefCount > 0)
            {
                trace.Insert(0, m_selections.QuickDeref(0));
            }
            Set(trace, nodes);
        }

        /// <summary>
        /// Selects node where it already is in the selection or the trace (the trace then ends
        /// above it), else from scratch.
        /// </summary>
        public void SelectExistingObjectOrParent(hkBaseNode node, bool forView)
        {
            List<hkBaseNode> trace = m_selectionTrace.DerefAll().ToList();
            int index = trace.IndexOf(node);
            if (m_selections.ContainsRef(node.RefEntryPoint))
            {
                Set(trace, new List<hkBaseNode> { node });
            }
            else if (index >= 0)
            {
                Set(trace.Skip(index + 1).ToList(), new List<hkBaseNode> { node });
            }
            else
            {
                SelectFromScratch(node);
            }
        }

        /// <summary>
        /// Selects node with a trace made of its first parents.
        /// </summary>
        public void SelectFromScratch(hkBaseNode node)
        {
            SelectFromScratch(new List<hkBaseNode> { node }, null);
        }

        /// <summary>
        /// Selects the nodes under the trace (when null, the first parents of the first node).
        /// </summary>
        public void SelectFromScratch(List<hkBaseNode> nodes, List<hkBaseNode> trace)
        {
            if (trace == null)
            {
                trace = new List<hkBaseNode>();
                for (hkBaseNode parent = nodes.Count > 0 && nodes[0] != null ? nodes[0].ParentNodes.QuickDeref(0) : null;
                     parent != null && !trace.Contains(parent); parent = parent.ParentNodes.QuickDeref(0))
                {
                    trace.Add(parent);
                }
            }
            Set(trace, nodes);
        }

        /// <summary>
        /// Selects the first node of the trace, under the rest of it.
        /// </summary>
        public void SelectParent()
        {
            List<hkBaseNode> trace = m_selectionTrace.DerefAll().ToList();
            Set(trace.Skip(1).ToList(), trace.Take(1).ToList());
        }

        /// <summary>
        /// The first state machine among the first selected node and the trace, or null.
        /// </summary>
        public hkStateMachine GetNearestParentStateMachine()
        {
            return m_selections.DerefAll().Take(1).Concat(m_selectionTrace.DerefAll()).OfType<hkStateMachine>().FirstOrDefault();
        }

        public hkState[] GetSelectedStates()
        {
            return m_selections.DerefAll().OfType<hkState>().ToArray();
        }

        public hkBaseNode[] GetSelectedStatesAndTransitions()
        {
            return m_selections.DerefAll().Where(node => node is hkState || node is hkTransition).ToArray();
        }

        private void Set(List<hkBaseNode> trace, List<hkBaseNode> nodes)
        {
            m_selectionTrace.ClearRefs();
            m_selections.ClearRefs();
            foreach (hkBaseNode node in trace)
            {
                m_selectionTrace.AddRef(node.RefEntryPoint);
            }
            foreach (hkBaseNode node in nodes.Where(node => node != null))
            {
                m_selections.AddRef(node.RefEntryPoint);
            }
            hkMessagePump.Send(this, "SelectionChange", null, null, null);
        }
    }
}
