using LanroRen;

namespace LanroRen
{
    /// <summary>
    /// Base class for commands that act on a modifier generator.
    /// </summary>
    public abstract class hkModifierGeneratorCommand : hkBaseNodeCommand
    {
        /// <summary>
        /// Null when the wrapped node is not a modifier generator, which also disables the command.
        /// </summary>
        protected hkModifierGenerator ModifierGenerator
        {
            get { return m_baseNode as hkModifierGenerator; }
        }

        public override bool Enabled
        {
            get { return ModifierGenerator != null; }
        }

        public hkModifierGeneratorCommand(hkModifierGenerator modifierGenerator)
            : base(modifierGenerator)
        {
        }
    }
}
