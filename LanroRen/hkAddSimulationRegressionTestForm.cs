using System.Windows.Forms;

namespace LanroRen
{
    /// <summary>
    /// Names a simulation regression test. The test is recorded from the running simulation,
    /// which only the engine has: with none running (hkDataStore.IsSimulating), OK records
    /// nothing and says so in the log.
    /// </summary>
    public class hkAddSimulationRegressionTestForm : hkDialogForm
    {
        private TextBox m_nameBox;

        public hkAddSimulationRegressionTestForm()
            : base("Add Simulation Regression Test")
        {
            AddLabel("m_nameLabel", "Test name:");
            m_nameBox = AddControl("m_nameBox", new TextBox());
            AddOkCancel();
        }

        protected override bool Accept()
        {
            if (!hkDataStore.IsSimulating)
            {
                hkDataStore.Log.AddWarning("No simulation is running: regression test \"" + m_nameBox.Text + "\" was not recorded.");
            }
            return true;
        }
    }
}
