/*
 * Non-undoable, always-enabled command that passes the tutorial videos address to Process.Start,
 * which lets the shell open it in the default browser.
 */
using System.Diagnostics;
using System.Windows.Forms;

namespace LanroRen
{
	/// <summary>
	/// Show the tutorial videos in the default browser.
	/// </summary>
	[hkToolTip("Displays the Havok Animation Tool tutorial videos in the default browser.")]
	[hkNonUndoableCommand()]
	public class hkDisplayTutorialVideosCommand : hkCommand
	{
		const string k_tutorialVideosUrl = "http://www.tutorials.example/behavior-tutorials";

		public hkDisplayTutorialVideosCommand()
		{
		}

		public bool Enabled
		{
			get
			{
				return (true);
			}
		}

		public string Name { get { return "Tutorial Videos..."; } }

		public void Execute()
		{
			Process.Start(k_tutorialVideosUrl);
		}
	}
}
