using System;
using System.Windows.Forms;
using Havok.Graphics;

namespace LanroRen
{
    public class hkVdbAiControlHandler : IDisposable
    {
        private hkVdbFrontEnd m_frontEnd;

        // Occurs when the goal point path is changed
        public delegate void AiGoalPointPickedHandler(hkgVector3CLR goalPointInWorld);
        public event AiGoalPointPickedHandler AiGoalPointPicked = delegate { };

        public hkVdbAiControlHandler(hkVdbFrontEnd frontEnd)
        {
            m_frontEnd = frontEnd;

            m_frontEnd.PickHandler.DisplayPickHandler.ObjectClicked += new CustomControls.hkDisplayObjectPickHandler.PickObjectHandler(OnObjectPicked);
        }

        public void Dispose()
        {
            m_frontEnd.PickHandler.DisplayPickHandler.ObjectClicked -= new CustomControls.hkDisplayObjectPickHandler.PickObjectHandler(OnObjectPicked);
        }

        // Handles mouse click on the display ...
        private void OnObjectPicked(object sender, MouseEventArgs e, hkRayPickResults rayPickResults, hkFrustumPickResults frustumPickResults)
        {
            // Make sure we're in a raypicking state (possible we're doing a bounds selection)
            if (null != rayPickResults && null == frustumPickResults && (Control.ModifierKeys & (Keys.Shift | Keys.Control)) == Keys.Control)
            {
                AiGoalPointPicked(rayPickResults.PickPointInWorld);
            }
        }
    }
}
