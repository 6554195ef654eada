/*
 * Lets the user create a modifier generator of a chosen kind and places it as the child of an
 * empty state. Execute needs the state's first parent file and a state machine as the state's
 * first parent node. It gets the generator from hkSelectObjectsForm, adds it, selects it (and its
 * custom modifier, if there is one), and reports the new nodes to the data store with a flag
 * computed before the add.
 */
using System.Collections.Generic;

namespace LanroRen
{
    [hkUndoDescriptionAttribute("Add Modifier Generator to State...")]
    [hkToolTip("Adds a new modifier generator as the child of the selected empty state.")]
    public class hkAddModifierGeneratorToStateCommand : hkStateCommand
    {
        public hkAddModifierGeneratorToStateCommand(hkState state)
            : base(state)
        {
        }

        #region hkRightClickMenu.IMenuCommand implementation
        public override string Name
        {
            get
            {
                return "Modifier Generator...";
            }
        }

        public override bool Enabled
        {
            get
            {
                return (State != null && State.ChildNode.RefCount == 0); /* the state must be empty */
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
            if (State == null)
            {
                return;
            }

            hkRefFile file = State.ParentFile.QuickDeref(0);
            if (file == null)
            {
                return;
            }

            // The state machine is used only as a check: if the state's first parent is not a
            // state machine, the command does nothing.
            hkStateMachine stateMachine = State.ParentNodes.QuickDeref(0) as hkStateMachine;
            if (stateMachine == null)
            {
                return;
            }
            
            //Let the user select a type of modifier generator
            hkModifierGenerator newModifierGenerator = hkSelectObjectsForm.CreateUserChosenModifierGenerator(typeof(hkModifierGenerator), file, State, null, null, 0f, 0f);

            // A null generator from the form leaves the state unchanged.
            if (newModifierGenerator != null)
            {
                hkBaseNode childNode = newModifierGenerator.ChildNode.QuickDeref(0);
                // Computed before AddNewChildGenerator, from the generator's first child node. A
                // child with a parent RefCount of 1 gives true, a RefCount of 2 or more gives
                // false, and no child at all gives false.
                bool cleanupSweepRequired = (childNode != null) && childNode.ParentNodes.RefCount < 2;

                State.AddNewChildGenerator(newModifierGenerator);
                hkDataStore.Selection.SelectChild(newModifierGenerator); // try to select the child

                // If we create a custom modifier, select it as well, so that it's thumbnail appears
                if (newModifierGenerator.ChildModifier.QuickDeref(0) as hkCustomModifier != null)
                {
                    hkDataStore.Selection.SelectChild(newModifierGenerator.ChildModifier.QuickDeref(0) as hkCustomModifier);
                }

                // The flag computed before the add decides the first argument, together with the
                // state's file.
                hkDataStore.FixGraphOnNewNodesAdded(cleanupSweepRequired, file);
            }
        }
        #endregion hkRightClickMenu.IMenuCommand implementation
    }
}
