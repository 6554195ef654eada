using System.Windows.Forms;

namespace LanroRen
{
    /// <summary>
    /// Listens for the mouse and key events of a Control; hkUserInputControlListenerUtils connects it.
    /// </summary>
    public interface hkUserInputControlListener
    {
        /// <summary>
        /// Handles a mouse wheel event.
        /// </summary>
        /// <param name="sender">The object which raised this event.</param>
        /// <param name="e">Contains information about the event.</param>
        void OnMouseWheel(object sender, MouseEventArgs e);

        /// <summary>
        /// Handles a mouse move event.
        /// </summary>
        /// <param name="sender">The object which raised this event.</param>
        /// <param name="e">Contains information about the event.</param>
        void OnMouseMove(object sender, MouseEventArgs e);

        /// <summary>
        /// Handles a mouse up event.
        /// </summary>
        /// <param name="sender">The object which raised this event.</param>
        /// <param name="e">Contains information about the event.</param>
        void OnMouseUp(object sender, MouseEventArgs e);

        /// <summary>
        /// Handles a mouse down event.
        /// </summary>
        /// <param name="sender">The object which raised this event.</param>
        /// <param name="e">Contains information about the event.</param>
        void OnMouseDown(object sender, MouseEventArgs e);

        /// <summary>
        /// Handles a key down event.
        /// </summary>
        /// <param name="sender">The object which raised this event.</param>
        /// <param name="e">Contains information about the event.</param>
        void OnKeyDown(object sender, KeyEventArgs e);

        /// <summary>
        /// Handles a key up event.
        /// </summary>
        /// <param name="sender">The object which raised this event.</param>
        /// <param name="e">Contains information about the event.</param>
        void OnKeyUp(object sender, KeyEventArgs e);
    }
}
