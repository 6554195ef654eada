using System;
using Havok;

namespace LanroRen
{
    /// <summary>
    /// A connection to a game on another machine (or process), by host name and port. The game
    /// steps itself, and the client takes in what it sends on the UI thread without help from
    /// here, so neither update has anything to do.
    /// </summary>
    public class hkRemoteConnection : hkVdbConnection
    {
        string m_host;
        int m_port;

        public hkRemoteConnection(string host, int port, hbtVdbClient vdbClient, IntPtr hwnd)
            : base(vdbClient)
        {
            m_host = host;
            m_port = port;
        }

        public string GetHost()
        {
            return m_host;
        }

        public override void Connect()
        {
            m_vdbClient.connect(m_host, m_port);
        }

        public override void Disconnect()
        {
            m_vdbClient.disconnect();
        }

        public override void UpdateServer(float deltaTime)
        {
        }

        public override void UpdateClient(float deltaTime)
        {
        }
    }
}
