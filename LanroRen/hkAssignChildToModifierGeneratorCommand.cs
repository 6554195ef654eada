/*
 * Lets the user pick the child generator of a modifier generator in a dialog. It reports a data
 * change only when the dialog reports that a child was assigned.
 */
using System.Windows.Forms;
using LanroRen;

namespace LanroRen
{
    [hkToolTip("Assigns the child generator of a selected modifier generator.")]
    public class hkAssignChildToModifierGeneratorCommand : hkModifierGeneratorCommand
    {
        public hkAssignChildToModifierGeneratorCommand(hkModifierGenerator modifierGenerator)
            : base(modifierGenerator)
        {
        }

        public override string Name
        {
            get { return "Assign Child..."; }
        }

        public override void Execute()
        {
            // A command made without a modifier generator does nothing, so no dialog is shown.
            if (ModifierGenerator == null)
            {
                return;
            }

            // ChildNode is reported as changed only when the pick dialog reports that a child was
            // assigned.
            if (hkSelectObjectsForm.PickAndAssignSingleChild("ModifierGenerator", ModifierGenerator, "Child Generator",
                    ModifierGenerator.ChildNode, 0, hkClassEnum.hkGenerator, typeof(hkClip), false))
            {
                hkDataStore.DataChanged(ModifierGenerator, "ChildNode");
            }
        }
    }
}
