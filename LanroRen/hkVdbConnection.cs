/*
 * Abstract base that holds an hbtVdbClient for subclasses, which implement connecting,
 * disconnecting, and per-frame server and client updates given an elapsed time.
 */
using Havok;

namespace LanroRen
{
    public abstract class hkVdbConnection
    {
        protected hbtVdbClient m_vdbClient;

        public abstract void Connect();
        public abstract void Disconnect();
        public abstract void UpdateServer(float deltaTime);
        public abstract void UpdateClient(float deltaTime);

        public hkVdbConnection(hbtVdbClient client)
        {
            m_vdbClient = client;
        }
    }
}
