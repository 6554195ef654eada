/*
 * Lets the user choose a behavior graph and attaches a new behavior file reference to the selected
 * blend, layer generator or childless state. Execute needs the node's first parent file. It then
 * asks for the reference through hkSelectObjectsForm, adds the result as a child generator,
 * selects it and reports the new nodes to the data store. A null reference from the form leaves
 * everything unchanged.
 */
namespace LanroRen
{
    // Create a new behavior file reference as a child of a selected clip generator
    [hkToolTip("Creates a new behavior file reference as a child of a selected blend or empty state.")]
    public class hkAddBehaviorFileReferenceCommand : hkBaseNodeCommand
    {
        public hkAddBehaviorFileReferenceCommand(hkBaseNode baseNode)
            : base(baseNode)
        {
        }

        #region hkRightClickMenu.ICommand implementation

        public override bool Enabled
        {
            get
            {
                if (m_baseNode == null)
                {
                    return false;
                }
                if (m_baseNode.ClassType == hkClassEnum.Blend)
                {
                    return true;
                }
                if (m_baseNode.ClassType == hkClassEnum.LayerGenerator)
                {
                    return true;
                }
                if (m_baseNode.ClassType == hkClassEnum.State)
                {
                    // A state qualifies only when its child reference count is zero, so a state
                    // that already has a child disables the command.
                    if ((m_baseNode as hkState).ChildNode.RefCount == 0)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public override string Name
        {
            get
            {
                return "Add Behavior File Reference...";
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
            //check arguments
            if (m_baseNode == null)
            {
                return;
            }

            // Execute checks only the node type; the childless-state condition is tested in
            // Enabled alone.
            if (m_baseNode.ClassType != hkClassEnum.Blend && m_baseNode.ClassType != hkClassEnum.LayerGenerator && m_baseNode.ClassType != hkClassEnum.State)
            {
                return;
            }

            //Find a place to put the new child
            hkRefFile file = m_baseNode.ParentFile.QuickDeref(0);
            if (file == null)
            {
                return;
            }

            //Let the user specify a graph
            hkBehaviorFileReference refFile = hkSelectObjectsForm.CreateUserChosenBehaviorFileReference(typeof(hkBehaviorFileReference), file, null);

            if (refFile != null)
            {
                (m_baseNode as hkIHasGeneratorChildren).AddNewChildGenerator(refFile);
                hkDataStore.Selection.SelectChild(refFile);
                // The first argument is true here. The modifier-generator command computes it as
                // cleanupSweepRequired instead, and the empty-state command passes false with no
                // file.
                hkDataStore.FixGraphOnNewNodesAdded(true, file);
            }
        }
        #endregion hkRightClickMenu.ICommand implementation
    }
}
