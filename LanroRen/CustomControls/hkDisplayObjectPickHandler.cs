using System.Drawing;
using System.Windows.Forms;
using Havok.Graphics;
using LanroRen;

namespace CustomControls
{
    /// <summary>
    /// Picks the objects of a display world under the mouse in a viewport. MouseDown and MouseMove
    /// pass on the viewport's mouse events with what was hit (null when nothing was); ObjectClicked
    /// follows a mouse up where the button went down, so a drag is no click. Only rays are picked,
    /// so the frustum results are always null.
    /// </summary>
    public class hkDisplayObjectPickHandler
    {
        public delegate void PickObjectHandler(object sender, MouseEventArgs e, hkRayPickResults rayPickResults, hkFrustumPickResults frustumPickResults);

        public event PickObjectHandler MouseDown = delegate { };
        public event PickObjectHandler MouseMove = delegate { };
        public event PickObjectHandler ObjectClicked = delegate { };

        internal readonly hkViewportControl Viewport;
        private hkDisplayWorld m_displayWorld;
        private Point m_mouseDownLocation;

        public hkDisplayObjectPickHandler(hkViewportControl viewport, hkDisplayWorld displayWorld)
        {
            Viewport = viewport;
            m_displayWorld = displayWorld;

            viewport.MouseDown += delegate(object sender, MouseEventArgs e)
            {
                m_mouseDownLocation = e.Location;
                MouseDown(this, e, Pick(e), null);
            };
            viewport.MouseMove += delegate(object sender, MouseEventArgs e)
            {
                MouseMove(this, e, Pick(e), null);
            };
            viewport.MouseUp += delegate(object sender, MouseEventArgs e)
            {
                if (e.Location == m_mouseDownLocation)
                {
                    ObjectClicked(this, e, Pick(e), null);
                }
            };
        }

        private hkRayPickResults Pick(MouseEventArgs e)
        {
            using (hkgViewportCLR viewport = Viewport.ViewportCLR)
            {
                return viewport == null ? null : m_displayWorld.DoPick(viewport, e.X, e.Y);
            }
        }
    }
}
