/*
 * Puts a new node between a parent and one of its children. Execute makes the wrapper in the
 * node's file and copies the node's position to it. It then swaps the wrapper in where the parent
 * used the node and attaches the node beneath the wrapper in the way that fits the wrapper's type.
 * For a custom generator, the node goes into a named parameter. Enabled and Execute both require
 * that the parent still uses the node, and Execute does nothing when it doesn't.
 */
using System.Drawing;

namespace LanroRen
{
    /// <summary>
    /// Wraps a node in a new node that takes its place under its parent: a blend, state machine,
    /// modifier generator or layer generator, or a custom generator of a named type holding the
    /// node in one of its parameters.
    /// </summary>
    [hkToolTip("Makes the node the child of a new node of the chosen type, which takes its place under its parent.")]
    [hkUndoDescription("Wrap Inside")]
    public class hkWrapInsideNodeCommand : hkBaseNodeCommand
    {
        /// <summary>
        /// The node whose use of m_baseNode is replaced by the wrapper.
        /// </summary>
        private hkBaseNode m_parentNode;
        private hkClassEnum m_classType;
        // For a custom generator: its type, the parameter that takes the node, and the suffix
        // added to the node's name to name it.
        private string m_customNodeType;
        private string m_memberName;
        private string m_nameSuffix;

        public hkWrapInsideNodeCommand(hkBaseNode node, hkBaseNode parentNode, hkClassEnum classType)
            : base(node)
        {
            m_parentNode = parentNode;
            m_classType = classType;
        }

        /// <summary>
        /// Always sets CustomGenerator, so Execute takes its default branch and uses the three
        /// custom fields.
        /// </summary>
        public hkWrapInsideNodeCommand(hkBaseNode node, hkBaseNode parentNode, string customNodeType, string memberName, string nameSuffix)
            : base(node)
        {
            m_parentNode = parentNode;
            m_classType = hkClassEnum.CustomGenerator;
            m_customNodeType = customNodeType;
            m_memberName = memberName;
            m_nameSuffix = nameSuffix;
        }

        /// <summary>
        /// Any type outside the four cases falls to m_customNodeType, which only the second
        /// constructor sets.
        /// </summary>
        public override string Name
        {
            get
            {
                switch (m_classType)
                {
                    case hkClassEnum.Blend:
                        return "Blend";
                    case hkClassEnum.StateMachine:
                        return "State Machine";
                    case hkClassEnum.ModifierGenerator:
                        return "Modifier Generator";
                    case hkClassEnum.LayerGenerator:
                        return "Layer Generator";
                    default:
                        return m_customNodeType;
                }
            }
        }

        /// <summary>
        /// Enabled when the parent uses the node.
        /// </summary>
        public override bool Enabled
        {
            get { return hkRefUtils.FindUse(m_parentNode, m_baseNode) != null; }
        }

        public override bool RequiresRebuild
        {
            get { return false; }
        }

        public override void Execute()
        {
            // The file is needed to create and name the wrapper, so a node with no file is left
            // alone, as is one its parent no longer uses.
            hkRefFile refFile = m_baseNode == null ? null : m_baseNode.GetRefFile();
            if (refFile == null || hkRefUtils.FindUse(m_parentNode, m_baseNode) == null)
            {
                return;
            }

            hkPositionedBaseNode wrapper = hkDataStore.CreateObject(m_classType, refFile, (int)hkPositionedBaseNode.Size.MEDIUM) as hkPositionedBaseNode;
            // A node that isn't positioned leaves the wrapper wherever CreateObject placed it.
            hkPositionedBaseNode positionedNode = m_baseNode as hkPositionedBaseNode;
            if (positionedNode != null)
            {
                wrapper.X = positionedNode.X;
                wrapper.Y = positionedNode.Y;
            }
            // Done before the node is attached, so the parent's slot holds the wrapper while the
            // node moves below it.
            hkRefUtils.ReplaceUse(m_parentNode, m_baseNode, wrapper);

            switch (m_classType)
            {
                case hkClassEnum.Blend:
                    ((hkBlend)wrapper).AddNodeToBlend(m_baseNode);
                    break;
                case hkClassEnum.StateMachine:
                    ((hkStateMachine)wrapper).AddState(m_baseNode, Point.Empty);
                    break;
                case hkClassEnum.ModifierGenerator:
                    ((hkModifierGenerator)wrapper).ChildNode.AddRef(m_baseNode.ParentNodes);
                    break;
                case hkClassEnum.LayerGenerator:
                    ((hkLayerGenerator)wrapper).AddNodeToLayer(m_baseNode);
                    break;
                default:
                    hkCustomGenerator custom = (hkCustomGenerator)wrapper;
                    custom.CustomNodeType = m_customNodeType;
                    // Runs after CustomNodeType is set and before ParameterList is read for
                    // m_memberName.
                    custom.RebuildNew();
                    // For example, a node "Walk" with suffix "Wrap" asks for "WalkWrap";
                    // ForceUniqueObjectName returns the name the wrapper actually gets in refFile.
                    custom.Name = hkDataStore.ForceUniqueObjectName(custom, refFile, typeof(hkCustomGenerator), m_baseNode.Name + m_nameSuffix, false);
                    object member = custom.ParameterList.GetValue(m_memberName);
                    hkRefMaker<hkBaseNode> reference = member as hkRefMaker<hkBaseNode>;
                    if (reference == null)
                    {
                        // An array parameter takes the node as a new entry.
                        reference = new hkRefMaker<hkBaseNode>();
                        ((hkList<object>)member).Add(reference);
                    }
                    reference.AddRef(m_baseNode.ParentNodes);
                    break;
            }

            // The parent is selected first, then the wrapper under it. FixGraphOnNewNodesAdded
            // then updates the graph in refFile for the added node.
            hkDataStore.Selection.SelectExistingObjectOrParent(m_parentNode, true);
            hkDataStore.Selection.SelectChild(wrapper);
            hkDataStore.FixGraphOnNewNodesAdded(true, refFile);
        }
    }
}
