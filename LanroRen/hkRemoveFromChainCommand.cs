using LanroRen;

namespace LanroRen
{
    /// <summary>
    /// Takes a modifier generator out of the chain under its parent: its child generator takes
    /// its place there, and the modifier generator is deleted once it has no use left.
    /// </summary>
    [hkToolTip("Replaces the modifier generator by its child generator under its parent, removing its modifier from the chain.")]
    public class hkRemoveFromChainCommand : hkModifierGeneratorCommand
    {
        private hkBaseNode m_parentNode;

        public hkRemoveFromChainCommand(hkModifierGenerator modifierGenerator, hkBaseNode parentNode)
            : base(modifierGenerator)
        {
            m_parentNode = parentNode;
        }

        public override string Name
        {
            get { return "Remove From Chain"; }
        }

        /// <summary>
        /// Enabled when the parent uses the modifier generator and it has a child generator.
        /// </summary>
        public override bool Enabled
        {
            get { return hkRefUtils.FindUse(m_parentNode, ModifierGenerator) != null && ModifierGenerator.ChildNode.RefCount > 0; }
        }

        public override bool RequiresRebuild
        {
            get { return false; }
        }

        public override void Execute()
        {
            if (!Enabled)
            {
                return;
            }

            hkBaseNode child = ModifierGenerator.ChildNode.QuickDeref(0);
            hkRefUtils.ReplaceUse(m_parentNode, ModifierGenerator, child);
            if (ModifierGenerator.ParentNodes.RefCount == 0)
            {
                hkDataStore.DeleteObject(ModifierGenerator);
            }
            hkDataStore.Selection.SelectExistingObjectOrParent(m_parentNode, true);
            hkDataStore.Selection.SelectChild(child);
        }
    }
}
