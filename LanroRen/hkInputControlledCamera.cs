/*
 * Drives a viewport camera from behavior variables of the selected character. CanBeEnabled reports
 * whether that character exposes one complete set of camera variables: either the three vector
 * variables or all nine per-axis floats. OnPreRender starts from the camera's current from, to and
 * up, passes them by ref to the vector reads and then to the float reads, writes the result back
 * and rebuilds the model view. Both members reach the behavior client and the selected character
 * id through the front end stored by the constructor. While that client is null, neither member
 * does anything.
 */
using System.Windows;
using Havok.Graphics;


namespace LanroRen
{
    /// <summary>
    /// A camera that can accept from, to and up vectors from an Character using an event
    /// </summary>
    public class hkInputControlledCamera : hkViewportCamera
    {
        /// <summary>
        /// Supplies the behavior client and the selected character id that both CanBeEnabled and
        /// OnPreRender read on every call.
        /// </summary>
        hkVdbFrontEnd m_vdbFrontEnd;
        
        protected override string DisplayName
        {
            get
            {
                return  "Input Control";
            }
        }
        /// <summary>
        /// True only when one full set is present. A partial set of either kind gives false, and an
        /// id of -1 from getVariableIdFromName is taken to mean the variable is absent.
        /// </summary>
        public override bool CanBeEnabled
        {
            get
            {  
                Havok.hbtBehaviorClient client = m_vdbFrontEnd.BehaviorClient;
                // Without a behavior client no variable can be looked up, so the camera menu shows
                // this camera as disabled.
                if (client == null)
                {
                    return false;
                }

                //Either find the three vector camera varaibles
                if (  client.getVariableIdFromName(m_vdbFrontEnd.SelectedCharacterId, GetCameraVariableString( CameraVariables.HBT_INPUT_VECTOR_CAMERA_FROM )) != -1
                    && client.getVariableIdFromName(m_vdbFrontEnd.SelectedCharacterId, GetCameraVariableString(CameraVariables.HBT_INPUT_VECTOR_CAMERA_TO)) != -1
                    && client.getVariableIdFromName(m_vdbFrontEnd.SelectedCharacterId, GetCameraVariableString(CameraVariables.HBT_INPUT_VECTOR_CAMERA_UP)) != -1)
                {
                    // The && chain stops at the first missing vector variable. For example, a
                    // character with the FROM and TO vectors but no UP vector falls through to the
                    // float check.
                    return true;
                }
                //OR the xyz floats
                else if (client.getVariableIdFromName(m_vdbFrontEnd.SelectedCharacterId, GetCameraVariableString( CameraVariables.HBT_INPUT_FLOAT_CAMERA_FROM_X )) != -1
                    && client.getVariableIdFromName(m_vdbFrontEnd.SelectedCharacterId, GetCameraVariableString( CameraVariables.HBT_INPUT_FLOAT_CAMERA_FROM_Y )) != -1
                    && client.getVariableIdFromName(m_vdbFrontEnd.SelectedCharacterId, GetCameraVariableString( CameraVariables.HBT_INPUT_FLOAT_CAMERA_FROM_Z )) != -1
                    && client.getVariableIdFromName(m_vdbFrontEnd.SelectedCharacterId, GetCameraVariableString( CameraVariables.HBT_INPUT_FLOAT_CAMERA_TO_X )) != -1
                    && client.getVariableIdFromName(m_vdbFrontEnd.SelectedCharacterId, GetCameraVariableString( CameraVariables.HBT_INPUT_FLOAT_CAMERA_TO_Y )) != -1
                    && client.getVariableIdFromName(m_vdbFrontEnd.SelectedCharacterId, GetCameraVariableString( CameraVariables.HBT_INPUT_FLOAT_CAMERA_TO_Z )) != -1
                    && client.getVariableIdFromName(m_vdbFrontEnd.SelectedCharacterId, GetCameraVariableString( CameraVariables.HBT_INPUT_FLOAT_CAMERA_UP_X )) != -1
                    && client.getVariableIdFromName(m_vdbFrontEnd.SelectedCharacterId, GetCameraVariableString( CameraVariables.HBT_INPUT_FLOAT_CAMERA_UP_Y )) != -1
                    && client.getVariableIdFromName(m_vdbFrontEnd.SelectedCharacterId, GetCameraVariableString( CameraVariables.HBT_INPUT_FLOAT_CAMERA_UP_Z )) != -1)
                {
                    return true;
                }
                // Reached when neither set is complete, for example when eight of the nine float
                // variables exist.
                return false;
            }
        }

