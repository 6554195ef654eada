/*
 * Opens the main window and checks three things: its menu bar, that log entries appear in its log
 * pane, and that an "Exit" message sent through hkMessagePump closes it.
 */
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

        [Fact]
        public void LogPaneShowsEntriesAsTheyCome()
        {
            using (hkMainForm form = new hkMainForm())
            {
                form.Show();
                hkDataStore.Log.AddWarning("Test entry");
                // The pane is found by name among nested controls, and the entry appears with a
                // "Warning: " prefix.
                ListBox pane = (ListBox)form.Controls.Find("m_logPane", true)[0];
                Assert.Contains("Warning: Test entry", pane.Items.Cast<string>());
            }
        }

        [Fact]
        public void ExitMessageClosesTheMainWindow()
        {
            // There is no using block here, because the Exit message is expected to dispose the
            // form itself.
            hkMainForm form = new hkMainForm();
            form.Show();
            hkMessagePump.Send(null, "Exit");
            Assert.True(form.IsDisposed);
        }
    }
}
