/*
 * Creates a new variable of a chosen type in the file that owns a state machine, then names it,
 * selects it and rebuilds it. The type is fixed when the command is constructed. Name shows that
 * type's description as the menu text. Execute wraps the object creation, naming, selection and
 * rebuild between hkDataStore.RebuildStarted and hkDataStore.RebuildEnded.
 */
namespace LanroRen
{
    /// <summary>
    /// Adds a variable of the given type to the file that holds the state machine.
    /// </summary>
    [hkToolTip("Creates a variable of the displayed type.")]
    [hkUndoDescription("Add Variable")]
    public class hkAddVariableCommand : hkStateMachineCommand
    {
        /// <summary>
        /// The type is fixed at construction. Name and the naming switch in Execute read it, and
        /// the menu factory reads it through VariableType to label the item.
        /// </summary>
        private hkVariableTypeEnum m_variableType;

        public hkVariableTypeEnum VariableType { get { return m_variableType; } }

        public hkAddVariableCommand(hkVariableTypeEnum variableType, hkStateMachine parentStateMachine) :
            base(parentStateMachine)
        {
            m_variableType = variableType;
        }

        public override string Name
        {
           get
            {
                // The label comes from the same description lookup the menu factory uses, so the
                // command name and its menu text match for every type.
                return hkFloatVariable.GetVariableEnumDescription(m_variableType);
            }
        }

        /// <summary>
        /// This is false because Execute runs its own RebuildStarted/RebuildEnded pair and rebuilds
        /// only the new variable.
        /// </summary>
        public override bool RequiresRebuild
        {
            get { return false; }
        }

        public override void Execute()
        {
            // Both null checks come before RebuildStarted, so an early return never leaves a
            // rebuild open without its matching RebuildEnded.
            if (StateMachine == null)
            {
                return;
            }

            // Get the parent file of the state machine
            hkRefFile file = StateMachine.ParentFile.QuickDeref(0);

            if (file == null)
            {
                return;
            }

            hkDataStore.RebuildStarted();

            
            // Every variable is created as a float variable with its type set afterwards.
            hkFloatVariable variable = (hkFloatVariable)hkDataStore.CreateObject(typeof(hkFloatVariable), file, (int)hkPositionedBaseNode.Size.TINY);
            // The type is set right after creation, before the object is named, selected or
            // rebuilt.
            variable.VariableType = m_variableType;

            // Each case gives a per-type base name. ForceUniqueObjectName makes it unique within
            // the file among hkFloatVariable objects, so adding a second Int8 variable does not
            // produce a plain repeat of the first one's name. A type with no case here keeps
            // whatever name CreateObject gave it.
            switch (m_variableType)
            {
                case hkVariableTypeEnum.Int32:
                    {
                        variable.Name = hkDataStore.ForceUniqueObjectName(variable, file, typeof(hkFloatVariable), "Int32Variable", false);
                        break;
                    }
                case hkVariableTypeEnum.Int16:
                    {
                        variable.Name = hkDataStore.ForceUniqueObjectName(variable, file, typeof(hkFloatVariable), "Int16Variable", false);
                        break;
                    }
                case hkVariableTypeEnum.Int8:
                    {
                        variable.Name = hkDataStore.ForceUniqueObjectName(variable, file, typeof(hkFloatVariable), "Int8Variable", false);
                        break;
                    }
                case hkVariableTypeEnum.Real:
                    {
                        variable.Name = hkDataStore.ForceUniqueObjectName(variable, file, typeof(hkFloatVariable), "FloatVariable", false);
                        break;
                    }
                case hkVariableTypeEnum.Boolean:
                    {
                        variable.Name = hkDataStore.ForceUniqueObjectName(variable, file, typeof(hkFloatVariable), "BoolVariable", false);
                        break;
                    }
                case hkVariableTypeEnum.ObjectPointer:
                    {
                        variable.Name = hkDataStore.ForceUniqueObjectName(variable, file, typeof(hkFloatVariable), "ObjectPointerVariable", false);
                        break;
                    }
                 case hkVariableTypeEnum.Quaternion:
                    {
                        variable.Name = hkDataStore.ForceUniqueObjectName(variable, file, typeof(hkFloatVariable), "QuaternionVariable", false);
                        break;
                    }
                 case hkVariableTypeEnum.Vector4:
                    {
                        variable.Name = hkDataStore.ForceUniqueObjectName(variable, file, typeof(hkFloatVariable), "Vector4Variable", false);
                        break;
                    }
            }

            // The state machine, or an existing parent of it, is selected first, and the new
            // variable is then selected as its child, so the parent is in place before the child
            // is added.
            hkDataStore.Selection.SelectExistingObjectOrParent(StateMachine, true);
            hkDataStore.Selection.SelectChild(variable);

            // Only the new node is rebuilt. It is recorded in CompletedNodes before RebuildEnded
            // closes the batch.
            variable.RebuildNew();
            hkDataStore.CompletedNodes[variable] = variable;

            hkDataStore.RebuildEnded();
        }
    }
}
