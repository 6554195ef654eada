using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using System.Xml.Serialization;
using hkManagedDataModel;
using LanroRen;

namespace LanroRen
{
    /// <summary>
    /// A file of the project: its items (the root item, an hkFileBaseNode standing for the whole
    /// file, and the other nodes, all at depth 1) and whether it changed since it was saved.
    /// A file is written as plain XML: each node with its number, class, persisted properties
    /// (public read-write ones of simple types) and reference lists (the list fields of its class);
    /// a reference names the target node by number, with the target's file when it is another
    /// one, and says whether it is a use (through ParentNodes) or a plain pointer (RefEntryPoint).
    /// Reading XML into a file restores it in place: nodes whose number and class match are kept
    /// (so references from outside the file stay), others are made, and nodes the XML lacks are deleted.
    /// </summary>
    public class hkRefFile
    {
        private readonly List<hkBaseNode> m_items = new List<hkBaseNode>();
        private readonly hkRefEntryPoint m_entryPoint;
        private readonly List<PendingRef> m_pendingRefs = new List<PendingRef>();
        private int m_nextId;
        private readonly hkSourceControlData m_sourceControlData = new hkSourceControlData();

        public hkRefFile(string longFilename)
        {
            LongFilename = longFilename;
            m_entryPoint = new hkRefEntryPoint(this);
        }

        /// <summary>
        /// A file whose root item is root.
        /// </summary>
        public hkRefFile(string longFilename, hkFileBaseNode root) : this(longFilename)
        {
            root.Priority = 1;
            root.Name = ShortFilename;
            AddItem(root);
            Dirty = false;
        }

        /// <summary>
        /// The full path of the file.
        /// </summary>
        public string LongFilename { get; set; }

        /// <summary>
        /// The file's name with its extension.
        /// </summary>
        public string ItemName
        {
            get { return Path.GetFileName(LongFilename); }
        }

        /// <summary>
        /// The file's name without its extension.
        /// </summary>
        public string ShortFilename
        {
            get { return Path.GetFileNameWithoutExtension(LongFilename); }
        }

        public bool Dirty { get; set; }

        /// <summary>
        /// What the source-control system knows of the file.
        /// </summary>
        public hkSourceControlData SourceControlData
        {
            get { return m_sourceControlData; }
        }

        /// <summary>
        /// Names the root item after the file.
        /// </summary>
        public void UseFilenameForNamespace()
        {
            foreach (hkFileBaseNode root in m_items.OfType<hkFileBaseNode>())
            {
                root.Name = ShortFilename;
            }
        }

        public hkRefEntryPoint RefEntryPoint
        {
            get { return m_entryPoint; }
        }

        /// <summary>
        /// The root items.
        /// </summary>
        public hkRefMakerList<hkBaseNode> ChildItems
        {
            get
            {
                hkRefMakerList<hkBaseNode> roots = new hkRefMakerList<hkBaseNode>(this, false);
                roots.m_refs.AddRange(m_items.Where(item => item is hkFileBaseNode).Select(item => item.RefEntryPoint));
                return roots;
            }
        }

        public List<hkIRefFileItem> EnumItems(Type type)
        {
            return EnumItems(type, null, 0, -1);
        }

        /// <summary>
        /// The items of exactly the type (any when null) named name (any when null or empty), at
        /// depths minDepth to maxDepth (no limit when -1).
        /// </summary>
        public List<hkIRefFileItem> EnumItems(Type type, string name, int minDepth, int maxDepth)
        {
            return Enumerate(item => type == null || item.GetType() == type, name, minDepth, maxDepth);
        }

        /// <summary>
        /// As EnumItems, but with the items of any type derived from type or implementing it.
        /// </summary>
        public List<hkIRefFileItem> LooselyEnumItems(Type type, string name, int minDepth, int maxDepth)
        {
            return Enumerate(item => type == null || type.IsInstanceOfType(item), name, minDepth, maxDepth);
        }

        private List<hkIRefFileItem> Enumerate(Func<hkBaseNode, bool> typeTest, string name, int minDepth, int maxDepth)
        {
            List<hkIRefFileItem> items = new List<hkIRefFileItem>();
            // Every item is at depth 1, below the file itself.
            if (minDepth > 1 || maxDepth == 0)
            {
                return items;
            }
            // The root item comes last, so the first item is a behavior file's root state machine,
            // or the root itself in a file that holds nothing else.
            foreach (hkBaseNode item in m_items.OrderBy(item => item is hkFileBaseNode))
            {
                if (typeTest(item) && (string.IsNullOrEmpty(name) || item.Name == name))
                {
                    items.Add(item);
                }
            }
            return items;
        }

