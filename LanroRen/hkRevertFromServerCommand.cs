/*
 * Source-control command that reverts one or more files and is enabled when any of them is opened
 * for edit. By default it first asks to refresh the files. After a successful revert, it reloads
 * the files by long filename and broadcasts a source-control refresh.
 */
using System.Collections.Generic;

namespace LanroRen
{
	[hkToolTip("Revert changes to the file.")]
	[hkNonUndoableCommand(true)]
	public class hkRevertFromServerCommand : hkSourceControlCommand
	{
		public hkRevertFromServerCommand(hkRefFile refFile)
			: base(refFile)
		{
			PromptForRefresh = true;
		}

		public hkRevertFromServerCommand(List<hkRefFile> refFiles)
			: base(refFiles)
		{
			PromptForRefresh = true;
		}

		public override bool Enabled
		{
			get
			{
				foreach (hkRefFile refFile in m_refFiles)
				{
					if (refFile.SourceControlData.OpenedForEdit)
					{
						return true;
					}
				}
				return false;
			}
		}

		public override string Name { get { return "Revert"; } }

		public bool PromptForRefresh { get; set; }

		public override void Execute()
		{
			if (m_refFiles == null || m_refFiles.Count < 1)
			{
				return;
			}

			// Declining the refresh prompt cancels the revert before any source-control call is
			// made.
			if (PromptForRefresh && !hkDataStore.PromptForFileRefresh(m_refFiles, true))
			{
				return;
			}

			OperationSuccessful = hkSourceControlSystem.GetSourceControlSystem().RevertFile(m_refFiles);
			if (OperationSuccessful)
			{
				string[] filenames = new string[m_refFiles.Count];
				for (int i = 0; i < m_refFiles.Count; ++i)
				{
					filenames[i] = m_refFiles[i].LongFilename;
				}
				hkDataStore.RefreshFiles(filenames, false);
				hkMessagePump.Send(null, "RefreshSourceControl");
			}
		}
	}
}
