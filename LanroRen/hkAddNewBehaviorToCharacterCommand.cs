/*
 * Creates a new behavior for the character the command was built with and makes it that
 * character's active behavior. The command is enabled only while a project is loaded and a
 * character is present.
 */
using System.Windows.Forms;

namespace LanroRen
{
	[hkToolTip("Creates a new behavior and assigns it as the active behavior of the current character.")]
	public class hkAddNewBehaviorToCharacterCommand : hkCharacterCommand
	{
		public hkAddNewBehaviorToCharacterCommand(hkCharacter character)
			: base(character)
		{
		}

		public override bool Enabled
		{
			get
			{
				return (hkDataStore.ProjectLoaded && Character != null);
			}
		}

		public override string Name { get { return "New Behavior..."; } }

		public override void Execute()
		{
			if (Character == null)
			{
				return;
			}

			Character.AddNewBehaviorToCharacter(true);
		}
	}
}