        internal IEnumerable<hkBaseNode> Items
        {
            get { return m_items; }
        }

        internal void AddItem(hkBaseNode node)
        {
            node.Id = m_nextId++;
            m_items.Add(node);
            node.ParentFile.ClearAndAddRef(m_entryPoint);
            Dirty = true;
        }

        internal void RemoveItem(hkBaseNode node)
        {
            m_items.Remove(node);
            node.ParentFile.ClearRefs();
            Dirty = true;
        }

        /// <summary>
        /// Writes the file to path; it is then no longer dirty.
        /// </summary>
        public void Save(string path)
        {
            Dirty = false;
            using (FileStream stream = File.Create(path))
            {
                Write(stream);
            }
        }

        /// <summary>
        /// Restores the file from path as it was saved there.
        /// </summary>
        public void Load(string path)
        {
            using (FileStream stream = File.OpenRead(path))
            {
                Read(stream);
            }
        }

        /// <summary>
        /// The file's content with its dirty flag, as ReadFromString takes it back.
        /// </summary>
        public string WriteToString()
        {
            return ToXml().ToString();
        }

        public void ReadFromString(string xml)
        {
            FromXml(XElement.Parse(xml));
        }

        public void Write(Stream stream)
        {
            ToXml().Save(stream);
        }

        public void Read(Stream stream)
        {
            FromXml(XElement.Load(stream));
        }

        private XElement ToXml()
        {
            XElement root = new XElement("hkRefFile", new XAttribute("nextId", m_nextId));
            if (Dirty)
            {
                root.Add(new XAttribute("dirty", true));
            }
            foreach (hkBaseNode node in m_items)
            {
                XElement element = new XElement("node", new XAttribute("class", node.GetType().FullName), new XAttribute("id", node.Id));
                foreach (PropertyInfo property in PersistedProperties(node.GetType()))
                {
                    object value = property.GetValue(node, null);
                    if (value != null)
                    {
                        element.Add(new XAttribute(property.Name, Format(value)));
                    }
                }
                foreach (FieldInfo field in ListFields(node.GetType()))
                {
                    element.Add(new XElement(field.Name, WriteValue(field.GetValue(node)).Nodes()));
                }
                root.Add(element);
            }
            return root;
        }

        private XElement WriteValue(object value)
        {
            hkRefList refs = value as hkRefList;
            hkCustomNodeParameterList parameters = value as hkCustomNodeParameterList;
            if (refs != null)
            {
                return new XElement("refs", refs.m_refs.Select(WriteRef).Where(element => element != null));
            }
            if (parameters != null)
            {
                return new XElement("parameters", parameters.m_values.Cast<DictionaryEntry>().Select(entry => new XElement("parameter", new XAttribute("name", entry.Key), WriteValue(entry.Value))));
            }
            if (value is hkList<object>)
            {
                return new XElement("list", ((hkList<object>)value).Items.Select(WriteValue));
            }
            if (value == null)
            {
                return new XElement("null");
            }
            return new XElement("value", new XAttribute("type", value.GetType().FullName), Format(value));
        }

