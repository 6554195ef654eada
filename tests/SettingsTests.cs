/*
 * Tests the settings store hkDataStoreConfig on two temp XML files, one for the user and one for
 * the machine, along with the message pump and the options dialog that edits exposed settings. A
 * value written through one config object is read back through a second one built on the same
 * files, which shows the value reached disk. The dialog tests run with the data store's own config
 * swapped for one on the temp files. They drive the form from a timer, then reopen the files to
 * see what OK or Cancel stored.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace LanroRen.Tests
{
    public class SettingsTests : SettingsFiles
    {

        [Theory]
        [InlineData(1f / 3f)]
        [InlineData(42)]
        [InlineData(true)]
        [InlineData("a;b <c>")]
        [InlineData(new object[] { new string[] { "Behavior Characters", " x " } })]
        public void ValueReadsBackWithItsTypeBeforeAndAfterReload(object value)
        {
            // The writing config is dropped right after SetValue, so the reloaded one can only see
            // the value if it was written to the file.
            new hkDataStoreConfig(UserFile, MachineFile).SetValue("Test.Value", value);
            hkDataStoreConfig reloaded = new hkDataStoreConfig(UserFile, MachineFile);
            // The type is checked on its own, so a float that came back as some other numeric
            // type, or an array that came back as one string, fails here.
            Assert.Equal(value.GetType(), reloaded.GetValue("Test.Value").GetType());
            Assert.Equal(value, reloaded["Test.Value"]);
        }

        [Fact]
        public void DefaultComesFromItsAttributeUntilAValueIsStored()
        {
            hkDataStoreConfig config = new hkDataStoreConfig(UserFile, MachineFile);
            // The default attribute alone supplies 10; nothing has been stored yet.
            config.SetAttributes("Test.Count", new Attribute[] { new hkDefaultAttrib(10) });
            Assert.Equal(10, (int)config.GetValue("Test.Count"));
            Assert.False(config.ValueExists("Test.Unknown"));
            // For a key with no value and no default, GetValueAsBool returns the fallback it was
            // given, true.
            Assert.True(config.GetValueAsBool("Test.Unknown", true));
            // Reading values and defaults creates no user file; only storing a value does.
            Assert.False(File.Exists(UserFile));
            config.SetValue("Test.Count", 3);
            // A stored 3 takes the place of the default 10.
            Assert.Equal(3, config.GetValue("Test.Count"));
        }

        [Fact]
        public void StorageCallbackShapesTheStoredValue()
        {
            hkDataStoreConfig config = new hkDataStoreConfig(UserFile, MachineFile);
            // The callback gets config, key and value, and what it returns is stored: 1.26 rounded
            // to one decimal is 1.3.
            config.SetAttributes("Camera.FromX", new Attribute[] { new hkCustomStorageCallbackAttrib((c, k, v) => (float)Math.Round((float)v, 1)) });
            config.SetValue("Camera.FromX", 1.26f);
            Assert.Equal(1.3f, config.GetValue("Camera.FromX"));
        }

        [Fact]
        public void MachineKeyIsStoredApartFromUserKeys()
        {
            hkDataStoreConfig config = new hkDataStoreConfig(UserFile, MachineFile);
            // Only the key marked with hkMachineAttrib goes to the machine file; the plain key
            // goes to the user file.
            config.SetAttributes("Test.Machine", new Attribute[] { new hkMachineAttrib() });
            config.SetValue("Test.Machine", "on the machine");
            config.SetValue("Test.User", "for the user");
            Assert.Contains("Test.Machine", File.ReadAllText(MachineFile));
            Assert.DoesNotContain("Test.User", File.ReadAllText(MachineFile));
            Assert.DoesNotContain("Test.Machine", File.ReadAllText(UserFile));

            hkDataStoreConfig reloaded = new hkDataStoreConfig(UserFile, MachineFile);
            // The reloaded config is given the machine attribute again before the key is read
            // back.
            reloaded.SetAttributes("Test.Machine", new Attribute[] { new hkMachineAttrib() });
            Assert.Equal("on the machine", reloaded.GetValue("Test.Machine"));
        }

        [Fact]
        public void MessageReachesEveryReceiverWithItsArguments()
        {
            object sender = new object();
            object[] first = null, second = null;
            hkMessagePump.AddReceiver((s, m, p1, p2, p3) => { if (m == "Test.Both") first = new[] { s, p1, p2, p3 }; return null; });
            hkMessagePump.AddReceiver((s, m, p1, p2, p3) => { if (m == "Test.Both") second = new[] { s, p1, p2, p3 }; return null; });
            // Only two arguments are sent, so the third reaches each receiver as null.
            hkMessagePump.Send(sender, "Test.Both", true, "two");
            Assert.Equal(new[] { sender, true, "two", null }, first);
            // Both registered receivers saw the message, with the same sender and arguments.
            Assert.Equal(first, second);
        }
    }

    /// <summary>
    /// The options dialog, on settings the data store uses while the test runs.
    /// </summary>
    public class OptionsDialogTests : DataStoreSettings
    {
        [Theory]
        [InlineData("2.5", "m_okButton", 2.5f, false)]
        [InlineData("2.5", "m_cancelButton", 1.0f, false)]
        [InlineData("10.5", "m_okButton", 1.0f, true)]
        [InlineData("abc", "m_okButton", 1.0f, true)]
        public void OptionsDialogStoresOnlyAcceptedValuesOnOk(string text, string button, float stored, bool refused)
        {
            // Test.Size is shown to the user, defaults to 1.0 and accepts 0.1 to 10, so 2.5 is
            // accepted while 10.5 and the non-number abc are refused.
            hkDataStore.Config.SetAttributes("Test.Size", new Attribute[] { new hkExposeToUserAttrib(), new hkDefaultAttrib(1.0f), new hkFloatRangeAttrib(0.1f, 10f) });
            int edits = 0;
            // Counts only ConfigEdited messages whose sender is the options form.
            hkMessagePump.AddReceiver((s, m, p1, p2, p3) => { if (m == "ConfigEdited" && s is hkOptionsForm) edits++; return null; });
            bool stayedOpen = false;
            UiTest.Drive<hkOptionsForm>(() => new hkDisplayOptionsFormCommand().Execute(), form =>
            {
                form.Controls.Find("Test.Size", true)[0].Text = text;
                UiTest.Click(form, button);
                // A refused value leaves the dialog open with no result, so the step then cancels
                // it to let Execute return.
                stayedOpen = form.DialogResult == DialogResult.None;
                if (stayedOpen)
                    UiTest.Click(form, "m_cancelButton");
            });
            Assert.Equal(refused, stayedOpen);
            // A new config on the same files shows what reached disk; a null means nothing was
            // stored and is compared as the 1.0 default.
            Assert.Equal(stored, new hkDataStoreConfig(UserFile, MachineFile).GetValue("Test.Size") ?? 1.0f);
            // Exactly one edit message is expected for an accepted OK, and none for Cancel or a
            // refused value.
            Assert.Equal(button == "m_okButton" && !refused ? 1 : 0, edits);
        }
    }
}
