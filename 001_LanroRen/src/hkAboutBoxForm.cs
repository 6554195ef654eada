using System.Reflection;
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
            Assembly assembly = typeof(hkAboutBoxForm).Assembly;
            AssemblyProductAttribute product = (AssemblyProductAttribute)assembly.GetCustomAttribute(typeof(AssemblyProductAttribute));
            AddLabel("m_productLabel", product != null ? product.Product : assembly.GetName().Name);
            AddLabel("m_versionLabel", "Version " + assembly.GetName().Version);
            AcceptButton = CancelButton = AddButton("m_okButton", "OK", DialogResult.OK);
        }
    }
}