        private static string Format(object value)
        {
            IFormattable number = value as IFormattable;
            return value is float || value is double ? number.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        private XElement WriteRef(hkIRefBase target)
        {
            hkRefFile targetFile = target.OwnerObj as hkRefFile;
            hkBaseNode node = target.OwnerObj as hkBaseNode;
            XElement element = new XElement("ref");
            if (node != null)
            {
                targetFile = node.ParentFile.QuickDeref(0);
                element.Add(new XAttribute("id", node.Id));
                if (target is hkRefEntryPoint)
                {
                    element.Add(new XAttribute("entry", true));
                }
            }
            if (targetFile == null)
            {
                return null;
            }
            if (targetFile != this)
            {
                element.Add(new XAttribute("file", RelativePath(targetFile.LongFilename)));
            }
            return element;
        }

        private void FromXml(XElement root)
        {
            Dictionary<int, hkBaseNode> kept = m_items.ToDictionary(item => item.Id);
            Dictionary<int, hkBaseNode> nodes = new Dictionary<int, hkBaseNode>();
            List<hkBaseNode> items = new List<hkBaseNode>();
            foreach (XElement element in root.Elements("node"))
            {
                int id = (int)element.Attribute("id");
                Type type = typeof(hkBaseNode).Assembly.GetType((string)element.Attribute("class"));
                hkBaseNode node;
                if (!kept.TryGetValue(id, out node) || node.GetType() != type)
                {
                    node = (hkBaseNode)Activator.CreateInstance(type);
                    node.Id = id;
                }
                nodes[id] = node;
                items.Add(node);
            }
            foreach (hkBaseNode gone in m_items.Except(items).ToArray())
            {
                gone.Unlink();
                RemoveItem(gone);
            }
            m_items.Clear();
            m_items.AddRange(items);
            m_pendingRefs.Clear();
            foreach (hkBaseNode node in items)
            {
                node.ParentFile.ClearAndAddRef(m_entryPoint);
                foreach (hkRefList list in node.m_ownedLists.ToArray())
                {
                    if (list != node.ParentNodes)
                    {
                        list.ClearRefs();
                    }
                }
                node.m_ownedLists.RemoveAll(list => list.IsParameter);
            }
            foreach (XElement element in root.Elements("node"))
            {
                hkBaseNode node = nodes[(int)element.Attribute("id")];
                foreach (PropertyInfo property in PersistedProperties(node.GetType()))
                {
                    XAttribute attribute = element.Attribute(property.Name);
                    property.SetValue(node, attribute == null ? null : ParseValue(attribute.Value, property.PropertyType), null);
                }
                foreach (FieldInfo field in ListFields(node.GetType()))
                {
                    XElement list = element.Element(field.Name);
                    if (list != null)
                    {
                        ReadValue(list, field.GetValue(node), node, nodes);
                    }
                }
            }
            m_nextId = (int)root.Attribute("nextId");
            Dirty = (bool?)root.Attribute("dirty") ?? false;
            hkDataStore.ResolvePendingReferences();
        }

        /// <summary>
        /// Reads the value written as element into target (a reference list or parameter list),
        /// or returns it as a new value for owner.
        /// </summary>
        private object ReadValue(XElement element, object target, hkBaseNode owner, Dictionary<int, hkBaseNode> nodes)
        {
            hkRefList refs = target as hkRefList;
            hkCustomNodeParameterList parameters = target as hkCustomNodeParameterList;
            if (refs != null)
            {
                foreach (XElement reference in element.Elements("ref"))
                {
                    PendingRef pending = new PendingRef(refs, reference);
                    if (!pending.Resolve(this, nodes))
                    {
                        m_pendingRefs.Add(pending);
                    }
                }
            }
            else if (parameters != null)
            {
                parameters.m_values.Clear();
                foreach (XElement parameter in element.Elements("parameter"))
                {
                    parameters.Add((string)parameter.Attribute("name"), ReadValue(parameter.Elements().First(), null, owner, nodes));
                }
            }
            else if (element.Name == "refs")
            {
                hkRefMaker<hkBaseNode> reference = ((hkCustomNode)owner).NewReference();
                ReadValue(element, reference, owner, nodes);
                return reference;
            }
            else if (element.Name == "list")
            {
                hkList<object> list = ((hkCustomNode)owner).NewArray();
                foreach (XElement item in element.Elements())
                {
                    list.Add(ReadValue(item, null, owner, nodes));
                }
                return list;
            }
            else if (element.Name == "value")
            {
                string type = (string)element.Attribute("type");
                return ParseValue(element.Value, Type.GetType(type) ?? typeof(hkBaseNode).Assembly.GetType(type));
            }
            return null;
        }

        private static object ParseValue(string text, Type type)
        {
            return type.IsEnum ? Enum.Parse(type, text) : Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Gives target every persisted property value of source (both of one class).
        /// </summary>
        internal static void CopyValues(hkBaseNode source, hkBaseNode target)
        {
            foreach (PropertyInfo property in PersistedProperties(source.GetType()))
            {
                property.SetValue(target, property.GetValue(source, null), null);
            }
        }

        /// <summary>
        /// Makes target refer to what source refers to, list by list.
        /// </summary>
        internal static void CopyReferences(hkBaseNode source, hkBaseNode target)
        {
            foreach (FieldInfo field in ListFields(source.GetType()).Where(field => typeof(hkRefList).IsAssignableFrom(field.FieldType)))
            {
                foreach (hkIRefBase reference in ((hkRefList)field.GetValue(source)).m_refs.ToArray())
                {
                    ((hkRefList)field.GetValue(target)).AddRef(reference);
                }
            }
        }

        internal static IEnumerable<PropertyInfo> PersistedProperties(Type type)
        {
            return type.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(property =>
                property.CanRead && property.GetSetMethod() != null && property.GetIndexParameters().Length == 0 &&
                !property.IsDefined(typeof(XmlIgnoreAttribute), true) &&
                (property.PropertyType.IsPrimitive || property.PropertyType.IsEnum || property.PropertyType == typeof(string)));
        }

        private static IEnumerable<FieldInfo> ListFields(Type type)
        {
            for (; type != typeof(hkBaseNode); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly))
                {
                    if (typeof(hkRefList).IsAssignableFrom(field.FieldType) || field.FieldType == typeof(hkCustomNodeParameterList))
                    {
                        yield return field;
                    }
                }
            }
        }

