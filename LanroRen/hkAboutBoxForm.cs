using System.Windows.Forms;

namespace LanroRen
{
    /// <summary>
    /// Shows the program's name and version, as the program's assembly gives them.
    /// </summary>
    public class hkAboutBoxForm : hkDialogForm
    {
        public hkAboutBoxForm()
            : base("About")
        {
            AddLabel("m_productLabel", hkVersionInfo.GetProductName());
            AddLabel("m_versionLabel", "Version " + typeof(hkAboutBoxForm).Assembly.GetName().Version);
            AcceptButton = CancelButton = AddButton("m_okButton", "OK", DialogResult.OK);
        }
    }
}
