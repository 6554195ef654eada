using System.Drawing;
using System.Windows.Forms;

namespace CustomControls
{
    /// <summary>
    /// The tool's combo box. When its DrawMode is an owner-drawn one, it draws its items itself:
    /// the item's text on the selection colours when selected, else on its own colours.
    /// </summary>
    public class hkComboBox : ComboBox
    {
        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            e.DrawBackground();
            if (e.Index >= 0)
            {
                Color color = ((e.State & DrawItemState.Selected) != 0) ? SystemColors.HighlightText : ForeColor;
                TextRenderer.DrawText(e.Graphics, GetItemText(Items[e.Index]), e.Font, e.Bounds, color, TextFormatFlags.Left | TextFormatFlags.VerticalCenter);
            }
            e.DrawFocusRectangle();
            base.OnDrawItem(e);
        }
    }
}
