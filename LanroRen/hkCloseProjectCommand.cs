/*
 * Non-undoable command that closes the loaded project. When built with askForSaveIfRequired set,
 * it first offers to save changes.
 */
namespace LanroRen
{
	[hkToolTip("Closes the current project.")]
	[hkNonUndoableCommand]
	public class hkCloseProjectCommand : hkCommand
	{
		private bool m_askForSaveIfRequired;
		public hkCloseProjectCommand(bool askForSaveIfRequired)
		{
			m_askForSaveIfRequired = askForSaveIfRequired;
		}

		public bool Enabled
		{
			get
			{
				return (hkDataStore.ProjectLoaded);
			}
		}

		public string Name { get { return "Close Project"; } }

		public void Execute()
		{
			if (m_askForSaveIfRequired)
			{
				// A false result from the save dialog aborts the close and leaves the project
				// open.
				if (!hkSaveChangesForm.DoSaveChangesForm())
				{
					return;
				}
			}
			hkDataStore.CloseProject();
		}
	}
}
