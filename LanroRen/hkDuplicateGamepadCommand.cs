/*
 * Duplicates a gamepad configuration by creating a new gamepad object in the source's first parent
 * file and calling CopyFrom with the source.
 */
namespace LanroRen
{
    public class hkDuplicateGamepadCommand : hkBaseNodeCommand
    {
        public hkDuplicateGamepadCommand(hkGamepadConfig gamepadConfig)
            : base(gamepadConfig)
        {
        }

        #region hkIMenuCommand

        public override string Name
        {
            get { return "Duplicate Gamepad"; }
        }

        public override bool Enabled
        {
            // Enabled tests ClassType, while Execute tests an as-cast to hkGamepadConfig.
            get { return m_baseNode != null && m_baseNode.ClassType == hkClassEnum.GamepadConfig; }
        }

        public override void Execute()
        {
            hkGamepadConfig gamepadConfig = m_baseNode as hkGamepadConfig;
            if (gamepadConfig == null)
            {
                return;
            }

            hkRefFile file = m_baseNode.ParentFile.QuickDeref(0);
            if (file == null)
            {
                return;
            }

            // create a new game pad object
            hkGamepadConfig newGamepad = hkDataStore.CreateObject(typeof(hkGamepadConfig), file, (int)hkPositionedBaseNode.Size.TINY) as hkGamepadConfig;

            if (newGamepad != null)
            {
                newGamepad.CopyFrom(gamepadConfig);
            }
        }

        #endregion
    }
}
