using System.Windows.Forms;

namespace LanroRen
{
    /// <summary>
    /// The professional tool strip look without the border line under a tool strip or menu strip.
    /// </summary>
    public class hkToolStripNoBorderProfessionalRenderer : ToolStripProfessionalRenderer
    {
        protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
        {
        }
    }
}
