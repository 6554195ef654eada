using Havok;
using LanroRen;

namespace VdbLib
{
    /// <summary>
    /// Keeps at most one character of each template shown: when a character is shown, the other
    /// shown characters of its template are hidden.
    /// </summary>
    public class hkVdbCharacterVisibilityHandler
    {
        public hkVdbCharacterVisibilityHandler(hbtVdbClient vdbClient, hbtBehaviorClient behaviorClient, hkVdbPluginHandler pluginHandler, hkVdbFrontEnd frontEnd)
        {
            behaviorClient.OnCharacterShown += OnCharacterShown;
        }

        private void OnCharacterShown(hbtBehaviorClient client, ulong characterId, string characterName)
        {
            string templateName = client.getCharacterStateById(characterId).m_templateName;
            for (int i = 0; i < client.getNumCharacters(); i++)
            {
                hkbClientCharacterState other = client.getCharacterStateByIndex(i);
                if (other.m_characterId != characterId && other.m_visible && other.m_templateName == templateName)
                {
                    client.hideCharacter(other.m_characterId);
                }
            }
        }
    }
}
