using System;
using System.Windows.Forms;

namespace LanroRen
{
    /// <summary>
    /// An Attribute class used by the commands package, specifying that a command is non-undoable.
    /// It can also be used to put the undo stack related text into the tooltip.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class hkNonUndoableCommandAttribute : Attribute
    {
        /// <summary>
        /// Whether or not the tooltip has text stating the command is undoable.
        /// </summary>
        public bool DisplayUndoableToolTip { get; private set; }

        /// <summary>
        /// The text for commands that show non-undoable status in their tooltip.
        /// </summary>
        public static readonly string UndoableToolTip = "This action is not undo-able.";

        /// <summary>
        /// The constructor. Ponder the possibility of setting the member.
        /// </summary>
        public hkNonUndoableCommandAttribute()
        {
            // The parameterless form keeps the non-undoable note out of the tooltip. Passing true
            // adds UndoableToolTip.
            DisplayUndoableToolTip = false;
        }

        /// <summary>
        /// The constructor. Set the member.
        /// </summary>
        public hkNonUndoableCommandAttribute(bool displayUndoableTooltip)
        {
            DisplayUndoableToolTip = displayUndoableTooltip;
        }
    }
}
