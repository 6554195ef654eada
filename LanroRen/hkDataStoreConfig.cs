using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;

namespace LanroRen
{
    /// <summary>
    /// The named settings of the tool. A key is registered with its attributes (default, range,
    /// description, ...). Its value is kept in the user's settings file, or in the machine's when
    /// the key carries an hkMachineAttrib; a file is written whenever one of its values is set.
    /// </summary>
    public class hkDataStoreConfig
    {
        private Dictionary<string, Attribute[]> m_attributes = new Dictionary<string, Attribute[]>();
        private Dictionary<string, object> m_userValues;
        private Dictionary<string, object> m_machineValues;
        private string m_userFile;
        private string m_machineFile;

        /// <summary>
        /// The constructor, with the settings files LanroRen/Settings.xml in the user's application
        /// data folder and LanroRen/MachineSettings.xml in the machine's.
        /// </summary>
        public hkDataStoreConfig()
            : this(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "LanroRen", "Settings.xml"),
                   Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "LanroRen", "MachineSettings.xml"))
        {
        }

        /// <summary>
        /// The constructor, reading the values stored in the given files, where they exist.
        /// </summary>
        public hkDataStoreConfig(string userFile, string machineFile)
        {
            m_userFile = userFile;
            m_machineFile = machineFile;
            m_userValues = Load(userFile);
            m_machineValues = Load(machineFile);
        }

        /// <summary>
        /// The value of a key, as GetValue gives it.
        /// </summary>
        public object this[string key]
        {
            get { return GetValue(key); }
        }

        /// <summary>
        /// The registered keys.
        /// </summary>
        public IEnumerable<string> Keys
        {
            get { return m_attributes.Keys; }
        }

        /// <summary>
        /// Registers a key with its attributes, replacing those it had.
        /// </summary>
        public void SetAttributes(string key, Attribute[] attributes)
        {
            m_attributes[key] = attributes;
        }

        /// <summary>
        /// The first attribute of the given type registered for a key, or null.
        /// </summary>
        public T GetAttribute<T>(string key) where T : Attribute
        {
            Attribute[] attributes;
            if (m_attributes.TryGetValue(key, out attributes))
            {
                return attributes.OfType<T>().FirstOrDefault();
            }
            return null;
        }

        /// <summary>
        /// The stored value of a key, else its default (hkDefaultAttrib), else null.
        /// </summary>
        public object GetValue(string key)
        {
            object value;
            if (ValuesOf(key).TryGetValue(key, out value))
            {
                return value;
            }
            hkDefaultAttrib defaultAttrib = GetAttribute<hkDefaultAttrib>(key);
            return (defaultAttrib != null) ? defaultAttrib.Value : null;
        }

        /// <summary>
        /// The value of a key if it is a bool, else the fallback.
        /// </summary>
        public bool GetValueAsBool(string key, bool fallback)
        {
            object value = GetValue(key);
            return (value is bool) ? (bool)value : fallback;
        }

        /// <summary>
        /// Whether the key has a stored value or a default.
        /// </summary>
        public bool ValueExists(string key)
        {
            return GetValue(key) != null;
        }

        /// <summary>
        /// Stores the value of a key, passed through its hkCustomStorageCallbackAttrib if it has
        /// one, and writes the settings file it belongs to. Null removes the stored value.
        /// </summary>
        public void SetValue(string key, object value)
        {
            hkCustomStorageCallbackAttrib storage = GetAttribute<hkCustomStorageCallbackAttrib>(key);
            if (storage != null)
            {
                value = storage.Callback(this, key, value);
            }

            Dictionary<string, object> values = ValuesOf(key);
            if (value == null)
            {
                values.Remove(key);
            }
            else
            {
                values[key] = value;
            }
            Save(values, (values == m_machineValues) ? m_machineFile : m_userFile);
        }

        private Dictionary<string, object> ValuesOf(string key)
        {
            return (GetAttribute<hkMachineAttrib>(key) != null) ? m_machineValues : m_userValues;
        }

        /// <summary>
        /// Reads a settings file: a Setting element per key, with the value's type and its text,
        /// or an Item element per string of a string array.
        /// </summary>
        private static Dictionary<string, object> Load(string file)
        {
            Dictionary<string, object> values = new Dictionary<string, object>();
            if (File.Exists(file))
            {
                XmlDocument doc = new XmlDocument();
                doc.PreserveWhitespace = true;
                doc.Load(file);
                foreach (XmlElement setting in doc.DocumentElement.SelectNodes("Setting"))
                {
                    string type = setting.GetAttribute("Type");
                    if (type == typeof(string[]).FullName)
                    {
                        values[setting.GetAttribute("Key")] = setting.SelectNodes("Item").Cast<XmlNode>().Select(item => item.InnerText).ToArray();
                    }
                    else
                    {
                        values[setting.GetAttribute("Key")] = Convert.ChangeType(setting.InnerText, Type.GetType(type), CultureInfo.InvariantCulture);
                    }
                }
            }
            return values;
        }

        private static void Save(Dictionary<string, object> values, string file)
        {
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement("Settings");
            doc.AppendChild(root);
            foreach (KeyValuePair<string, object> pair in values)
            {
                XmlElement setting = doc.CreateElement("Setting");
                setting.SetAttribute("Key", pair.Key);
                setting.SetAttribute("Type", pair.Value.GetType().FullName);
                string[] items = pair.Value as string[];
                if (items != null)
                {
                    foreach (string item in items)
                    {
                        setting.AppendChild(doc.CreateElement("Item")).InnerText = item;
                    }
                }
                else
                {
                    // "R" keeps every digit of a float, so it reads back equal.
                    setting.InnerText = (pair.Value is float) ? ((float)pair.Value).ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
                }
                root.AppendChild(setting);
            }
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            doc.Save(file);
        }
    }
}
