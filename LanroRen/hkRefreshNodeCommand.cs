using System.Windows.Forms;

namespace LanroRen
{
    /// <summary>
    /// The hkRefreshNodeCommand command updates the node from the file on disk.
    /// </summary>
    [hkToolTip("Refresh the selected item from disk.")]
    [hkNonUndoableCommand(true)]
    public class hkRefreshNodeCommand : hkBaseNodeCommand
    {
        /// <summary>
        /// The constructor.
        /// </summary>
        public hkRefreshNodeCommand(hkBaseNode baseNode)
            : base(baseNode)
        {
        }

        /// <summary>
        /// Enabled when a node is available to refresh (including hkProject).
        /// </summary>
        public override bool Enabled
        {
            get
            {
                if (hkDataStore.IsSimulating)
                {
                    return false;
                }
                // Reads m_baseNode without a null check. Only nodes that are a RefFile can be
                // refreshed, and never while a simulation is running.
                return m_baseNode.IsRefFile;
            }
        }

        /// <summary>
        /// The name of the command.
        /// </summary>
        public override string Name
        {
            get 
            {
                switch (m_baseNode.ClassType)
                {
                    case hkClassEnum.hkProject:
                        return "Refresh Behavior";
                    case hkClassEnum.hkFootprintTerrainAsset:
                        return "Refresh Terrain";
                    case hkClassEnum.hkProduct:
                        return "Refresh Character Asset";
                    default:
                        // Types without a friendlier label fall back to their enum name.
                        return "Refresh " + m_baseNode.ClassType.ToString();
                }
            }
        }

        /// <summary>
        /// The tooltip to use.
        /// </summary>
        public string ToolTip
        {
            get { return Name + " from disk."; }
        }

        #region - hkIResourceCommand -
        /// <summary>
        /// Execute the command.
        /// </summary>
        public override void Execute()
        {
            // Checks again for simulation when run, since the state may have changed after the
            // menu was built.
            if (m_baseNode == null || m_baseNode.ParentFile.RefCount < 1 || hkDataStore.IsSimulating)
            {
                return;
            }
            // Loading work produced during the refresh is queued until this scope is disposed.
            using(new hkDataStore.QueueLoadingTasks(true))
            {
                hkDataStore.RefreshFile(m_baseNode.ParentFile.QuickDeref(0).LongFilename, true, true);
            }
        }
        #endregion
    }
}
