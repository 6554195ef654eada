using System;
using Havok;

namespace LanroRen
{
    /// <summary>
    /// A connection to a simulation running in this process: the simulation thread steps the
    /// environment, and the UI thread then takes in what that step sent.
    /// </summary>
    public class hkLocalConnection : hkVdbConnection
    {
        hbtEnvironment m_environment;

        /// <summary>
        /// The client links to the environment directly, so the window, script handler and camera
        /// handler are not needed for the link.
        /// </summary>
        public hkLocalConnection(hbtVdbClient vdbClient, hbtEnvironment environment, IntPtr hwnd, hkVdbScriptHandler scriptHandler, hkVdbCameraHandler cameraHandler)
            : base(vdbClient)
        {
            m_environment = environment;
        }

        public override void Connect()
        {
            m_vdbClient.connect(m_environment);
        }

        public override void Disconnect()
        {
            m_vdbClient.disconnect();
        }

        public override void UpdateServer(float deltaTime)
        {
            m_environment.step(deltaTime);
        }

        public override void UpdateClient(float deltaTime)
        {
            // Delivers what the last server step sent before the frame is drawn.
            m_vdbClient.processWindowsMessage(IntPtr.Zero);
        }
    }
}
