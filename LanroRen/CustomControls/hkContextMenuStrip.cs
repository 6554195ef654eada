using System.Windows.Forms;

namespace CustomControls
{
    /// <summary>
    /// The context menu that hkContextMenuFactory builds for nodes, folders and graph backgrounds.
    /// </summary>
    public class hkContextMenuStrip : ContextMenuStrip
    {
    }
}
