/*
 * Turns a terrain's presence in the viewport on or off by adding it to or removing it from the
 * tool environment, with the direction fixed at construction. The menu name follows that
 * direction, and Execute does nothing when the terrain is already in the requested state.
 */
namespace LanroRen
{
    public class hkSetTerrainActiveInViewportCommand : hkBaseNodeCommand
    {
        /// <summary>
        /// True means activate and false means deactivate.
        /// </summary>
        private bool m_newActiveValue;

        public hkSetTerrainActiveInViewportCommand(hkTerrainHKX terrain, bool newActiveValue)
            : base(terrain)
        {
            m_newActiveValue = newActiveValue;
        }

        #region hkRightClickMenu.ICommand implementation
        public override string Name
        {
            get 
            {
                return m_newActiveValue ? "Activate in Viewport" : "Deactivate in Viewport";
            }
        }

        public override bool Enabled
        {
            get
            {
                return (m_baseNode != null) && (m_baseNode.ClassType == hkClassEnum.TerrainHKX);
            }
        }

        public override void Execute()
        {
            if (m_baseNode == null)
            {
                return;
            }
            hkTerrainHKX terrain = m_baseNode as hkTerrainHKX;
            if (terrain == null)
            {
                return;
            }

            // This early return keeps the command from adding the terrain twice or removing a
            // terrain that is not present.
            if (terrain.IsActiveInViewport() == m_newActiveValue)
            {
                return;
            }

            //set Is Active
            if (m_newActiveValue == true)
            {
                hkDataStore.ToolEnvironment.AddTerrain(terrain);
            }
            else
            {
                hkDataStore.ToolEnvironment.RemoveTerrain(terrain);
            }

        }

        #endregion hkRightClickMenu.ICommand implementation
    }
}
