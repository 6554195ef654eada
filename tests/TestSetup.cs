using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

// The tests share static state (data store, message pump, render-state stack) and WinForms, which
// is not safe on several threads at once under Mono: run them one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LanroRen.Tests
{
    /// <summary>
    /// A temp folder of the test's own, with the paths of its settings files; it is removed
    /// afterwards, read-only files included.
    /// </summary>
    public abstract class SettingsFiles : IDisposable
    {
        protected readonly string m_dir = Path.Combine(Path.GetTempPath(), "tests-" + Guid.NewGuid().ToString("N"));
        protected string UserFile { get { return Path.Combine(m_dir, "user.xml"); } }
        protected string MachineFile { get { return Path.Combine(m_dir, "machine.xml"); } }

        public virtual void Dispose()
        {
            if (!Directory.Exists(m_dir))
                return;
            foreach (string file in Directory.GetFiles(m_dir, "*", SearchOption.AllDirectories))
                File.SetAttributes(file, FileAttributes.Normal);
            Directory.Delete(m_dir, true);
        }
    }

    /// <summary>
    /// Settings files the data store uses while the test runs; afterwards the project is closed and
    /// the data store's own settings are put back.
    /// </summary>
    public abstract class DataStoreSettings : SettingsFiles
    {
        private readonly hkDataStoreConfig m_savedConfig = hkDataStore.Config;

        protected DataStoreSettings()
        {
            hkDataStore.Config = new hkDataStoreConfig(UserFile, MachineFile);
        }

        public override void Dispose()
        {
            hkDataStore.CloseProject();
            hkDataStore.Config = m_savedConfig;
            base.Dispose();
        }
    }

    /// <summary>
    /// Behavior and animation files in the data store's folders, with no project on disk; afterwards
    /// the data store is emptied.
    /// </summary>
    public abstract class DataStoreFiles : IDisposable
    {
        /// <summary>
        /// The root state machine of a new behavior file named name in folder.
        /// </summary>
        protected static hkStateMachine NewBehavior(string folder, string name)
        {
            return (hkStateMachine)hkDataStore.CreateBehaviorFile(folder, name, false).EnumItems(typeof(hkStateMachine))[0];
        }

        protected static hkAnimation AddAnimation(string name)
        {
            hkRefFile file = new hkRefFile(Path.Combine("Animations", name + ".hkx"), new hkAnimation());
            hkDataStore.Animations.ChildFiles.AddRef(file.RefEntryPoint);
            return (hkAnimation)file.ChildItems[0];
        }

        public virtual void Dispose()
        {
            hkDataStore.CloseProject();
        }
    }

    /// <summary>
    /// Drives forms and menus as a user would. A form the code under test shows modally is found in
    /// Application.OpenForms from a timer, whose ticks run in that form's message loop.
    /// </summary>
    static class UiTest
    {
        /// <summary>
        /// Runs the command while a timer hands each form of type T it opens, the newest first, to
        /// the next step; a form beyond the steps is closed and fails the test.
        /// </summary>
        public static void Drive<T>(Action command, params Action<Form>[] steps) where T : Form
        {
            Drive(command, form => form is T, steps);
        }

        /// <summary>
        /// Runs the command while a timer answers the message box it opens with the button; returns
        /// the box's text.
        /// </summary>
        public static string AnswerMessageBox(Action command, string button)
        {
            string text = null;
            Drive(command, form => form.GetType().Name == "MessageBoxForm", box =>
            {
                text = (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
                Click(box, button);
            });
            return text;
        }

        /// <summary>
        /// Runs the command while a timer types the path into the file dialog it opens and clicks
        /// Open. Mono's dialog opens in the folder it used last, and opens no file while that
        /// folder is gone, so it is told to start in the current one.
        /// </summary>
        public static void ChooseFile(Action command, string path)
        {
            typeof(Form).Assembly.GetType("System.Windows.Forms.MWFConfig")?.GetMethod("SetValue").Invoke(null, new object[] { "FileDialog", "LastFolder", Environment.CurrentDirectory });
            Drive(command, form => form.GetType().Name == "DialogForm", dialog =>
            {
                dialog.Controls.OfType<ComboBox>().First(box => box.GetType() == typeof(ComboBox) && box.DropDownStyle != ComboBoxStyle.DropDownList).Text = path;
                Click(dialog, "Open");
            });
        }

        private static void Drive(Action command, Func<Form, bool> which, params Action<Form>[] steps)
        {
            int next = 0;
            Form last = null;
            using (Timer timer = new Timer())
            {
                timer.Interval = 50;
                timer.Tick += delegate
                {
                    Form form = Application.OpenForms.Cast<Form>().LastOrDefault(which);
                    if (form == null || form == last)
                        return;
                    last = form;
                    if (next < steps.Length)
                        steps[next](form);
                    else
                        form.Close();
                    next++;
                };
                timer.Start();
                command();
            }
            Assert.Equal(steps.Length, next);
        }

        public static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true)[0];
        }

        /// <summary>
        /// Clicks the button of that name, or else the one of the parent's own with that text.
        /// </summary>
        public static void Click(Control parent, string nameOrText)
        {
            parent.Controls.Find(nameOrText, true).Concat(parent.Controls.Cast<Control>()).OfType<Button>().First(b => b.Name == nameOrText || b.Text == nameOrText).PerformClick();
        }

        /// <summary>
        /// Clicks the menu item at the path of texts ("Edit Current Up Axis", "X").
        /// </summary>
        public static void ClickMenu(ToolStripItemCollection items, params string[] path)
        {
            ToolStripMenuItem item = items.OfType<ToolStripMenuItem>().First(i => i.Text == path[0]);
            if (path.Length > 1)
                ClickMenu(item.DropDownItems, path.Skip(1).ToArray());
            else
                item.PerformClick();
        }

        /// <summary>
        /// Selects the entries starting with the texts in the dialog's list, then clicks OK.
        /// </summary>
        public static void ChooseAndOk(Form form, params string[] texts)
        {
            ListBox list = Find<ListBox>(form, "m_list");
            foreach (string text in texts)
                list.SetSelected(Enumerable.Range(0, list.Items.Count).First(i => list.GetItemText(list.Items[i]).StartsWith(text)), true);
            Click(form, "m_okButton");
        }

        /// <summary>
        /// Lets messages through until the condition holds, for 5 s at most.
        /// </summary>
        public static void WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 500 && !condition(); i++)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
            Assert.True(condition());
        }
    }
}
