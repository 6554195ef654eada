/*
 * Shows a modal dialog where the user picks a character from the behavior client, then a bone from
 * that character's skeleton, and optionally edits a camera vector. The constructor fills the
 * character list and selects the first entry. That selection fires the handler that rebuilds the
 * bone list, indenting each bone by its depth in the parent hierarchy. After the dialog closes,
 * callers read SelectedCharacterId, SelectedBoneIndex and SelectedCameraVector, and the OK and
 * Cancel buttons set DialogResult before closing.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace LanroRen
{
    public class hkSelectCharacterBoneDialogBox : Form
    {
        private Havok.hbtBehaviorClient m_client;
        private hkVdbDisplayHandler m_displayHandler;

        public ulong SelectedCharacterId
        {
            get
            {
                // The listbox position is passed straight to the client as a character index, so
                // this relies on the constructor having added characters in client order; with
                // nothing selected, SelectedIndex is -1.
                return m_client.getCharacterStateByIndex(m_characterListbox.SelectedIndex).m_characterId;
            }
            set
            {
                // If no character has a matching id, the current selection stays as it is.
                for(int i=0; i < m_characterListbox.Items.Count; i++)
                {
                    if(m_client.getCharacterStateByIndex(i).m_characterId == value)
                    {
                        m_characterListbox.SelectedIndex = i;
                        break;
                    }
                }
            }
        }
        public int SelectedBoneIndex
        {
            get
            {
                return m_boneListbox.SelectedIndex;
            }
            set
            {
                // Out-of-range values are ignored, leaving the current bone selection unchanged.
                if(value < m_boneListbox.Items.Count && value >= 0)
                {
                    m_boneListbox.SelectedIndex = value;
                }
            }
        }

        public Havok.Graphics.hkgVector3CLR SelectedCameraVector
        {
            get
            {
                float[] array = m_cameraVectorEditor.VecAsFloats;
                Havok.Graphics.hkgVector3CLR returnValue = new Havok.Graphics.hkgVector3CLR();
                // Only the first three floats from the editor are used.
                returnValue.set(array[0], array[1], array[2]);
                return returnValue;
            }
            set
            {
                // The fourth component is set to 0, and Populate refreshes the editor with the new
                // values.
                m_cameraVectorEditor.Init(value[0], value[1], value[2], 0);
                m_cameraVectorEditor.Populate();
            }
        }
        internal hkSelectCharacterBoneDialogBox(Havok.hbtBehaviorClient client, hkVdbDisplayHandler displayHandler)
        {
            InitializeComponent();
            m_client = client;
            m_displayHandler = displayHandler;
            // The camera vector defaults to (0, 1, 0) until a caller sets SelectedCameraVector.
            m_cameraVectorEditor.Init(0, 1, 0, 0);
            for (int i=0; i < client.getNumCharacters(); i++)
            {
                m_characterListbox.Items.Add(client.getCharacterStateByIndex(i).m_instanceName);
            }           
            if(client.getNumCharacters() > 0)
            {
                // Setting the index raises SelectedValueChanged, so the bone list for the first
                // character is filled before the dialog is shown.
                m_characterListbox.SelectedIndex = 0;
            }

            hkMessagePump.Send(null, "ColorChange", this);
        }

        private void OnCharacterListboxSelectedValueChanged(object sender, EventArgs e)
        {
            // The list is cleared before the skeleton check, so choosing a character without a
            // skeleton leaves the bone list empty.
            m_boneListbox.Items.Clear();
            Havok.hkbClientCharacterState characterState = m_client.getCharacterStateByIndex(m_characterListbox.SelectedIndex);
            if (characterState == null || characterState.m_skeleton == null)
            {
                MessageBox.Show("Cannot select bone. Character does not have a skeleton asociated with it.");
                return;
            }

            short[] parentIndices = characterState.m_skeleton.m_parentIndices.GetArray();
            Havok.hkaBone[] bones = characterState.m_skeleton.m_bones.GetArray();
            for (int i = 0; i < bones.Length;i++ )
            {
                String indent = "";
                // The depth is the number of ancestors. For example, with parents {-1, 0, 1}, bone
                // 2 has depth 2 and gets two spaces of indent.
                int depth = FindDepth(parentIndices, i, 0);
                for (int j = 0; j < depth; j++)
                {
                    indent += " ";
                }
                // The index is zero-padded to three digits (bone 7 becomes "007:  "). Each listbox
                // row matches its bone index, which SelectedBoneIndex returns.
                string indexString = String.Format("{0:000}:  ", i);
                m_boneListbox.Items.Add(indexString + indent + bones[i].m_name);
            }
        }

        /// <summary>
        /// Walks the parent chain until it reaches -1, adding one per step; every chain is required
        /// to end at a root marked -1.
        /// </summary>
        int FindDepth(short[] parentIndices, int index, int currentDepth)
        {
            if (parentIndices[index] == -1)
            {
                return currentDepth;
            }
            return FindDepth(parentIndices, parentIndices[index], currentDepth + 1);
        }

        private void OnOkButtonClick(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            this.Close();
        }

        private void OnCancelButtonClick(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            this.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #region Windows Form Designer generated code

        /// <summary>
        /// The editor and its label are shown or hidden together.
        /// </summary>
        public void ShowVectorEditor(bool visible)
        {
            m_cameraVectorEditor.Visible = visible;
            m_cameraVectorLabel.Visible = visible;
        }

        private void InitializeComponent()
        {
            this.m_characterListbox = new System.Windows.Forms.ListBox();
            this.m_boneListbox = new System.Windows.Forms.ListBox();
            this.label1 = new CustomControls.hkLabel();
            this.label2 = new CustomControls.hkLabel();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.m_cameraVectorEditor = new LanroRen.hkVector4Editor();
            this.m_cameraVectorLabel = new CustomControls.hkLabel();
            this.SuspendLayout();
            // 
            // m_characterListbox
            // 
            this.m_characterListbox.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.m_characterListbox.Anchor |= System.Windows.Forms.AnchorStyles.Bottom;
            this.m_characterListbox.Anchor |= System.Windows.Forms.AnchorStyles.Left;
            this.m_characterListbox.FormattingEnabled = true;
            this.m_characterListbox.Location = new System.Drawing.Point(12, 26);
            this.m_characterListbox.Name = "m_characterListbox";
            this.m_characterListbox.Size = new System.Drawing.Size(210, 420);
            this.m_characterListbox.TabIndex = 0;
            this.m_characterListbox.SelectedValueChanged += new System.EventHandler(this.OnCharacterListboxSelectedValueChanged);
            // 
            // m_boneListbox
            // 
            this.m_boneListbox.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.m_boneListbox.Anchor |= System.Windows.Forms.AnchorStyles.Bottom;
            this.m_boneListbox.Anchor |= System.Windows.Forms.AnchorStyles.Left;
            this.m_boneListbox.Anchor |= System.Windows.Forms.AnchorStyles.Right;
            this.m_boneListbox.FormattingEnabled = true;
            this.m_boneListbox.Location = new System.Drawing.Point(228, 26);
            this.m_boneListbox.Name = "m_boneListbox";
            this.m_boneListbox.Size = new System.Drawing.Size(269, 420);
            this.m_boneListbox.TabIndex = 1;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.BackColor = System.Drawing.SystemColors.Control;
            this.label1.ForeColor = System.Drawing.SystemColors.ControlText;
            this.label1.Location = new System.Drawing.Point(12, 5);
            this.label1.Name = "label1";
            this.label1.Padding = new System.Windows.Forms.Padding(2);
            this.label1.Size = new System.Drawing.Size(57, 17);
            this.label1.TabIndex = 2;
            this.label1.Text = "Character";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.BackColor = System.Drawing.SystemColors.Control;
            this.label2.ForeColor = System.Drawing.SystemColors.ControlText;
            this.label2.Location = new System.Drawing.Point(225, 5);
            this.label2.Name = "label2";
            this.label2.Padding = new System.Windows.Forms.Padding(2);
            this.label2.Size = new System.Drawing.Size(36, 17);
            this.label2.TabIndex = 3;
            this.label2.Text = "Bone";
            // 
            // okButton
            // 
            this.okButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.okButton.Anchor |= System.Windows.Forms.AnchorStyles.Right;
            this.okButton.Location = new System.Drawing.Point(422, 465);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 4;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.OnOkButtonClick);
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.cancelButton.Anchor |= System.Windows.Forms.AnchorStyles.Right;
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(422, 494);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 5;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.OnCancelButtonClick);
            // 
            // m_cameraVectorEditor
            // 
            this.m_cameraVectorEditor.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.m_cameraVectorEditor.Anchor |= System.Windows.Forms.AnchorStyles.Left;
            this.m_cameraVectorEditor.BackColor = System.Drawing.SystemColors.Control;
            this.m_cameraVectorEditor.Location = new System.Drawing.Point(12, 469);
            this.m_cameraVectorEditor.Name = "m_cameraVectorEditor";
            this.m_cameraVectorEditor.Size = new System.Drawing.Size(367, 49);
            this.m_cameraVectorEditor.TabIndex = 7;
            // 
            // m_cameraVectorLabel
            // 
            this.m_cameraVectorLabel.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.m_cameraVectorLabel.Anchor |= System.Windows.Forms.AnchorStyles.Left;
            this.m_cameraVectorLabel.AutoSize = true;
            this.m_cameraVectorLabel.BackColor = System.Drawing.SystemColors.Control;
            this.m_cameraVectorLabel.ForeColor = System.Drawing.SystemColors.ControlText;
            this.m_cameraVectorLabel.Location = new System.Drawing.Point(12, 449);
            this.m_cameraVectorLabel.Name = "m_cameraVectorLabel";
            this.m_cameraVectorLabel.Padding = new System.Windows.Forms.Padding(2);
            this.m_cameraVectorLabel.Size = new System.Drawing.Size(110, 17);
            this.m_cameraVectorLabel.TabIndex = 8;
            this.m_cameraVectorLabel.Text = "Local Camera Vector";
            // 
            // hkSelectCharacterBoneDialogBox
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(509, 529);
            this.Controls.Add(this.m_cameraVectorEditor);
            this.Controls.Add(this.m_cameraVectorLabel);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.m_boneListbox);
            this.Controls.Add(this.m_characterListbox);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(480, 430);
            this.Name = "hkSelectCharacterBoneDialogBox";
            this.ShowIcon = false;
            this.Text = "Select Character Bone";
            this.ResumeLayout(false);
            this.PerformLayout();

        }



        #endregion

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ListBox m_characterListbox;
        private System.Windows.Forms.ListBox m_boneListbox;
        private CustomControls.hkLabel label1;
        private CustomControls.hkLabel label2;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;
        private hkVector4Editor m_cameraVectorEditor;
        private CustomControls.hkLabel m_cameraVectorLabel;
    }
}
