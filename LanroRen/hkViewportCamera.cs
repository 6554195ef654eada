using System;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using Havok.Graphics;

namespace LanroRen
{
    /// <summary>
    /// Establishes basic hkgCamera functionality to be used as the view camera in the hkViewportControl.
    /// </summary>
    public abstract class hkViewportCamera : hkgCameraCLR, hkUserInputControlListener
    {                                      
        /// <summary>
        /// Gets the display name of the camera.
        /// </summary>
        protected abstract String DisplayName { get; }

        /// <summary>
        /// Gets a value indicating if this camera can be made the active camera in the hkViewportCamera.
        /// </summary>
        public abstract bool CanBeEnabled { get; }

        /// <summary>
        /// Constructs a default instance of a hkViewportCamera
        /// </summary>
        public hkViewportCamera()
        {
            // Reset and DisplayName run before the derived constructor body, so a DisplayName
            // override must not rely on fields that its own constructor sets.
            Reset();
            setCameraName(DisplayName);
        }

        /// <summary>
        /// Names used to read or write camera values; HBT_CAMERA_VARIABLES_MAX is only a count and
        /// has no name.
        /// </summary>
        public enum CameraVariables
        {
            HBT_INPUT_VECTOR_CAMERA_FROM,
            HBT_INPUT_VECTOR_CAMERA_TO,
            HBT_INPUT_VECTOR_CAMERA_UP,
            HBT_INPUT_FLOAT_CAMERA_FROM_X,
            HBT_INPUT_FLOAT_CAMERA_FROM_Y,
            HBT_INPUT_FLOAT_CAMERA_FROM_Z,
            HBT_INPUT_FLOAT_CAMERA_TO_X,
            HBT_INPUT_FLOAT_CAMERA_TO_Y,
            HBT_INPUT_FLOAT_CAMERA_TO_Z,
            HBT_INPUT_FLOAT_CAMERA_UP_X,
            HBT_INPUT_FLOAT_CAMERA_UP_Y,
            HBT_INPUT_FLOAT_CAMERA_UP_Z,
            HBT_OUTPUT_FLOAT_CAMERA_FROM_X,
            HBT_OUTPUT_FLOAT_CAMERA_FROM_Y,
            HBT_OUTPUT_FLOAT_CAMERA_FROM_Z,
            HBT_OUTPUT_FLOAT_CAMERA_TO_X,
            HBT_OUTPUT_FLOAT_CAMERA_TO_Y,
            HBT_OUTPUT_FLOAT_CAMERA_TO_Z,
            HBT_OUTPUT_FLOAT_CAMERA_UP_X,
            HBT_OUTPUT_FLOAT_CAMERA_UP_Y,
            HBT_OUTPUT_FLOAT_CAMERA_UP_Z,
            HBT_OUTPUT_VECTOR_CAMERA_FROM,
            HBT_OUTPUT_VECTOR_CAMERA_TO,
            HBT_OUTPUT_VECTOR_CAMERA_UP,
            HBT_OUTPUT_FLOAT_CAMERA_DISTANCE,
            HBT_CAMERA_VARIABLES_MAX
        }
        /// <summary>
        /// Input variables carry an "input" prefix and output variables carry none. Any value
        /// without a case, including the MAX count, gives an empty string rather than throwing.
        /// </summary>
        public static string GetCameraVariableString( CameraVariables varEnum ) 
        {
            switch (varEnum)
            {
                case CameraVariables.HBT_INPUT_VECTOR_CAMERA_FROM: return "inputcamerafrom"; 
                case CameraVariables.HBT_INPUT_VECTOR_CAMERA_TO: return "inputcamerato"; 
                case CameraVariables.HBT_INPUT_VECTOR_CAMERA_UP: return "inputcameraup"; 
                case CameraVariables.HBT_INPUT_FLOAT_CAMERA_FROM_X: return "inputcamerafromx"; 
                case CameraVariables.HBT_INPUT_FLOAT_CAMERA_FROM_Y: return "inputcamerafromy"; 
                case CameraVariables.HBT_INPUT_FLOAT_CAMERA_FROM_Z: return "inputcamerafromz"; 
                case CameraVariables.HBT_INPUT_FLOAT_CAMERA_TO_X: return "inputcameratox"; 
                case CameraVariables.HBT_INPUT_FLOAT_CAMERA_TO_Y: return "inputcameratoy"; 
                case CameraVariables.HBT_INPUT_FLOAT_CAMERA_TO_Z: return "inputcameratoz"; 
                case CameraVariables.HBT_INPUT_FLOAT_CAMERA_UP_X: return "inputcameraupx"; 
                case CameraVariables.HBT_INPUT_FLOAT_CAMERA_UP_Y: return "inputcameraupy"; 
                case CameraVariables.HBT_INPUT_FLOAT_CAMERA_UP_Z: return "inputcameraupz"; 
                case CameraVariables.HBT_OUTPUT_FLOAT_CAMERA_FROM_X: return "camerafromx"; 
                case CameraVariables.HBT_OUTPUT_FLOAT_CAMERA_FROM_Y: return "camerafromy"; 
                case CameraVariables.HBT_OUTPUT_FLOAT_CAMERA_FROM_Z: return "camerafromz"; 
                case CameraVariables.HBT_OUTPUT_FLOAT_CAMERA_TO_X: return "cameratox"; 
                case CameraVariables.HBT_OUTPUT_FLOAT_CAMERA_TO_Y: return "cameratoy"; 
                case CameraVariables.HBT_OUTPUT_FLOAT_CAMERA_TO_Z: return "cameratoz"; 
                case CameraVariables.HBT_OUTPUT_FLOAT_CAMERA_UP_X: return "cameraupx"; 
                case CameraVariables.HBT_OUTPUT_FLOAT_CAMERA_UP_Y: return "cameraupy"; 
                case CameraVariables.HBT_OUTPUT_FLOAT_CAMERA_UP_Z: return "cameraupz"; 
                case CameraVariables.HBT_OUTPUT_VECTOR_CAMERA_FROM: return "camerafrom"; 
                case CameraVariables.HBT_OUTPUT_VECTOR_CAMERA_TO: return "camerato"; 
                case CameraVariables.HBT_OUTPUT_VECTOR_CAMERA_UP: return "cameraup"; 
                case CameraVariables.HBT_OUTPUT_FLOAT_CAMERA_DISTANCE: return "cameradistance"; 
                default: return ""; 
            }            
        }

