/*
 * Non-undoable, always-enabled command that shows the simulation regression test dialog modally
 * and disposes it once it closes.
 */
namespace LanroRen
{
	[hkToolTip("Opens a dialog that allows you to add a simulation regression test.")]
	[hkNonUndoableCommand()]
	public class hkAddSimulationRegressionTestCommand : hkCommand
	{
		public hkAddSimulationRegressionTestCommand()
		{
		}

		public bool Enabled
		{
			get
			{
				return (true);
			}
		}

		public string Name { get { return "Add Simulation Regression Test"; } }

		public void Execute()
		{
			hkAddSimulationRegressionTestForm form = new hkAddSimulationRegressionTestForm();
			form.ShowDialog();
			// A form shown with ShowDialog is not disposed when it closes, so it is disposed here.
			form.Dispose();
		}
	}
}
