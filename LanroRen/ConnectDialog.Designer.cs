namespace LanroRen
{
    partial class ConnectDialog
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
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
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            this.connectButton = new System.Windows.Forms.Button();
            this.label1 = new CustomControls.hkLabel();
            this.label3 = new CustomControls.hkLabel();
            this.statusLabel = new CustomControls.hkLabel();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.remoteMachineComboBox = new CustomControls.hkComboBox();
            this.characterGrid = new CustomControls.hkDataGridView();
            this.Characters = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.EnableDebug = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.m_debugCharacterComboBox = new CustomControls.hkComboBox();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.characterGrid)).BeginInit();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // connectButton
            // 
            this.connectButton.Location = new System.Drawing.Point(280, 73);
            this.connectButton.Name = "connectButton";
            this.connectButton.Size = new System.Drawing.Size(86, 28);
            this.connectButton.TabIndex = 3;
            this.connectButton.Text = "Connect";
            this.connectButton.UseVisualStyleBackColor = true;
            this.connectButton.Click += new System.EventHandler(this.connectButton_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.BackColor = System.Drawing.SystemColors.Control;
            this.label1.ForeColor = System.Drawing.SystemColors.ControlText;
            this.label1.Location = new System.Drawing.Point(16, 30);
            this.label1.Name = "label1";
            this.label1.Padding = new System.Windows.Forms.Padding(2);
            this.label1.Size = new System.Drawing.Size(261, 17);
            this.label1.TabIndex = 6;
            this.label1.Text = "Name and port of machine to connect to (name:port):";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.BackColor = System.Drawing.SystemColors.Control;
            this.label3.ForeColor = System.Drawing.SystemColors.ControlText;
            this.label3.Location = new System.Drawing.Point(16, 81);
            this.label3.Name = "label3";
            this.label3.Padding = new System.Windows.Forms.Padding(2);
            this.label3.Size = new System.Drawing.Size(44, 17);
            this.label3.TabIndex = 8;
            this.label3.Text = "Status:";
            // 
            // statusLabel
            // 
            this.statusLabel.AutoSize = true;
            this.statusLabel.BackColor = System.Drawing.SystemColors.Control;
            this.statusLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.statusLabel.ForeColor = System.Drawing.SystemColors.Desktop;
            this.statusLabel.Location = new System.Drawing.Point(62, 79);
            this.statusLabel.Name = "statusLabel";
            this.statusLabel.Padding = new System.Windows.Forms.Padding(2);
            this.statusLabel.Size = new System.Drawing.Size(98, 19);
            this.statusLabel.TabIndex = 9;
            this.statusLabel.Text = "Disconnected";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.remoteMachineComboBox);
            this.groupBox1.Controls.Add(this.statusLabel);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.connectButton);
            this.groupBox1.Location = new System.Drawing.Point(8, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(384, 115);
            this.groupBox1.TabIndex = 10;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Connection to remote game/server";
            // 
            // remoteMachineComboBox
            // 
            this.remoteMachineComboBox.BackColor = System.Drawing.SystemColors.Window;
            this.remoteMachineComboBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.remoteMachineComboBox.ForeColor = System.Drawing.SystemColors.ControlText;
            this.remoteMachineComboBox.FormattingEnabled = true;
            this.remoteMachineComboBox.Location = new System.Drawing.Point(19, 45);
            this.remoteMachineComboBox.Name = "remoteMachineComboBox";
            this.remoteMachineComboBox.Size = new System.Drawing.Size(347, 21);
            this.remoteMachineComboBox.TabIndex = 10;
            // 
            // characterGrid
            // 
            this.characterGrid.AllowUserToAddRows = false;
            this.characterGrid.AllowUserToDeleteRows = false;
            this.characterGrid.AllowUserToResizeColumns = false;
            this.characterGrid.AllowUserToResizeRows = false;
            this.characterGrid.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.characterGrid.BackgroundColor = System.Drawing.Color.FromArgb(((int)(((byte)(155)))), ((int)(((byte)(155)))), ((int)(((byte)(155)))));
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(245)))), ((int)(((byte)(245)))), ((int)(((byte)(245)))));
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.characterGrid.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.characterGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.characterGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Characters,
            this.EnableDebug});
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(240)))), ((int)(((byte)(240)))), ((int)(((byte)(245)))));
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(145)))), ((int)(((byte)(155)))), ((int)(((byte)(165)))));
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.characterGrid.DefaultCellStyle = dataGridViewCellStyle2;
            this.characterGrid.EnableHeadersVisualStyles = false;
            this.characterGrid.FixLastColumnOnFirstShow = true;
            this.characterGrid.Location = new System.Drawing.Point(8, 192);
            this.characterGrid.MultiSelect = false;
            this.characterGrid.Name = "characterGrid";
            this.characterGrid.RowHeadersVisible = false;
            this.characterGrid.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.characterGrid.Size = new System.Drawing.Size(383, 398);
            this.characterGrid.TabIndex = 12;
            this.characterGrid.UseDummyScrollbar = true;
            // 
            // Characters
            // 
            this.Characters.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.Characters.HeaderText = "Characters";
            this.Characters.Name = "Characters";
            this.Characters.ReadOnly = true;
            // 
            // EnableDebug
            // 
            this.EnableDebug.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.EnableDebug.HeaderText = "Enable Debug";
            this.EnableDebug.MinimumWidth = 98;
            this.EnableDebug.Name = "EnableDebug";
            this.EnableDebug.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.EnableDebug.Width = 98;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.m_debugCharacterComboBox);
            this.groupBox2.Location = new System.Drawing.Point(8, 134);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(382, 52);
            this.groupBox2.TabIndex = 13;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Character to Debug";
            // 
            // m_debugCharacterComboBox
            // 
            this.m_debugCharacterComboBox.BackColor = System.Drawing.SystemColors.Window;
            this.m_debugCharacterComboBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.m_debugCharacterComboBox.ForeColor = System.Drawing.SystemColors.ControlText;
            this.m_debugCharacterComboBox.FormattingEnabled = true;
            this.m_debugCharacterComboBox.Location = new System.Drawing.Point(19, 20);
            this.m_debugCharacterComboBox.Name = "m_debugCharacterComboBox";
            this.m_debugCharacterComboBox.Size = new System.Drawing.Size(347, 21);
            this.m_debugCharacterComboBox.TabIndex = 0;
            this.m_debugCharacterComboBox.SelectedIndexChanged += new System.EventHandler(this.CharacterComboBoxSelectedIndexChanged);
            // 
            // ConnectDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(402, 602);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.characterGrid);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "ConnectDialog";
            this.ShowIcon = false;
            this.Text = "Remote Connection";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.characterGrid)).EndInit();
            this.groupBox2.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button connectButton;
        private CustomControls.hkLabel label1;
        private CustomControls.hkLabel label3;
        private CustomControls.hkLabel statusLabel;
        private System.Windows.Forms.GroupBox groupBox1;
        private CustomControls.hkDataGridView characterGrid;
        private System.Windows.Forms.DataGridViewTextBoxColumn Characters;
        private System.Windows.Forms.DataGridViewCheckBoxColumn EnableDebug;
        private CustomControls.hkComboBox remoteMachineComboBox;
        private System.Windows.Forms.GroupBox groupBox2;
        private CustomControls.hkComboBox m_debugCharacterComboBox;
    }
}
