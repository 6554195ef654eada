/*
 * A toolbar split button bound to a command; clicking the button part runs the command's Execute
 * directly. The display name, when given, becomes both Name and Text. The tooltip is the override
 * text, or the helper-supplied tooltip for the command if the override is null or empty.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace LanroRen
{
    public class hkCommandToolStripSplitButton : ToolStripSplitButton
    {
        public hkCommand Command;

        public hkCommandToolStripSplitButton(hkCommand command,
            Image image, String displayName, String overrideToolTipText)
        {
            this.Command = command;
            this.Image = image;
            if (displayName != null)
            {
                this.Name = displayName;
                this.Text = displayName;
            }

            this.AutoToolTip = true;

            if (!String.IsNullOrEmpty(overrideToolTipText))
            {
                this.ToolTipText = overrideToolTipText;
            }
            else
            {
                this.ToolTipText = hkMenuFactoryUtils.GetToolTipTextFromCommand(command);
            }
        }

        protected override void OnButtonClick(System.EventArgs e)
        {
            this.Command.Execute();
        }
    }
}
