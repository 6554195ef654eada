using System.Collections;

namespace LanroRen
{
    /// <summary>
    /// Replaces one use of a shared node by a copy of it: the parent then holds a node of its own,
    /// with the same values and the same children as the shared one.
    /// </summary>
    [hkToolTip("Replaces this use of a node used in several places by a copy of it, so that changes to it affect this use only.\r\nThis is disabled if the node has no other use.")]
    [hkUndoDescription("Make Unique")]
    public class hkMakeUniqueCommand : hkBaseNodeCommand
    {
        private hkBaseNode m_parentNode;

        public hkMakeUniqueCommand(hkBaseNode node, hkBaseNode parentNode)
            : base(node)
        {
            m_parentNode = parentNode;
        }

        public override string Name
        {
            get { return "Make Unique"; }
        }

        /// <summary>
        /// Enabled when the parent uses the node and the node has another use.
        /// </summary>
        public override bool Enabled
        {
            get { return hkRefUtils.FindUse(m_parentNode, m_baseNode) != null && m_baseNode.ParentNodes.RefCount > 1; }
        }

        public override bool RequiresRebuild
        {
            get { return false; }
        }

        public override void Execute()
        {
            hkRefFile refFile = m_baseNode == null ? null : m_baseNode.GetRefFile();
            if (refFile == null || !Enabled)
            {
                return;
            }

            hkBaseNode copy = hkDataStore.CreateObject(m_baseNode.GetType(), refFile, (int)hkPositionedBaseNode.Size.MEDIUM);
            hkRefFile.CopyValues(m_baseNode, copy);
            hkRefFile.CopyReferences(m_baseNode, copy);
            hkCustomNode custom = m_baseNode as hkCustomNode;
            if (custom != null)
            {
                foreach (DictionaryEntry parameter in custom.ParameterList.m_values)
                {
                    ((hkCustomNode)copy).ParameterList.Add((string)parameter.Key, CopyParameter(parameter.Value, (hkCustomNode)copy));
                }
            }
            copy.Name = hkDataStore.ForceUniqueObjectName(copy, refFile, copy.GetType(), m_baseNode.Name, false);
            hkRefUtils.ReplaceUse(m_parentNode, m_baseNode, copy);

            hkDataStore.Selection.SelectExistingObjectOrParent(m_parentNode, true);
            hkDataStore.Selection.SelectChild(copy);
            hkDataStore.FixGraphOnNewNodesAdded(false, refFile);
        }

        /// <summary>
        /// A parameter value for the copy: a reference or an array of the copy's own, to the same
        /// targets; a simple value as it is.
        /// </summary>
        private static object CopyParameter(object value, hkCustomNode owner)
        {
            hkRefMaker<hkBaseNode> reference = value as hkRefMaker<hkBaseNode>;
            hkList<object> array = value as hkList<object>;
            if (reference != null)
            {
                hkRefMaker<hkBaseNode> copy = owner.NewReference();
                reference.m_refs.ForEach(copy.AddRef);
                return copy;
            }
            if (array != null)
            {
                hkList<object> copy = owner.NewArray();
                array.Items.ForEach(item => copy.Add(CopyParameter(item, owner)));
                return copy;
            }
            return value;
        }
    }
}
