using System.Windows.Forms;

namespace CustomControls
{
    /// <summary>
    /// The tool's label.
    /// </summary>
    public class hkLabel : Label
    {
    }
}
