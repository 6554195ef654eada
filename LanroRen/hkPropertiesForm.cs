/*
 * Shows the selected nodes in a PropertyGrid and turns each edit into a command. ShowSelection
 * reads the current selection and wraps it in hkNodeProperties, which builds the grid's property
 * list once from the nodes' persisted properties and, when every node is a custom node, from the
 * first one's parameters. Each entry is an hkNodePropertyDescriptor holding a getter and a setter
 * closure, so the grid reads and writes through those closures rather than through reflection on a
 * component. The list is fixed when built, so ShowSelection must be called again after the
 * selection changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace LanroRen
{
    /// <summary>
    /// The properties window: the simple properties that the selected nodes all have (those a file
    /// keeps), and for custom nodes the simple parameters of the first one, with the first node's
    /// values. An edit runs hkChangeSimplePropertyOnBaseNodeCommand (on several nodes
    /// hkChangeSimplePropertyOnBaseNodesCommand, on a parameter
    /// hkChangeSimplePropertyOnCustomNodesCommand), which makes it one undo step.
    /// </summary>
    public class hkPropertiesForm : Form
    {
        private PropertyGrid m_grid;

        public hkPropertiesForm()
        {
            Text = "Properties";
            Width = 320;
            Height = 400;
            ShowInTaskbar = false;
            m_grid = new PropertyGrid();
            m_grid.Name = "m_grid";
            m_grid.Dock = DockStyle.Fill;
            Controls.Add(m_grid);
            // Fills the grid from the selection at hand when the window opens; a later change to
            // the selection needs another call.
            ShowSelection();
        }

        /// <summary>
        /// Shows the properties of the nodes selected now.
        /// </summary>
        public void ShowSelection()
        {
            hkBaseNode[] nodes = hkDataStore.Selections.DerefAll();
            // An empty selection clears the grid, which also keeps hkNodeProperties from reading
            // nodes[0] of an empty array.
            m_grid.SelectedObject = nodes.Length == 0 ? null : new hkNodeProperties(nodes);
        }

        /// <summary>
        /// What the grid shows for the nodes: a property for each value it can edit.
        /// </summary>
        private class hkNodeProperties : CustomTypeDescriptor
        {
            /// <summary>
            /// Built once in the constructor and returned unchanged by both GetProperties
            /// overloads, so any attribute filter the grid passes is ignored.
            /// </summary>
            private readonly PropertyDescriptorCollection m_properties = new PropertyDescriptorCollection(null);

            public hkNodeProperties(hkBaseNode[] nodes)
            {
                // Properties come from the first node's type and are kept only when every selected
                // node is an instance of the declaring type; for example, a node selected together
                // with a node of a sibling class shows only the properties of their shared base.
                foreach (PropertyInfo property in hkRefFile.PersistedProperties(nodes[0].GetType()).Where(property => nodes.All(node => property.DeclaringType.IsInstanceOfType(node))))
                {
                    // The name is copied so that each closure keeps the name of its own property.
                    string name = property.Name;
                    m_properties.Add(new hkNodePropertyDescriptor(name, property.PropertyType, null, () => property.GetValue(nodes[0], null), value =>
                    {
                        // One node takes the single-node command and several take the multi-node
                        // one; both get the value the grid has already converted to the property's
                        // type.
                        hkCommand command = nodes.Length == 1 ? (hkCommand)new hkChangeSimplePropertyOnBaseNodeCommand(nodes[0], name, value, -1, "Set " + name) :
                            new hkChangeSimplePropertyOnBaseNodesCommand(nodes, name, value, -1, "Set " + name);
                        command.Execute();
                    }));
                }
                List<hkCustomNode> customNodes = nodes.OfType<hkCustomNode>().ToList();
                // A selection that mixes custom and other nodes shows no parameters, since the
                // parameter command takes a list of custom nodes only.
                if (customNodes.Count < nodes.Length)
                {
                    return;
                }
                // Parameter names come from the first custom node only; the edit is still applied
                // to every custom node, each through a stack element on its own parameter list.
                foreach (DictionaryEntry parameter in customNodes[0].ParameterList.m_values)
                {
                    string name = (string)parameter.Key;
                    // Only non-null strings and primitive values are offered: an int parameter
                    // appears, but a null one or a nested list does not.
                    if (parameter.Value is string || (parameter.Value != null && parameter.Value.GetType().IsPrimitive))
                    {
                        // The stored value's type becomes the property type, so the grid's editor
                        // and conversion match what is stored.
                        m_properties.Add(new hkNodePropertyDescriptor(name, parameter.Value.GetType(), new Attribute[] { new CategoryAttribute("Parameters") },
                            () => customNodes[0].ParameterList.GetValue(name), value =>
                            new hkChangeSimplePropertyOnCustomNodesCommand(customNodes, customNodes.ConvertAll(node => new hkCustomNodeStackElement(node.ParameterList)),
                                new hkCustomNodeStackElement.SubItemInfo(name, null), value, "Set " + name).Execute()));
                    }
                }
            }

            public override PropertyDescriptorCollection GetProperties()
            {
                return m_properties;
            }

            public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
            {
                return m_properties;
            }

            public override object GetPropertyOwner(PropertyDescriptor descriptor)
            {
                return this;
            }
        }

        /// <summary>
        /// A value shown in the grid, read and set through the functions given.
        /// </summary>
        private class hkNodePropertyDescriptor : PropertyDescriptor
        {
            private readonly Type m_type;
            private readonly Func<object> m_get;
            private readonly Action<object> m_set;

            public hkNodePropertyDescriptor(string name, Type type, Attribute[] attributes, Func<object> get, Action<object> set)
                : base(name, attributes)
            {
                m_type = type;
                m_get = get;
                m_set = set;
            }

            public override Type ComponentType
            {
                get { return typeof(hkNodeProperties); }
            }

            public override bool IsReadOnly
            {
                get { return false; }
            }

            public override Type PropertyType
            {
                get { return m_type; }
            }

            /// <summary>
            /// There is no reset, as the descriptor knows no default value.
            /// </summary>
            public override bool CanResetValue(object component)
            {
                return false;
            }

            public override object GetValue(object component)
            {
                return m_get();
            }

            public override void ResetValue(object component)
            {
            }

            /// <summary>
            /// The grid passes the hkNodeProperties as component; the closure ignores it and acts
            /// on the nodes it captured.
            /// </summary>
            public override void SetValue(object component, object value)
            {
                m_set(value);
            }

            /// <summary>
            /// False stops the grid from showing the value in bold as changed from a default.
            /// </summary>
            public override bool ShouldSerializeValue(object component)
            {
                return false;
            }
        }
    }
}
