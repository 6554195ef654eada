/*
 * A toolbar button that executes its hkCommand when clicked. Its tooltip is the override text if
 * one is given, otherwise text derived from the command.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace LanroRen
{
    public class hkCommandToolStripButton : ToolStripButton
    {
        public hkCommand Command;

        public hkCommandToolStripButton(hkCommand command, Image image, string displayName, string overrideToolTipText)
        {
            Command = command;
            Image = image;
            // A null display name leaves Name and Text at the ToolStripButton defaults.
            if (displayName != null)
            {
                Name = displayName;
                Text = displayName;
            }
            AutoToolTip = true;

            if (!string.IsNullOrEmpty(overrideToolTipText))
            {
                ToolTipText = overrideToolTipText;
            }
            else
            {
                ToolTipText = hkMenuFactoryUtils.GetToolTipTextFromCommand(command);
            }
        }

        /// <summary>
        /// base.OnClick is not called, so handlers attached to the button's Click event are not
        /// raised.
        /// </summary>
        protected override void OnClick(EventArgs e)
        {
            Command.Execute();
        }
    }
}
