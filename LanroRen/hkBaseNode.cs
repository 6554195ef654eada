using System;
using System.Collections.Generic;
using hkManagedDataModel;
using LanroRen;

namespace LanroRen
{
    /// <summary>
    /// An item held by a file.
    /// </summary>
    public interface hkIRefFileItem
    {
    }

    /// <summary>
    /// A node that takes generator children (blend, layer generator, state).
    /// </summary>
    public interface hkIHasGeneratorChildren
    {
        void AddNewChildGenerator(hkBaseNode child);
    }

    /// <summary>
    /// A node that runs as a generator (produces a pose).
    /// </summary>
    public interface hkIGeneratorCLI
    {
    }

    /// <summary>
    /// A node that runs as a modifier (changes a pose).
    /// </summary>
    public interface hkIModifierCLI
    {
    }

    /// <summary>
    /// A node that can tell why the runtime can't take it: null while it is valid.
    /// </summary>
    public interface hkIValidCLI
    {
        string ComputeInvalidCLIString();
    }

    /// <summary>
    /// A node that reacts to a change of one of its simple properties.
    /// </summary>
    public interface hkIRebuild
    {
        void RebuildOnSimplePropertyChange(string propertyName);
        bool CanChangeWithoutRebuild(string propertyName);
    }

    /// <summary>
    /// An item of a file: a name, and the file that holds it.
    /// </summary>
    public class hkRefFileItemBase : hkIRefFileItem
    {
        private string m_name;
        private readonly hkRefMakerList<hkRefFile> m_parentFile;

        public hkRefFileItemBase()
        {
            m_parentFile = new hkRefMakerList<hkRefFile>(this, false);
        }

        /// <summary>
        /// The file holding this item (entry 0), empty once the item is deleted.
        /// </summary>
        public hkRefMakerList<hkRefFile> ParentFile
        {
            get { return m_parentFile; }
        }

        public string Name
        {
            get { return m_name; }
            set { m_name = value; MarkDirty(); }
        }

        internal void MarkDirty()
        {
            hkRefFile file = m_parentFile.QuickDeref(0);
            if (file != null)
            {
                file.Dirty = true;
            }
        }
    }

    /// <summary>
    /// A node of the model. A node records every list that uses it as a child in ParentNodes and
    /// every plain pointer to it through RefEntryPoint. Its persisted state is its public read-write
    /// properties of simple types and its reference-list fields (see hkRefFile).
    /// </summary>
    public abstract class hkBaseNode : hkRefFileItemBase
    {
        private static readonly Dictionary<Type, hkClassEnum> s_classes = new Dictionary<Type, hkClassEnum>
        {
            { typeof(hkState), hkClassEnum.State }, { typeof(hkStateMachine), hkClassEnum.StateMachine },
            { typeof(hkTransition), hkClassEnum.Transition }, { typeof(hkBlend), hkClassEnum.Blend },
            { typeof(hkLayerGenerator), hkClassEnum.LayerGenerator }, { typeof(hkClip), hkClassEnum.Clip },
            { typeof(hkModifierGenerator), hkClassEnum.ModifierGenerator }, { typeof(hkEvent), hkClassEnum.Event },
            { typeof(hkEventTrigger), hkClassEnum.EventTrigger }, { typeof(hkGamepadConfig), hkClassEnum.GamepadConfig },
            { typeof(hkSequence), hkClassEnum.hkSequence }, { typeof(hkAttribute), hkClassEnum.hkAttribute },
            { typeof(hkCustomGenerator), hkClassEnum.CustomGenerator }, { typeof(hkCustomModifier), hkClassEnum.CustomModifier },
            { typeof(hkCustomCondition), hkClassEnum.CustomCondition },
            { typeof(hkCustomTransitionEffect), hkClassEnum.CustomTransitionEffect },
            { typeof(hkCustomEventPayload), hkClassEnum.CustomEventPayload },
            { typeof(hkBehaviorFileReference), hkClassEnum.hkbBehaviorReferenceGenerator },
            { typeof(hkFloatVariable), hkClassEnum.hkbVariableInfo }, { typeof(hkCharacterProperty), hkClassEnum.hkbCharacterStringData },
            { typeof(hkFileBaseNode), hkClassEnum.BehaviorFolder }, { typeof(hkAnimation), hkClassEnum.Animation },
            { typeof(hkTerrainHKX), hkClassEnum.TerrainHKX }, { typeof(hkCharacter), hkClassEnum.Character },
        };

