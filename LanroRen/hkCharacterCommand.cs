namespace LanroRen
{
    //base class for all commands that receive a character
    public abstract class hkCharacterCommand : hkBaseNodeCommand
    {
        //used by all derived classes
        protected hkCharacter Character
        {
            get
            {
                // Null when the node is not an hkCharacter, and then Enabled is false.
                return m_baseNode as hkCharacter;
            }
        }

        #region hkRightClickMenu.IMenuCommand implementation

        public override bool Enabled
        {
            get
            {
                return Character != null;
            }
        }

        public hkCharacterCommand(hkCharacter character) : base(character)
        {
        }
        #endregion hkRightClickMenu.IMenuCommand implementation
    }
}