        /// <summary>
        /// Only keeps the front end; nothing is read from it until CanBeEnabled or OnPreRender
        /// runs.
        /// </summary>
        public hkInputControlledCamera(hkVdbFrontEnd frontEnd)
        {
            m_vdbFrontEnd = frontEnd;
        }


        /// <summary>
        /// Builds the pose in layers: current camera values first, then the vector variables, then
        /// the single float components. Where both kinds write, the later float reads are the ones
        /// kept.
        /// </summary>
        public override void OnPreRender()
        {
            Havok.hbtBehaviorClient client = m_vdbFrontEnd.BehaviorClient;
            // Returns before touching the camera, so the camera keeps the pose it already had.
            if (client == null)
            {
                return;
            }

            //Sets the character to the default focal point of the camera
            hkgVector3CLR to = new hkgVector3CLR();
            hkgVector3CLR from = new hkgVector3CLR();
            hkgVector3CLR up = new hkgVector3CLR();

            // Seeding from the camera's current pose gives every ref argument below a defined
            // starting value.
            getTo( ref to );
            getFrom(ref from);
            getUp( ref up );

            //Then override this focal point from the input properties
            client.getVariableValue( m_vdbFrontEnd.SelectedCharacterId, GetCameraVariableString(CameraVariables.HBT_INPUT_VECTOR_CAMERA_FROM), ref from);
            client.getVariableValue(m_vdbFrontEnd.SelectedCharacterId, GetCameraVariableString(CameraVariables.HBT_INPUT_VECTOR_CAMERA_TO), ref to);
            client.getVariableValue(m_vdbFrontEnd.SelectedCharacterId, GetCameraVariableString(CameraVariables.HBT_INPUT_VECTOR_CAMERA_UP), ref up);

            // X, Y and Z are passed by ref, so each read writes one component of the vector in
            // place.
            client.getVariableValue(m_vdbFrontEnd.SelectedCharacterId, GetCameraVariableString(CameraVariables.HBT_INPUT_FLOAT_CAMERA_FROM_X), ref from.X);
            client.getVariableValue(m_vdbFrontEnd.SelectedCharacterId, GetCameraVariableString(CameraVariables.HBT_INPUT_FLOAT_CAMERA_FROM_Y), ref from.Y);
            client.getVariableValue(m_vdbFrontEnd.SelectedCharacterId, GetCameraVariableString(CameraVariables.HBT_INPUT_FLOAT_CAMERA_FROM_Z), ref from.Z);
            client.getVariableValue(m_vdbFrontEnd.SelectedCharacterId, GetCameraVariableString(CameraVariables.HBT_INPUT_FLOAT_CAMERA_TO_X), ref to.X);
            client.getVariableValue(m_vdbFrontEnd.SelectedCharacterId, GetCameraVariableString(CameraVariables.HBT_INPUT_FLOAT_CAMERA_TO_Y), ref to.Y);
            client.getVariableValue(m_vdbFrontEnd.SelectedCharacterId, GetCameraVariableString(CameraVariables.HBT_INPUT_FLOAT_CAMERA_TO_Z), ref to.Z);
            client.getVariableValue(m_vdbFrontEnd.SelectedCharacterId, GetCameraVariableString(CameraVariables.HBT_INPUT_FLOAT_CAMERA_UP_X), ref up.X);
            client.getVariableValue(m_vdbFrontEnd.SelectedCharacterId, GetCameraVariableString(CameraVariables.HBT_INPUT_FLOAT_CAMERA_UP_Y), ref up.Y);
            client.getVariableValue(m_vdbFrontEnd.SelectedCharacterId, GetCameraVariableString(CameraVariables.HBT_INPUT_FLOAT_CAMERA_UP_Z), ref up.Z);

            // The composed vectors reach the camera only from here on, and computeModelView then
            // rebuilds the view from them.
            setFrom(from);
            setTo(to);
            setUp(up);

            //Update the viewport with this point.
            computeModelView(false);
        }
    }
}
