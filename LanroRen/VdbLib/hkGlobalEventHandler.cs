using System.Windows.Forms;

namespace VdbLib
{
    /// <summary>
    /// An application message filter that raises KeyDown for every key pressed in any window of
    /// the application, whichever control has the focus. A handler that sets Handled keeps the
    /// key from that control.
    /// </summary>
    public class hkGlobalEventHandler : IMessageFilter
    {
        private const int WM_KEYDOWN = 0x100;
        private const int WM_SYSKEYDOWN = 0x104;

        public event KeyEventHandler KeyDown = delegate { };

        public bool PreFilterMessage(ref Message m)
        {
            if (m.Msg != WM_KEYDOWN && m.Msg != WM_SYSKEYDOWN)
            {
                return false;
            }
            KeyEventArgs args = new KeyEventArgs((Keys)m.WParam.ToInt32() | Control.ModifierKeys);
            KeyDown(this, args);
            return args.Handled;
        }
    }
}
