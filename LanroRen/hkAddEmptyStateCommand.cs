/*
 * Adds a state with no child to the command's state machine at the origin. It then selects the
 * state machine and, unless SelectChild turned this off, the new state, and reports the added
 * nodes to the data store.
 */
using System.Drawing;

namespace LanroRen
{
    [hkUndoDescriptionAttribute("Add Empty State")]
    [hkToolTip("Creates an empty state.")]
    public class hkAddEmptyStateCommand : hkStateMachineCommand
    {
        /// <summary>
        /// Defaults to true and is changed only through the write-only SelectChild property, which
        /// must be set before Execute to take effect.
        /// </summary>
        private bool m_selectChild = true;

        public hkAddEmptyStateCommand(hkStateMachine stateMachine)
            : base(stateMachine)
        {
        }

        #region hkRightClickMenu.IMenuCommand 
        public override string Name
        {
            get
            {
                return "Empty State";
            }
        }

        public override bool RequiresRebuild
        {
            get
            {
                return false;
            }
        }

        public override void Execute()
        {
            if (StateMachine == null)
            {
                return;
            }
            
            // Create a new state on this state machine
            hkState state = StateMachine.AddState(null, Point.Empty);

            if (state != null)
            {
                // select the state machine
                hkDataStore.Selection.SelectExistingObjectOrParent(StateMachine, true);

                // optionally select the new child
                if (m_selectChild)
                {
                    hkDataStore.Selection.SelectChild(state);
                }
                // Unlike the file-based add commands, this passes false and no file.
                hkDataStore.FixGraphOnNewNodesAdded(false, null);
            }
        }

        public bool SelectChild
        {
            set { m_selectChild = value; }
        }
        #endregion hkRightClickMenu.IMenuCommand
        
    }
}
