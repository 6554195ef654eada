using System;
using System.Windows.Forms;

using Havok.Graphics;
using Havok;
using Camera = Havok.hbtVdbClient.Camera;

namespace LanroRen
{
    /// <summary>
    /// This camera implementation is used internaly by the hkViewportControl to represent the camera for the server connection.
    /// </summary>
    public class hkServerCamera : hkViewportCamera
    {
        /// <summary>
        /// Gets the display name of this camera.
        /// </summary>
        protected override String DisplayName
        {
            get { return "Server"; }
        }

        /// <summary>
        /// Gets a value indicating if this camera can be made current.
        /// </summary>
        public override bool CanBeEnabled
        {
            get { return true; }
        }

        public hkServerCamera()
        {
        }
        
        /// <summary>
        /// Unlike CopyCamera, this also takes the field of view. It renames the camera to the
        /// server camera's name, replacing the "Server" name given at construction.
        /// </summary>
        public void SetCameraSettings(Camera camera)
        {
            setFrom(camera.From);
            setTo(camera.To);
            setUp(camera.Up);
            setNear(camera.NearPlane);
            setFar(camera.FarPlane);
            setFOV(camera.FieldOfView);
            setCameraName(camera.Name);

            // The view is recomputed last so it uses all of the new values together.
            computeModelView(false);
        }
    }
}
