using System;
using System.Windows.Forms;
using Havok.Graphics;

namespace LanroRen
{
    /// <summary>
    /// This camera is used by the renderer to freeze a camera.
    /// </summary>
    public class hkFreezeCamera : hkViewportCamera
    {
        /// <summary>
        /// The viewport control whose camera is currently frozen.
        /// </summary>
        private static hkViewportControl m_viewportControl;

        /// <summary>
        /// The camera that replaces the frozen camera.
        /// </summary>
        private static hkFreezeCamera m_freezeCamera;

        /// <summary>
        /// Causes the passed viewport control to stop moving with its current camera.
        /// </summary>
        /// <param name="viewportControl">THe viewport control to freeze.</param>
        public static void FreezeViewportCamera(hkViewportControl viewportControl)
        {
            // Only one viewport can be frozen at a time. Freezing another one first restores the
            // previous viewport.
            if (m_viewportControl != null)
            {
                UnfreezeViewportCamera();
            }

            m_viewportControl = viewportControl;
            // The freeze camera copies the current view so the image does not jump. The replaced
            // camera is kept so unfreezing can put it back.
            m_freezeCamera = new hkFreezeCamera(m_viewportControl.Camera);
            m_viewportControl.Camera = m_freezeCamera;
        }

        /// <summary>
        /// Unfreezes the current viewport control to move with its camera again.
        /// </summary>
        public static void UnfreezeViewportCamera()
        {
            // The original camera is restored only if the freeze camera is still active. A camera
            // set since freezing is left in place.
            if (m_viewportControl != null && m_viewportControl.Camera == m_freezeCamera)
            {
                m_viewportControl.Camera = m_freezeCamera.FrozenCamera;
            }
            // With nothing frozen, this only clears the static fields.
            m_viewportControl = null;
            if (m_freezeCamera != null)
            {
                m_freezeCamera.Dispose();
            }
            m_freezeCamera = null;
        }

        /// <summary>
        /// Constructs a default instance of a hkfreezeCamera
        /// </summary>
        protected hkFreezeCamera(hkViewportCamera frozenCamera)
        {
            CopyCamera(frozenCamera);
            // Replaces the "<error>" name that the base constructor set from DisplayName.
            setCameraName("<frozen>" + frozenCamera.getCameraName());
            FrozenCamera = frozenCamera;
        }

        /// <summary>
        /// Gets the camera that is frozen.
        /// </summary>
        protected hkViewportCamera FrozenCamera { get; private set; }

        /// <summary>
        /// Gets the display name of this camera.
        /// </summary>
        protected override String DisplayName
        {
            get { return "<error>"; }
        }

        /// <summary>
        /// Gets a value indicating if this camera can be made current.
        /// </summary>
        public override bool CanBeEnabled
        {
            // Users cannot select this camera; only FreezeViewportCamera installs it.
            get { return false; }
        }
    }
}