        internal readonly List<hkRefList> m_ownedLists = new List<hkRefList>();
        private readonly hkRefMakerList<hkBaseNode> m_parentNodes;
        private readonly hkRefEntryPoint m_entryPoint;

        protected hkBaseNode()
        {
            m_parentNodes = new hkRefMakerList<hkBaseNode>(this);
            m_entryPoint = new hkRefEntryPoint(this);
        }

        /// <summary>
        /// The node's number in its file, kept when the file is written and read back.
        /// </summary>
        internal int Id { get; set; }

        public hkClassEnum ClassType
        {
            get { return s_classes[GetType()]; }
        }

        /// <summary>
        /// The type of node that a class value makes (null for values no node is made of).
        /// </summary>
        internal static Type TypeOf(hkClassEnum classType)
        {
            foreach (KeyValuePair<Type, hkClassEnum> pair in s_classes)
            {
                if (pair.Value == classType)
                {
                    return pair.Key;
                }
            }
            return null;
        }

        /// <summary>
        /// The parents using this node; adding a reference to ParentNodes is a use of the node as a child.
        /// </summary>
        public hkRefMakerList<hkBaseNode> ParentNodes
        {
            get { return m_parentNodes; }
        }

        /// <summary>
        /// The target of plain pointers to this node, which don't make it a child.
        /// </summary>
        public hkRefEntryPoint RefEntryPoint
        {
            get { return m_entryPoint; }
        }

        /// <summary>
        /// 1 for the top-level node of a file (a file's root item, a behavior's root state machine),
        /// which the commands don't delete or remove.
        /// </summary>
        public int Priority { get; set; }

        /// <summary>
        /// True for the node that stands for a whole file.
        /// </summary>
        public bool IsRefFile
        {
            get { return this is hkFileBaseNode; }
        }

        public hkRefFile GetRefFile()
        {
            return ParentFile.QuickDeref(0);
        }

        /// <summary>
        /// The nodes this node uses as children, in list order.
        /// </summary>
        internal IEnumerable<hkBaseNode> GetChildren()
        {
            foreach (hkRefList list in m_ownedLists.ToArray())
            {
                if (list == m_parentNodes)
                {
                    continue;
                }
                foreach (hkIRefBase target in list.m_refs)
                {
                    if (target is hkRefList && target.OwnerObj is hkBaseNode)
                    {
                        yield return (hkBaseNode)target.OwnerObj;
                    }
                }
            }
        }

        /// <summary>
        /// Takes the node out of every list that uses it and empties its own lists.
        /// </summary>
        internal void Unlink()
        {
            foreach (hkRefList list in m_ownedLists.ToArray())
            {
                list.ClearRefs();
            }
            m_entryPoint.RemoveReferrers();
        }
    }

    /// <summary>
    /// A node drawn in a graph, at X, Y, with a size.
    /// </summary>
    public abstract class hkPositionedBaseNode : hkBaseNode
    {
        /// <summary>
        /// The sizes that hkDataStore.CreateObject takes.
        /// </summary>
        public enum Size
        {
            TINY = 1,
            MEDIUM = 50
        }

        public float X { get; set; }

        public float Y { get; set; }

        public int NodeSize { get; set; }
    }
}

namespace hkManagedDataModel
{
    /// <summary>
    /// The root item of a file: the node that stands for the whole file in the project tree. A
    /// plain one is a behavior file's.
    /// </summary>
    public class hkFileBaseNode : hkBaseNode
    {
        /// <summary>
        /// True for a file the tool writes but never reads (an export).
        /// </summary>
        public bool IsOutputOnly { get; set; }
    }
}
