/*
 * Assigns a modifier generator's child modifier through the shared single-child picker dialog. The
 * picker is given the generator, its current child-modifier ref, a selection category and the
 * custom modifier type.
 */
using System.Windows.Forms;
using CommonDialogs;
using LanroRen;

namespace LanroRen
{
    [hkToolTip("Assigns the child modifier of a selected modifier generator.")]
    public class hkAssignModifierToModifierGeneratorCommand : hkModifierGeneratorCommand
    {
        public hkAssignModifierToModifierGeneratorCommand(hkModifierGenerator modifierGenerator)
            : base(modifierGenerator)
        {
        }

        public override string Name
        {
            get { return "Assign Modifier..."; }
        }

        public override void Execute()
        {
            if (ModifierGenerator == null)
            {
                return;
            }

            if (hkSelectObjectsForm.PickAndAssignSingleChild("ModifierGenerator", ModifierGenerator, "Child Modifier",
                    ModifierGenerator.ChildModifier, 0, hkClassEnum.ModifierGeneratorChildModifierSelection, typeof(hkCustomModifier), false))
            {
                // Reached only when the picker returns true, so a false result sends no
                // ChildModifier change notification.
                hkDataStore.DataChanged(ModifierGenerator, "ChildModifier");
            }
        }
    }
}
