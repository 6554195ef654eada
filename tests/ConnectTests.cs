using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Havok;
using Xunit;

namespace LanroRen.Tests
{
    /// <summary>
    /// The connect dialog on a front end made without WPF (TestFrontEnd), its connection callbacks
    /// wired to the front end's connection handler as the main window wires them.
    /// </summary>
    public class ConnectTests : DataStoreSettings
    {
        private const string k_history = "ConnectDialog.ConnectionHistory";
        private TestFrontEnd m_frontEnd;
        private ConnectDialog m_dialog;

        static ConnectTests()
        {
            // Mono fails the first compile of the Connect button's handler: it names the script
            // handler, whose WPF fields can't load. Compiled again, it fails only if that line runs
            // (Cancel while connecting), which these tests don't reach.
            try
            {
                typeof(ConnectDialog).GetMethod("connectButton_Click", BindingFlags.Instance | BindingFlags.NonPublic).MethodHandle.GetFunctionPointer();
            }
            catch (TypeLoadException)
            {
            }
        }

        public ConnectTests()
        {
            hkDataStore.Config.SetAttributes(k_history, new Attribute[] { new hkMachineAttrib() });
        }

        public override void Dispose()
        {
            m_dialog.Dispose();
            m_frontEnd.Dispose();
            base.Dispose();
        }

        private void Open()
        {
            m_frontEnd = new TestFrontEnd();
            hkVdbFrontEnd fe = m_frontEnd.FrontEnd;
            m_dialog = new ConnectDialog(fe.VdbClient, fe.BehaviorClient, fe);
            m_dialog.ConnectingCallback = fe.ConnectionHandler.ConnectToRemoteSimulation;
            m_dialog.DisconnectingCallback = fe.ConnectionHandler.DisconnectRemoteSimulation;
            m_dialog.Show();
        }

        private Control Find(string name)
        {
            return m_dialog.Controls.Find(name, true)[0];
        }

        private void Connect(string address)
        {
            Find("remoteMachineComboBox").Text = address;
            ((Button)Find("connectButton")).PerformClick();
        }

        [Theory]
        [InlineData("localhost", "The machine name and port should be of the form \"name:port\".")]
        [InlineData("localhost:first", "The port must be an integer.")]
        [InlineData("local;host:25001", "The machine name and port cannot contain a semicolon.")]
        public void MalformedAddressIsRefused(string address, string message)
        {
            Open();
            bool called = false;
            m_dialog.ConnectingCallback = (host, port) => called = true;

            Assert.Equal(message, UiTest.AnswerMessageBox(() => Connect(address), "OK"));
            Assert.False(called);
            Assert.Null(hkDataStore.Config.GetValue(k_history));
            Assert.Equal("Not connected", Find("statusLabel").Text);
        }

        [Fact]
        public void AddressUsedGoesFirstInTheHistoryAndAConnectNobodyAnswersEndsNotConnected()
        {
            hbtSimulatedGame gone = new hbtSimulatedGame();
            string free = "localhost:" + gone.listen(0);
            gone.close();
            hkDataStore.Config.SetValue(k_history, "a:1;" + free + ";b:2");
            Open();
            ComboBox machines = (ComboBox)Find("remoteMachineComboBox");
            Assert.Equal("a:1", machines.Text);
            Assert.Equal(3, machines.Items.Count);

            string message = UiTest.AnswerMessageBox(() =>
            {
                Connect(free);
                UiTest.WaitFor(() => Find("statusLabel").Text == "Not connected");
            }, "OK");

            Assert.StartsWith("Failed to connect", message);
            Assert.Equal(free + ";a:1;b:2", hkDataStore.Config.GetValue(k_history));
            Assert.Equal(free, machines.Text);
            Assert.Equal("Connect", Find("connectButton").Text);
            Assert.False(Application.UseWaitCursor);
        }

        [Fact]
        public void GameConnectedListsItsCharactersAndTheShownOneFollowsTheCurrentCharacter()
        {
            hkCharacter hero = new hkCharacter();
            hkDataStore.Characters.ChildFiles.AddRef(new hkRefFile(Path.Combine("Characters", "Hero.hkc"), hero).RefEntryPoint);
            using (TestGame game = new TestGame())
            {
                ulong villain = game.AddCharacter("Villain", -5);
                int port = game.Game.listen(0);
                Open();
                DataGridView grid = (DataGridView)Find("characterGrid");

                Connect("localhost:" + port);
                UiTest.WaitFor(() => grid.Rows.Count == 2);
                Assert.Equal("Connected to remote server", Find("statusLabel").Text);
                Assert.Equal(new object[] { "Hero5", "Villain-5" }, grid.Rows.Cast<DataGridViewRow>().Select(row => row.Cells[0].Value));

                grid[1, 0].Value = true;
                grid[1, 1].Value = true;
                Assert.Same(hero, hkDataStore.CurrentCharacter);
                Assert.Equal(game.Hero, hero.DebugId);
                ComboBox debugged = (ComboBox)Find("m_debugCharacterComboBox");
                Assert.Equal("Villain", debugged.Text);

                m_dialog.CurrentCharacterChanged(game.Hero);
                Assert.Equal("Hero", debugged.Text);
                Assert.Equal(game.Hero, m_frontEnd.FrontEnd.SelectedCharacterId);

                ((Button)Find("connectButton")).PerformClick();
                Assert.Equal("Not connected", Find("statusLabel").Text);
                Assert.Equal(0, grid.Rows.Count);
                Assert.Equal(hkVdbConnectionHandler.ConnectionType.NO_CONNECTION, m_frontEnd.FrontEnd.GetConnectionType());
            }
        }
    }
}
