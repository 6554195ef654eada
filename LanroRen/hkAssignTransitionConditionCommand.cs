/*
 * Lets the user pick a custom condition for the selected transition, and reports a data change
 * only when the pick call returns true.
 */
namespace LanroRen
{
    [hkToolTip("Assigns the transition condition of the selected transition.")]
    public class hkAssignTransitionConditionCommand : hkBaseNodeCommand
    {
        public hkAssignTransitionConditionCommand(hkTransition transition)
            : base(transition)
        {
        }

        #region hkRightClickMenu.IMenuCommand implementation
        public override bool Enabled
        {
            get
            {
                // Enabled tests ClassType, while Execute tests an as-cast to hkTransition.
                return (m_baseNode != null) && (m_baseNode.ClassType == hkClassEnum.Transition);
            }
        }

        public override string Name
        {
            get
            {
                return "Assign Condition...";
            }
        }

        public override void Execute()
        {
            if (m_baseNode as hkTransition == null)
            {
                return;
            }
            
            // The call receives the transition's current Condition and the CustomCondition class.
            // A false result raises no DataChanged.
            if (hkSelectObjectsForm.PickAndAssignSingleChild("Transition", m_baseNode, "Custom Condition", (m_baseNode as hkTransition).Condition, 0, hkClassEnum.CustomCondition, typeof(hkCustomCondition), false))
            {   
                hkDataStore.DataChanged(m_baseNode, "Transition");
            }
        }
        #endregion hkRightClickMenu.IMenuCommand implementation
    }
}
