/*
 * Offers a menu command for a transition node: the user picks a custom transition effect, which
 * goes into child slot 0 of the transition's TransitionEffect. The data store is told of the
 * change only when something was assigned.
 */
namespace LanroRen
{
    [hkToolTip("Assigns the transition effect of the selected transition.")]
    public class hkAssignTransitionEffectCommand : hkBaseNodeCommand
    {
        public hkAssignTransitionEffectCommand(hkTransition transition)
            : base (transition)
        {
        }

        #region hkRightClickMenu.IMenuCommand implementation
        public override bool Enabled
        {
            get
            {
                // Menus check the node's ClassType tag, while Execute tests the actual type with a
                // cast; both must agree for the command to act.
                return (m_baseNode != null) && (m_baseNode.ClassType == hkClassEnum.Transition);
            }
        }

        public override string Name
        {
            get
            {
                return "Assign Transition Effect...";
            }
        }

        public override void Execute()
        {
            // Guards direct calls that skip Enabled, so a non-transition node returns without
            // effect.
            if (m_baseNode as hkTransition == null)
            {
                return;
            }
            

            // Same selection flow as the condition command, but for the transition effect slot;
            // nothing is signalled if the user makes no assignment.
            if (hkSelectObjectsForm.PickAndAssignSingleChild("Transition", m_baseNode, "Transition Effect", (m_baseNode as hkTransition).TransitionEffect, 0, hkClassEnum.CustomTransitionEffect, typeof(hkCustomTransitionEffect), false))
            {
                hkDataStore.DataChanged(m_baseNode, "Transition");
            }
        }
        #endregion hkRightClickMenu.IMenuCommand implementation
    }
}
