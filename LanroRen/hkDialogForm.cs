using System.Drawing;
using System.Windows.Forms;

namespace LanroRen
{
    /// <summary>
    /// A plain dialog: its controls one below the other, and a row of buttons at the bottom. OK
    /// closes it only when Accept takes what was entered.
    /// </summary>
    public class hkDialogForm : Form
    {
        private FlowLayoutPanel m_content = new FlowLayoutPanel();
        private FlowLayoutPanel m_buttons = new FlowLayoutPanel();

        public hkDialogForm(string title)
        {
            Text = title;
            Size = new Size(420, 380);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            m_content.Dock = DockStyle.Fill;
            m_content.FlowDirection = FlowDirection.TopDown;
            m_content.WrapContents = false;
            m_content.AutoScroll = true;
            m_buttons.Dock = DockStyle.Bottom;
            m_buttons.FlowDirection = FlowDirection.RightToLeft;
            m_buttons.Height = 34;
            Controls.Add(m_content);
            Controls.Add(m_buttons);
        }

        /// <summary>
        /// Adds the control below the others, as wide as the dialog.
        /// </summary>
        protected T AddControl<T>(string name, T control) where T : Control
        {
            control.Name = name;
            control.Width = 380;
            m_content.Controls.Add(control);
            return control;
        }

        protected Label AddLabel(string name, string text)
        {
            Label label = AddControl(name, new Label());
            label.Text = text;
            label.AutoSize = true;
            label.MaximumSize = new Size(380, 0);
            return label;
        }

        /// <summary>
        /// Adds a button left of the others; it closes the dialog with the result.
        /// </summary>
        protected Button AddButton(string name, string text, DialogResult result)
        {
            Button button = new Button();
            button.Name = name;
            button.Text = text;
            button.DialogResult = result;
            m_buttons.Controls.Add(button);
            return button;
        }

        /// <summary>
        /// Adds Cancel and OK (named m_cancelButton and m_okButton).
        /// </summary>
        protected void AddOkCancel()
        {
            CancelButton = AddButton("m_cancelButton", "Cancel", DialogResult.Cancel);
            Button okButton = AddButton("m_okButton", "OK", DialogResult.None);
            okButton.Click += delegate
            {
                if (Accept())
                {
                    DialogResult = DialogResult.OK;
                }
            };
            AcceptButton = okButton;
        }

        /// <summary>
        /// Takes what was entered when OK is clicked; false keeps the dialog open.
        /// </summary>
        protected virtual bool Accept()
        {
            return true;
        }
    }
}
