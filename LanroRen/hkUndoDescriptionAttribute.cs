using System;
using System.Windows.Forms;

namespace LanroRen
{
    /// <summary>
    /// An Attribute class used by the commands package, specifying a string to use in the undo stack.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class hkUndoDescriptionAttribute : Attribute
    {
        public readonly string Text;

        // The constructor.
        public hkUndoDescriptionAttribute(string text)
        {
            // Stored as given. This text labels the command's entries on the undo stack.
            Text = text;
        }
    }
}
