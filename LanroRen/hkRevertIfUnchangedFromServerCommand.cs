/*
 * Source-control command that reverts files only if they are unchanged. It is enabled when any
 * file is opened for edit and broadcasts a source-control refresh on success. Unlike the plain
 * revert, it neither prompts nor reloads files.
 */
using System.Collections.Generic;

namespace LanroRen
{
	public class hkRevertIfUnchangedFromServerCommand : hkSourceControlCommand
	{
		public hkRevertIfUnchangedFromServerCommand(hkRefFile refFile)
			: base(refFile)
		{
		}

		public hkRevertIfUnchangedFromServerCommand(List<hkRefFile> refFiles)
			: base(refFiles)
		{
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

		public override string Name { get { return "Revert If Unchanged"; } }

		public override void Execute()
		{
			if (m_refFiles == null)
			{
				return;
			}

			OperationSuccessful = hkSourceControlSystem.GetSourceControlSystem().RevertFileIfUnchanged(m_refFiles);
			if (OperationSuccessful)
			{
				hkMessagePump.Send(null, "RefreshSourceControl");
			}
		}
	}
}
