/*
 * Non-undoable command, enabled while a project is loaded, that only broadcasts a FindNextItem
 * message; the handlers of that message select the next match.
 */
namespace LanroRen
{
	[hkToolTip("Selects the next item that matches the text in the search box.")]
	[hkNonUndoableCommand]
	public class hkFindNextCommand : hkCommand
	{
		public hkFindNextCommand()
		{
		}

		public bool Enabled
		{
			get
			{
				return (hkDataStore.ProjectLoaded);
			}
		}

		public string Name { get { return "Find Next"; } }

		public void Execute()
		{
			hkMessagePump.Send(this, "FindNextItem");
		}
	}
}