        /// <summary>
        /// This does the standard zoom to functionality an camera should implement.
        /// View the aabb will change the from and to members of the hkgCamera object so that you are only looking at the aabb.
        /// </summary>
        /// <param name="aabb">The aabb to be fit to the camera.</param>
        public virtual void ZoomToAabb(hkgAabbCLR aabb)
        {
        }

        /// <summary>
        /// Called before a viewport control is rendered into with this viewport camera enabled.
        /// </summary>
        public virtual void OnPreRender()
        {
        }

        /// <summary>
        /// Called after a viewport control is rendered into with this viewport camera enabled.
        /// </summary>
        public virtual void OnPostRender()
        {
        }

        /// <summary>
        /// Copies position, target, up and clip planes only. Field of view and camera name stay as
        /// they were on this camera.
        /// </summary>
        public virtual void CopyCamera(hkViewportCamera camera)
        {
            hkgVector3CLR to = camera.getTo();
            hkgVector3CLR from = camera.getFrom();
            hkgVector3CLR up = camera.getUp();
            float nearP = camera.getNear();
            float farP = camera.getFar();

            setTo(to);
            setFrom(from);
            setUp(up);
            setNear(nearP);
            setFar(farP);
            // The view is recomputed once, after every value is set, so from, to and up are
            // combined together.
            computeModelView(false);
        }

        /// <summary>
        /// Resets this camera to a default position.
        /// </summary>
        public void Reset()
        {
            // The default view looks at the origin from (10,10,10), about 17.32 units away.
            hkgVector3CLR to = new hkgVector3CLR();
            to.set(0.0f, 0.0f, 0.0f);

            hkgVector3CLR from = new hkgVector3CLR();
            from.set(10.0f, 10.0f, 10.0f);

            hkgVector3CLR up = new hkgVector3CLR();
            // Z is up. The view direction (-10,-10,-10) is never parallel to it, so the up vector
            // stays usable.
            up.set(0.0f, 0.0f, 1.0f);

            setTo(to);
            setFrom(from);
            setUp(up);
            setNear(0.001f);
            setFar(1000.0f);
            
            computeModelView(false);
        }

        /// <summary>
        /// Handles a mouse wheel event.
        /// </summary>
        /// <param name="sender">The object which raised this event.</param>
        /// <param name="e">Contains information about the event.</param>
        public virtual void OnMouseWheel(object sender, MouseEventArgs e) { m_lastMousePosition = e.Location; }

        /// <summary>
        /// Handles a mouse move event.
        /// </summary>
        /// <param name="sender">The object which raised this event.</param>
        /// <param name="e">Contains information about the event.</param>
        public virtual void OnMouseMove(object sender, MouseEventArgs e) { m_lastMousePosition = e.Location; }

        /// <summary>
        /// Handles a mouse up event.
        /// </summary>
        /// <param name="sender">The object which raised this event.</param>
        /// <param name="e">Contains information about the event.</param>
        public virtual void OnMouseUp(object sender, MouseEventArgs e) { m_lastMousePosition = e.Location; }

        /// <summary>
        /// Handles a mouse down event.
        /// </summary>
        /// <param name="sender">The object which raised this event.</param>
        /// <param name="e">Contains information about the event.</param>
        public virtual void OnMouseDown(object sender, MouseEventArgs e) { m_lastMousePosition = e.Location; }

        /// <summary>
        /// Handles a key down event.
        /// </summary>
        /// <param name="sender">The object which raised this event.</param>
        /// <param name="e">Contains information about the event.</param>
        public virtual void OnKeyDown(object sender, KeyEventArgs e) { }
        
        /// <summary>
        /// Handles a key up event.
        /// </summary>
        /// <param name="sender">The object which raised this event.</param>
        /// <param name="e">Contains information about the event.</param>
        public virtual void OnKeyUp(object sender, KeyEventArgs e) { }

        #region Options

        /// <summary>
        /// Gets or sets the options as a string
        /// </summary>
        public virtual String Options
        {
            // The base camera has no options: the getter returns an empty string and the setter
            // ignores its value. Derived cameras override both.
            get { return String.Empty; }
            set { }
        }

        #endregion Options

        /// <summary>
        /// Stores the last mouse position of the viewport control.
        /// </summary>
        protected System.Drawing.Point m_lastMousePosition = new System.Drawing.Point();
    }
}
