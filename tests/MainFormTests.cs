using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace LanroRen.Tests
{
    public class MainFormTests
    {
        [Fact]
        public void MainWindowOpensWithItsSevenMenus()
        {
            using (hkMainForm form = new hkMainForm())
            {
                form.Show();
                string[] menus = form.MainMenuStrip.Items.Cast<ToolStripItem>().Select(i => i.Text).ToArray();
                Assert.Equal(new[] { "File", "Edit", "Modify", "Layout", "Tools", "Network", "Help" }, menus);
            }
        }
    }
}
