using System;
using System.Windows.Forms;

namespace LanroRen
{
    /// <summary>
    /// An Attribute class used by the commands package, specifying a tooltip.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class hkToolTipAttribute : Attribute
    {
        public readonly string Text;

        /// <summary>
        /// The constructor.
        /// </summary>
        public hkToolTipAttribute(string text)
        {
            // Stored as given. Line breaks written as \r\n in the text stay in the tooltip.
            Text = text;
        }
    };
}
