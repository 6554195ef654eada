/*
 * Non-undoable command, enabled while a project is loaded, that only broadcasts a FindAllItems
 * message; the handlers of that message do the search.
 */
namespace LanroRen
{
	[hkToolTip("Finds all items that match the text in the search box.")]
	[hkNonUndoableCommand]
	public class hkFindAllCommand : hkCommand
	{
		public hkFindAllCommand()
		{
		}
		public bool Enabled
		{
			get
			{
				return (hkDataStore.ProjectLoaded);
			}
		}

		public string Name { get { return "Find All"; } }

		public void Execute()
		{
			hkMessagePump.Send(this, "FindAllItems");
		}
	}
}
