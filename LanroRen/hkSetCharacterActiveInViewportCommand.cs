/*
 * Activates or deactivates a character in the viewport according to the flag given at
 * construction. The same flag chooses the menu name.
 */
namespace LanroRen
{
    [hkToolTip("Sets the selected character as Active or Inactive in the viewport.")]
    public class hkSetCharacterActiveInViewportCommand : hkCharacterCommand
    {
        /// <summary>
        /// True requests activation, false requests deactivation.
        /// </summary>
        private bool m_newActiveValue;

        public hkSetCharacterActiveInViewportCommand(hkCharacter character, bool newActiveValue) : base(character) 
        {
            m_newActiveValue = newActiveValue;
        }

        public override string Name
        {
            get 
            { 
                if (m_newActiveValue) { return "Activate in Viewport"; }
                else { return "Deactivate in Viewport"; }
            }
        }

        public override void Execute()
        {
            if (Character == null)
            {
                return;
            }

            // If the character already has the requested state, Execute returns without calling
            // Activate or Deactivate.
            if (Character.IsActive() == m_newActiveValue)
            {
                // Nothing need be done
                return;
            }
            else if (!m_newActiveValue)
            {
                Character.Deactivate();
            }
            else
            {
                Character.Activate();
            }
        }
    }
}
