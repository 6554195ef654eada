using System;
using System.Linq;
using System.Windows.Forms;
using hkManagedDataModel;
using Xunit;

namespace LanroRen.Tests
{
    /// <summary>
    /// The dialogs, through the commands that open them, driven as a user would.
    /// </summary>
    [Collection("WinForms")]
    public class DialogTests : IDisposable
    {
        public void Dispose()
        {
            hkDataStore.Root.ChildDirectories.ForEach(folder => folder.ChildFiles.ClearRefs());
        }

        // Runs the command while a timer hands each dialog it opens to the next step; a dialog
        // beyond the steps is closed and fails the test.
        private static void Drive(Action command, params Action<Form>[] steps)
        {
            int next = 0;
            Form last = null;
            using (Timer timer = new Timer())
            {
                timer.Interval = 50;
                timer.Tick += delegate
                {
                    Form form = Application.OpenForms.OfType<hkDialogForm>().LastOrDefault();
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

        private static T Find<T>(Form form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true)[0];
        }

        private static void Click(Form form, string button)
        {
            Find<Button>(form, button).PerformClick();
        }

        // Selects the entries starting with the texts in the dialog's list, then clicks OK.
        private static void ChooseAndOk(Form form, params string[] texts)
        {
            ListBox list = Find<ListBox>(form, "m_list");
            foreach (string text in texts)
                list.SetSelected(Enumerable.Range(0, list.Items.Count).First(i => list.GetItemText(list.Items[i]).StartsWith(text)), true);
            Click(form, "m_okButton");
        }

        private static hkStateMachine NewBehavior()
        {
            hkRefFile file = new hkRefFile("Behaviors/Walk.hkb", new hkFileBaseNode());
            hkDataStore.Behaviors.ChildFiles.AddRef(file.RefEntryPoint);
            return (hkStateMachine)hkDataStore.CreateObject(hkClassEnum.StateMachine, file, 50);
        }

        private static void AddAnimations(params string[] names)
        {
            foreach (string name in names)
                hkDataStore.Animations.ChildFiles.AddRef(new hkRefFile("Animations/" + name + ".hkx", new hkAnimation()).RefEntryPoint);
        }

        [Fact]
        public void AddClipMakesAClipOfTheChosenAnimation()
        {
            AddAnimations("Walk", "Run");
            hkRefFile file = NewBehavior().GetRefFile();

            Drive(() => new hkAddClipToBehaviorFileCommand(file, 30, 40).Execute(), form => ChooseAndOk(form, "Run"));

            hkClip clip = (hkClip)file.EnumItems(typeof(hkClip)).Single();
            Assert.Equal("Run", clip.Animation[0].Name);
            Assert.Equal(new[] { 30f, 40f }, new[] { clip.X, clip.Y });
        }

        [Fact]
        public void RenameRefusesAnEmptyOrTakenNameAndTakesAFreeOne()
        {
            hkStateMachine stateMachine = NewBehavior();
            stateMachine.AddState(null, System.Drawing.Point.Empty);
            hkState state = stateMachine.AddState(null, System.Drawing.Point.Empty);
            string[] refusals = new string[2];

            Drive(() => new hkRenameCommand(state).Execute(), form =>
            {
                TextBox box = Find<TextBox>(form, "m_nameBox");
                string[] names = { " ", "State", "Idle" };
                for (int i = 0; i < names.Length; i++)
                {
                    box.Text = names[i];
                    Click(form, "m_okButton");
                    if (i < 2 && form.DialogResult == DialogResult.None)
                        refusals[i] = Find<Label>(form, "m_errorLabel").Text;
                }
            });

            Assert.All(refusals, Assert.NotEmpty);
            Assert.Equal(new[] { "State", "Idle" }, stateMachine.States.DerefAll().Select(s => s.Name));
        }

        [Fact]
        public void TransitionsGoFromAStateToTheChosenStatesWithTheirEventsAndTriggers()
        {
            hkStateMachine stateMachine = NewBehavior();
            hkClip clip = (hkClip)hkDataStore.CreateObject(typeof(hkClip), stateMachine.GetRefFile(), 50);
            clip.Duration = 2;
            hkState walk = stateMachine.AddState(clip, System.Drawing.Point.Empty);
            hkState run = stateMachine.AddState(null, System.Drawing.Point.Empty);
            hkState jump = stateMachine.AddState(null, System.Drawing.Point.Empty);
            run.Name = "Run";
            jump.Name = "Jump";

            Drive(() => new hkCreateTransitionFromStateCommand(walk, stateMachine, false, 0).Execute(),
                form => ChooseAndOk(form, "Jump", "Run"),
                // Jump comes first in the list: Cancel skips it.
                form => Click(form, "m_cancelButton"),
                form => ChooseAndOk(form, "(New Event)"),
                form =>
                {
                    Find<CheckBox>(form, "m_addTrigger").Checked = true;
                    Find<NumericUpDown>(form, "m_fraction0").Value = 0.25m;
                    Click(form, "m_okButton");
                });

            hkTransition transition = stateMachine.Transitions.DerefAll().Single();
            Assert.Same(walk, transition.StateFrom[0]);
            Assert.Same(run, transition.StateTo[0]);
            hkEventTrigger trigger = clip.ClipEventTriggers[0];
            Assert.Same(transition.Event[0], trigger.Event[0]);
            Assert.Equal(0.5f, trigger.Time);
        }

        [Fact]
        public void AbortInTheEventDialogStopsTheWholeCommand()
        {
            hkStateMachine stateMachine = NewBehavior();
            hkState walk = stateMachine.AddState(null, System.Drawing.Point.Empty);
            stateMachine.AddState(null, System.Drawing.Point.Empty);

            // A second event dialog, for State1, would fail the test.
            Drive(() => new hkCreateTransitionFromStateCommand(walk, stateMachine, false, 0).Execute(),
                form => ChooseAndOk(form, "State ", "State1"),
                form => Click(form, "m_abortButton"));

            Assert.Equal(0, stateMachine.Transitions.RefCount);
        }

        [Theory]
        [InlineData("AddClip")]
        [InlineData("Rename")]
        [InlineData("AddStateWithBlend")]
        [InlineData("AddModifierGenerator")]
        public void CancelledDialogChangesNothing(string job)
        {
            AddAnimations("Walk");
            hkStateMachine stateMachine = NewBehavior();
            hkState state = stateMachine.AddState(null, System.Drawing.Point.Empty);
            hkRefFile file = stateMachine.GetRefFile();
            file.Dirty = false;
            string before = file.WriteToString();
            Action<Form> cancel = form =>
            {
                form.Controls.Find("m_nameBox", true).OfType<TextBox>().ToList().ForEach(box => box.Text = "Idle");
                form.Controls.Find("m_list", true).OfType<ListBox>().ToList().ForEach(list => list.SelectedIndex = 0);
                Click(form, "m_cancelButton");
            };

            switch (job)
            {
                case "AddClip":
                    Drive(() => new hkAddClipToBehaviorFileCommand(file, 0, 0).Execute(), cancel);
                    break;
                case "Rename":
                    Drive(() => new hkRenameCommand(state).Execute(), cancel);
                    break;
                case "AddStateWithBlend":
                    Drive(() => new hkAddStateWithBlendCommand(stateMachine).Execute(), cancel);
                    break;
                case "AddModifierGenerator":
                    // The generator is chosen, then the modifier's dialog is cancelled.
                    Drive(() => new hkAddModifierGeneratorToBehaviorFileCommand(file, 0, 0).Execute(), form => ChooseAndOk(form, "StateMachine"), cancel);
                    break;
            }

            Assert.Equal(before, file.WriteToString());
        }
    }
}
