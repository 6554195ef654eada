using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace LanroRen
{
    /// <summary>
    /// The options dialog (Tools > Options): a page per category (the part of the key before the
    /// dot) of the settings exposed to the user, each with its editor and description. OK stores
    /// the changed values and sends ConfigEdited, unless a value is not a number or outside its
    /// range; Cancel stores nothing.
    /// </summary>
    public class hkOptionsForm : hkDialogForm
    {
        private hkDataStoreConfig m_config;
        private Dictionary<string, Control> m_editors = new Dictionary<string, Control>();
        private Label m_errorLabel;

        /// <summary>
        /// The constructor. The page of the given key's category is shown first, if there is one.
        /// </summary>
        public hkOptionsForm(hkDataStoreConfig config, string key)
            : base("Options")
        {
            m_config = config;
            Size = new Size(560, 480);

            TabControl tabs = AddControl("m_tabs", new TabControl());
            tabs.Size = new Size(520, 360);
            foreach (string exposedKey in config.Keys.Where(k => config.GetAttribute<hkExposeToUserAttrib>(k) != null).OrderBy(k => k))
            {
                string category = exposedKey.Split('.')[0];
                TabPage page = tabs.TabPages[category];
                if (page == null)
                {
                    page = new TabPage(category);
                    page.Name = category;
                    FlowLayoutPanel panel = new FlowLayoutPanel();
                    panel.Dock = DockStyle.Fill;
                    panel.FlowDirection = FlowDirection.TopDown;
                    panel.WrapContents = false;
                    panel.AutoScroll = true;
                    page.Controls.Add(panel);
                    tabs.TabPages.Add(page);
                }
                AddSetting(page.Controls[0], exposedKey);
            }
            if (!string.IsNullOrEmpty(key) && tabs.TabPages[key.Split('.')[0]] != null)
            {
                tabs.SelectedTab = tabs.TabPages[key.Split('.')[0]];
            }

            m_errorLabel = AddLabel("m_errorLabel", string.Empty);
            m_errorLabel.ForeColor = Color.Red;
            AddOkCancel();
        }

        /// <summary>
        /// Adds a setting to a page: a check box for a bool, a list for an hkEnumAttrib, else a
        /// text box; then its description.
        /// </summary>
        private void AddSetting(Control panel, string key)
        {
            object value = m_config.GetValue(key);
            hkEnumAttrib list = m_config.GetAttribute<hkEnumAttrib>(key);
            hkDescriptionAttrib description = m_config.GetAttribute<hkDescriptionAttrib>(key);

            Control editor;
            if (value is bool)
            {
                CheckBox checkBox = new CheckBox();
                checkBox.Text = GetDisplayName(key);
                checkBox.AutoSize = true;
                checkBox.Checked = (bool)value;
                editor = checkBox;
            }
            else
            {
                Label label = new Label();
                label.Text = GetDisplayName(key);
                label.AutoSize = true;
                panel.Controls.Add(label);
                if (list != null)
                {
                    ComboBox comboBox = new ComboBox();
                    comboBox.DropDownStyle = ComboBoxStyle.DropDownList;
                    comboBox.Items.AddRange(list.Values);
                    comboBox.SelectedItem = value;
                    editor = comboBox;
                }
                else
                {
                    editor = new TextBox();
                    editor.Text = Convert.ToString(value, CultureInfo.CurrentCulture);
                }
                editor.Width = 250;
            }
            editor.Name = key;
            panel.Controls.Add(editor);
            m_editors[key] = editor;

            if (description != null)
            {
                Label label = new Label();
                label.Text = description.Description;
                label.AutoSize = true;
                label.MaximumSize = new Size(500, 0);
                label.ForeColor = SystemColors.GrayText;
                label.Margin = new Padding(3, 0, 3, 12);
                panel.Controls.Add(label);
            }
        }

        private string GetDisplayName(string key)
        {
            hkExposeToUserAttrib expose = m_config.GetAttribute<hkExposeToUserAttrib>(key);
            return expose.DisplayName ?? key.Substring(key.IndexOf('.') + 1);
        }

        /// <summary>
        /// Reads every editor; stores the changed values and closes, or names the first value
        /// refused and stays open.
        /// </summary>
        protected override bool Accept()
        {
            Dictionary<string, object> changed = new Dictionary<string, object>();
            foreach (KeyValuePair<string, Control> pair in m_editors)
            {
                object oldValue = m_config.GetValue(pair.Key);
                object newValue;
                if (pair.Value is CheckBox)
                {
                    newValue = ((CheckBox)pair.Value).Checked;
                }
                else
                {
                    newValue = ReadNumber(pair.Key, pair.Value.Text, oldValue);
                    if (newValue == null)
                    {
                        pair.Value.Focus();
                        return false;
                    }
                }
                if (!Equals(newValue, oldValue))
                {
                    changed[pair.Key] = newValue;
                }
            }

            foreach (KeyValuePair<string, object> pair in changed)
            {
                m_config.SetValue(pair.Key, pair.Value);
            }
            hkMessagePump.Send(this, "ConfigEdited");
            return true;
        }

        /// <summary>
        /// The text as a float or an int where the old value is one, within its range; the text
        /// itself otherwise. Null, with the reason shown, for a refused value.
        /// </summary>
        private object ReadNumber(string key, string text, object oldValue)
        {
            if (oldValue is float)
            {
                float value;
                hkFloatRangeAttrib range = m_config.GetAttribute<hkFloatRangeAttrib>(key);
                if (float.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out value) && (range == null || (value >= range.Min && value <= range.Max)))
                {
                    return value;
                }
                m_errorLabel.Text = GetDisplayName(key) + " takes a number" + ((range != null) ? " from " + range.Min + " to " + range.Max : "") + ".";
                return null;
            }
            if (oldValue is int)
            {
                int value;
                hkIntRangeAttrib range = m_config.GetAttribute<hkIntRangeAttrib>(key);
                if (int.TryParse(text, NumberStyles.Integer, CultureInfo.CurrentCulture, out value) && (range == null || (value >= range.Min && value <= range.Max)))
                {
                    return value;
                }
                m_errorLabel.Text = GetDisplayName(key) + " takes a whole number" + ((range != null) ? " from " + range.Min + " to " + range.Max : "") + ".";
                return null;
            }
            return text;
        }
    }
}
