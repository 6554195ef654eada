using System.Collections.Generic;
using System.Collections.Specialized;

namespace LanroRen
{
    /// <summary>
    /// A node whose kind is named by CustomNodeType and whose values are named parameters: simple
    /// values, references (hkRefMaker) and arrays of them (hkList).
    /// </summary>
    public abstract class hkCustomNode : hkPositionedBaseNode, hkIRebuild, hkIValidCLI
    {
        // The parameters each known custom node type starts with; "[]" marks an array.
        private static readonly Dictionary<string, string[]> s_typeParameters = new Dictionary<string, string[]>
        {
            { "Manual Selector Generator", new string[] { "m_generators[]" } },
            { "Parametric Motion Generator", new string[] { "m_generators[]" } },
            { "Modifier List", new string[] { "m_modifiers[]" } },
            { "Script", new string[] { "m_child" } },
            { "Docking Generator", new string[] { "m_child" } },
        };

        private readonly hkCustomNodeParameterList m_parameters = new hkCustomNodeParameterList();

        public string CustomNodeType { get; set; }

        public hkCustomNodeParameterList ParameterList
        {
            get { return m_parameters; }
        }

        public hkCustomNodeParameterList CustomNodeParmList
        {
            get { return m_parameters; }
        }

        /// <summary>
        /// Adds the parameters of the node's type that it doesn't have yet; existing values stay.
        /// </summary>
        public void RebuildNew()
        {
            string[] names;
            if (CustomNodeType == null || !s_typeParameters.TryGetValue(CustomNodeType, out names))
            {
                return;
            }
            foreach (string name in names)
            {
                string parameter = name.TrimEnd('[', ']');
                if (m_parameters.GetValue(parameter) == null)
                {
                    m_parameters.Add(parameter, name.EndsWith("[]") ? (object)NewArray() : NewReference());
                }
            }
        }

        internal hkList<object> NewArray()
        {
            hkList<object> array = new hkList<object>();
            array.SetParent(this);
            return array;
        }

        internal hkRefMaker<hkBaseNode> NewReference()
        {
            hkRefMaker<hkBaseNode> reference = new hkRefMaker<hkBaseNode>();
            reference.SetOwner(this);
            return reference;
        }

        public void RebuildOnSimplePropertyChange(string propertyName)
        {
            if (propertyName == "CustomNodeType")
            {
                RebuildNew();
            }
        }

        /// <summary>
        /// Every property but the node's type changes a value only; a new type changes its parameters.
        /// </summary>
        public bool CanChangeWithoutRebuild(string propertyName)
        {
            return propertyName != "CustomNodeType";
        }

        public string ComputeInvalidCLIString()
        {
            return string.IsNullOrEmpty(CustomNodeType) ? Name + " has no custom node type." : null;
        }
    }

    /// <summary>
    /// A custom node's parameters, by name, in the order they were added.
    /// </summary>
    public class hkCustomNodeParameterList
    {
        internal readonly OrderedDictionary m_values = new OrderedDictionary();

        /// <summary>
        /// The value of the parameter, or null if the node has no such parameter.
        /// </summary>
        public object GetValue(string name)
        {
            return m_values[name];
        }

        /// <summary>
        /// Sets the parameter, adding it if the node doesn't have it yet.
        /// </summary>
        public void Add(string name, object value)
        {
            m_values[name] = value;
        }
    }

    public class hkCustomGenerator : hkCustomNode, hkIGeneratorCLI
    {
    }

    public class hkCustomModifier : hkCustomNode, hkIModifierCLI
    {
    }

    public class hkCustomCondition : hkCustomNode
    {
    }

    public class hkCustomEventPayload : hkCustomNode
    {
    }

    public class hkCustomTransitionEffect : hkCustomNode
    {
    }

    /// <summary>
    /// One level of a custom node's parameters as an editor shows them.
    /// </summary>
    public class hkCustomNodeStackElement
    {
        public hkCustomNodeStackElement(hkCustomNodeParameterList parameters)
        {
            Parameters = parameters;
        }

        public hkCustomNodeParameterList Parameters { get; private set; }

        /// <summary>
        /// The value an editor changes: the parameter PropName, or entry ParamName of the array PropName.
        /// </summary>
        public class SubItemInfo
        {
            public SubItemInfo(string propName, string paramName)
            {
                PropName = propName;
                ParamName = paramName;
            }

            public string PropName { get; private set; }

            public string ParamName { get; private set; }

            public bool IsArraySubItem
            {
                get { return ParamName != null; }
            }

            public bool IsValidInStack(hkCustomNodeStackElement element)
            {
                object value = element.Parameters.GetValue(PropName);
                hkList<object> array = value as hkList<object>;
                int index;
                return IsArraySubItem ? array != null && int.TryParse(ParamName, out index) && index >= 0 && index < array.Count : value != null;
            }

            /// <summary>
            /// Sets the value; false when it was already so.
            /// </summary>
            public bool SetParamValue(hkCustomNodeStackElement element, object value)
            {
                hkList<object> array = element.Parameters.GetValue(PropName) as hkList<object>;
                object old = IsArraySubItem ? array[int.Parse(ParamName)] : element.Parameters.GetValue(PropName);
                if (Equals(old, value))
                {
                    return false;
                }
                if (IsArraySubItem)
                {
                    array[int.Parse(ParamName)] = value;
                }
                else
                {
                    element.Parameters.Add(PropName, value);
                }
                return true;
            }

            /// <summary>
            /// Passing the value to a running simulation is the engine's; there is none here.
            /// </summary>
            public void UpdateRuntimeValue(hkCustomNodeStackElement element)
            {
            }
        }
    }
}