        /// <summary>
        /// The path of another file as seen from this one's folder (unchanged when either path is not absolute).
        /// </summary>
        private string RelativePath(string path)
        {
            if (!Path.IsPathRooted(LongFilename) || !Path.IsPathRooted(path))
            {
                return path;
            }
            Uri folder = new Uri(Path.GetDirectoryName(Path.GetFullPath(LongFilename)) + Path.DirectorySeparatorChar);
            return Uri.UnescapeDataString(folder.MakeRelativeUri(new Uri(Path.GetFullPath(path))).ToString()).Replace('/', Path.DirectorySeparatorChar);
        }

        internal string AbsolutePath(string path)
        {
            return Path.IsPathRooted(LongFilename) ? Path.GetFullPath(Path.Combine(Path.GetDirectoryName(LongFilename), path)) : path;
        }

        /// <summary>
        /// Makes the references to files that were not in the project when they were read.
        /// </summary>
        internal void ResolvePendingReferences()
        {
            m_pendingRefs.RemoveAll(pending => pending.Resolve(this, null));
        }

        /// <summary>
        /// A reference read from XML, kept until its target can be found.
        /// </summary>
        private class PendingRef
        {
            private readonly hkRefList m_list;
            private readonly XElement m_element;

            public PendingRef(hkRefList list, XElement element)
            {
                m_list = list;
                m_element = element;
            }

            /// <summary>
            /// Adds the reference to its list if the target exists; nodes are this file's nodes by number.
            /// </summary>
            public bool Resolve(hkRefFile file, Dictionary<int, hkBaseNode> nodes)
            {
                XAttribute fileName = m_element.Attribute("file");
                XAttribute id = m_element.Attribute("id");
                hkRefFile targetFile = fileName == null ? file : hkDataStore.FindFile(file.AbsolutePath(fileName.Value));
                if (targetFile == null)
                {
                    return false;
                }
                if (id == null)
                {
                    m_list.AddRef(targetFile.RefEntryPoint);
                    return true;
                }
                hkBaseNode node = null;
                if (targetFile != file || !nodes.TryGetValue((int)id, out node))
                {
                    node = targetFile.m_items.FirstOrDefault(item => item.Id == (int)id);
                }
                if (node == null)
                {
                    return false;
                }
                m_list.AddRef(m_element.Attribute("entry") != null ? (hkIRefBase)node.RefEntryPoint : node.ParentNodes);
                return true;
            }
        }
    }
}

namespace hkManagedDataModel
{
    /// <summary>
    /// A folder of the project: its files and the folders below it.
    /// </summary>
    public class hkRefDirectory
    {
        private readonly hkRefMakerList<hkRefFile> m_childFiles;

        public hkRefDirectory(string name)
        {
            Name = name;
            m_childFiles = new hkRefMakerList<hkRefFile>(this);
            ChildDirectories = new List<hkRefDirectory>();
        }

        public string Name { get; private set; }

        /// <summary>
        /// The files directly in the folder, referenced through their RefEntryPoint.
        /// </summary>
        public hkRefMakerList<hkRefFile> ChildFiles
        {
            get { return m_childFiles; }
        }

        public List<hkRefDirectory> ChildDirectories { get; private set; }

        public void EnumerateFiles(List<hkRefFile> files)
        {
            EnumerateFiles(files, hkRefEnumerateDirection.All, null, null);
        }

        /// <summary>
        /// Adds the files of this folder and the folders below it to files: those with the
        /// extension (any when null) whose root item is of rootType (any when null).
        /// </summary>
        public void EnumerateFiles(List<hkRefFile> files, hkRefEnumerateDirection direction, string extension, Type rootType)
        {
            foreach (hkRefFile file in m_childFiles.SafeDerefAllToList())
            {
                if ((extension == null || Path.GetExtension(file.LongFilename) == extension) &&
                    (rootType == null || file.EnumItems(rootType, null, 1, 1).Count > 0))
                {
                    files.Add(file);
                }
            }
            foreach (hkRefDirectory directory in ChildDirectories)
            {
                directory.EnumerateFiles(files, direction, extension, rootType);
            }
        }
    }
}
