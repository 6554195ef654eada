// A plain stand-in for the game client library (the connection to a running game that the remote
// debugger talks to), which can't be had here. For now it holds only the camera settings that a
// game sends; a later issue fills in the rest of it.
using Havok.Graphics;

namespace Havok
{
    public class hbtVdbClient
    {
        /// <summary>
        /// A camera as the game describes it.
        /// </summary>
        public class Camera
        {
            public string Name;
            public hkgVector3CLR From, To, Up;
            public float NearPlane, FarPlane, FieldOfView;
        }
    }
}
