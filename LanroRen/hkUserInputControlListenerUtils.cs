using System.Linq;
using System.Windows.Forms;
using Havok.Graphics;

namespace LanroRen
{
    /// <summary>
    /// Contains utility functions for use with the hkUserInputControlListener.
    /// </summary>
    public class hkUserInputControlListenerUtils
    {
        /// <summary>
        /// Connects a hkUserInputControlListener to listen for events from a specified Control.
        /// </summary>
        /// <param name="control">The Control to listen for user input events from.</param>
        /// <param name="listener">The hkUserInputControlListener that will listen for events from the specified Control.</param>
        public static void Connect(Control control, hkUserInputControlListener listener)
        {
            // Add our event listeners
            control.MouseWheel += new MouseEventHandler(listener.OnMouseWheel);
            // Connecting the same listener twice subscribes every handler twice, so each event
            // then reaches the listener twice until Disconnect is called twice.
            control.MouseMove += new MouseEventHandler(listener.OnMouseMove);
            control.MouseUp += new MouseEventHandler(listener.OnMouseUp);
            control.MouseDown += new MouseEventHandler(listener.OnMouseDown);
            control.KeyDown += new KeyEventHandler(listener.OnKeyDown);
            control.KeyUp += new KeyEventHandler(listener.OnKeyUp);
        }

        /// <summary>
        /// Disconnects a hkUserInputControlListener from listening for events from a specified Control.
        /// </summary>
        /// <param name="control">The Control to stop listening for user input events from.</param>
        /// <param name="listener">The hkUserInputControlListener that will no longer listen for events from the specified Control.</param>
        public static void Disconnect(Control control, hkUserInputControlListener listener)
        {
            // Remove our event listeners
            control.MouseWheel -= new MouseEventHandler(listener.OnMouseWheel);
            // A new delegate still removes the old subscription, because delegates compare equal
            // when they wrap the same method on the same target. Pass the same listener instance
            // that was given to Connect.
            control.MouseMove -= new MouseEventHandler(listener.OnMouseMove);
            control.MouseUp -= new MouseEventHandler(listener.OnMouseUp);
            control.MouseDown -= new MouseEventHandler(listener.OnMouseDown);
            control.KeyDown -= new KeyEventHandler(listener.OnKeyDown);
            control.KeyUp -= new KeyEventHandler(listener.OnKeyUp);
        }
    }
}
