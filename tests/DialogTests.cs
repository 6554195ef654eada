/*
 * Runs the editing commands that open dialogs, answers each dialog through UiTest, and then checks
 * the behavior data the command left behind. Each UiTest.Drive call takes the command to run,
 * followed by one handler per dialog in the order the dialogs appear. A handler picks list
 * entries, types into named controls and clicks OK, Cancel or Abort. Animations and behavior files
 * come from the DataStoreFiles helpers AddAnimation and NewBehavior. The last test snapshots a
 * file's written text and requires it to be unchanged after every cancelled dialog.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace LanroRen.Tests
{
    /// <summary>
    /// The dialogs, through the commands that open them, driven as a user would.
    /// </summary>
    public class DialogTests : DataStoreFiles
    {
        [Fact]
        public void AddClipMakesAClipOfTheChosenAnimation()
        {
            AddAnimation("Walk");
            // Two animations are registered, so the choice of "Run" can be told apart from
            // whichever entry comes first.
            AddAnimation("Run");
            hkRefFile file = NewBehavior("Behaviors", "Walk.hkb").GetRefFile();

            // The 30 and 40 given to the command become the new clip's X and Y, as checked below.
            UiTest.Drive<hkDialogForm>(() => new hkAddClipToBehaviorFileCommand(file, 30, 40).Execute(), form => UiTest.ChooseAndOk(form, "Run"));

            // Single fails if the dialog added no clip or more than one.
            hkClip clip = (hkClip)file.EnumItems(typeof(hkClip)).Single();
            Assert.Equal("Run", clip.Animation[0].Name);
            Assert.Equal(new[] { 30f, 40f }, new[] { clip.X, clip.Y });
        }

        [Fact]
        public void RenameRefusesAnEmptyOrTakenNameAndTakesAFreeOne()
        {
            hkStateMachine stateMachine = NewBehavior("Behaviors", "Walk.hkb");
            stateMachine.AddState(null, System.Drawing.Point.Empty);
            // The first state took the default name "State", so this second state cannot be
            // renamed to it.
            hkState state = stateMachine.AddState(null, System.Drawing.Point.Empty);
            // There is one slot per name that must be refused. A slot stays null if the dialog
            // closed instead, and Assert.NotEmpty then fails on it.
            string[] refusals = new string[2];

            UiTest.Drive<hkDialogForm>(() => new hkRenameCommand(state).Execute(), form =>
            {
                TextBox box = UiTest.Find<TextBox>(form, "m_nameBox");
                // The names are a blank name, the name taken by the sibling state, and a free name
                // that should close the dialog.
                string[] names = { " ", "State", "Idle" };
                for (int i = 0; i < names.Length; i++)
                {
                    box.Text = names[i];
                    UiTest.Click(form, "m_okButton");
                    // The error text is read only while the dialog is still open (DialogResult
                    // None), which means the name was refused.
                    if (i < 2 && form.DialogResult == DialogResult.None)
                        refusals[i] = UiTest.Find<Label>(form, "m_errorLabel").Text;
                }
            });

            Assert.All(refusals, Assert.NotEmpty);
            // Only the free name "Idle" was applied; a refused name that was applied anyway would
            // show here.
            Assert.Equal(new[] { "State", "Idle" }, stateMachine.States.DerefAll().Select(s => s.Name));
        }

        [Fact]
        public void TransitionsGoFromAStateToTheChosenStatesWithTheirEventsAndTriggers()
        {
            hkStateMachine stateMachine = NewBehavior("Behaviors", "Walk.hkb");
            hkClip clip = (hkClip)hkDataStore.CreateObject(typeof(hkClip), stateMachine.GetRefFile(), 50);
            // The clip needs a Duration so the trigger's fraction can become a time.
            clip.Duration = 2;
            hkState walk = stateMachine.AddState(clip, System.Drawing.Point.Empty);
            hkState run = stateMachine.AddState(null, System.Drawing.Point.Empty);
            hkState jump = stateMachine.AddState(null, System.Drawing.Point.Empty);
            run.Name = "Run";
            jump.Name = "Jump";

            // The dialogs come in this order: the target choice (Jump and Run), then one event
            // dialog per target starting with Jump, then the trigger dialog.
            UiTest.Drive<hkDialogForm>(() => new hkCreateTransitionFromStateCommand(walk, stateMachine, false, 0).Execute(),
                form => UiTest.ChooseAndOk(form, "Jump", "Run"),
                // Jump comes first in the list: Cancel skips it.
                form => UiTest.Click(form, "m_cancelButton"),
                form => UiTest.ChooseAndOk(form, "(New Event)"),
                form =>
                {
                    UiTest.Find<CheckBox>(form, "m_addTrigger").Checked = true;
                    // A fraction of 0.25 of the clip's Duration of 2 gives the trigger time of 0.5
                    // asserted below.
                    UiTest.Find<NumericUpDown>(form, "m_fraction0").Value = 0.25m;
                    UiTest.Click(form, "m_okButton");
                });

            // Single also shows that the cancelled Jump target produced no transition.
            hkTransition transition = stateMachine.Transitions.DerefAll().Single();
            Assert.Same(walk, transition.StateFrom[0]);
            Assert.Same(run, transition.StateTo[0]);
            hkEventTrigger trigger = clip.ClipEventTriggers[0];
            // The trigger and the transition share the one event made through "(New Event)".
            Assert.Same(transition.Event[0], trigger.Event[0]);
            Assert.Equal(0.5f, trigger.Time);
        }

        [Fact]
        public void AbortInTheEventDialogStopsTheWholeCommand()
        {
            hkStateMachine stateMachine = NewBehavior("Behaviors", "Walk.hkb");
            hkState walk = stateMachine.AddState(null, System.Drawing.Point.Empty);
            stateMachine.AddState(null, System.Drawing.Point.Empty);

            // A second event dialog, for State1, would fail the test.
            UiTest.Drive<hkDialogForm>(() => new hkCreateTransitionFromStateCommand(walk, stateMachine, false, 0).Execute(),
                form => UiTest.ChooseAndOk(form, "State ", "State1"),
                form => UiTest.Click(form, "m_abortButton"));

            // Aborting the first event dialog leaves no transition at all.
            Assert.Equal(0, stateMachine.Transitions.RefCount);
        }

        [Theory]
        [InlineData("AddClip")]
        [InlineData("Rename")]
        [InlineData("AddStateWithBlend")]
        [InlineData("AddModifierGenerator")]
        public void CancelledDialogChangesNothing(string job)
        {
            AddAnimation("Walk");
            hkStateMachine stateMachine = NewBehavior("Behaviors", "Walk.hkb");
            hkState state = stateMachine.AddState(null, System.Drawing.Point.Empty);
            hkRefFile file = stateMachine.GetRefFile();
            file.Dirty = false;
            // The snapshot is taken after all setup, so only what the dialog does is compared.
            string before = file.WriteToString();
            // The handler fills in any name box and selects the first item of any list before
            // clicking Cancel, so input is present but must not be applied. Passing true to Find
            // searches nested controls, and dialogs that lack these controls are left as they are.
            Action<Form> cancel = form =>
            {
                form.Controls.Find("m_nameBox", true).OfType<TextBox>().ToList().ForEach(box => box.Text = "Idle");
                form.Controls.Find("m_list", true).OfType<ListBox>().ToList().ForEach(list => list.SelectedIndex = 0);
                UiTest.Click(form, "m_cancelButton");
            };

            switch (job)
            {
                case "AddClip":
                    UiTest.Drive<hkDialogForm>(() => new hkAddClipToBehaviorFileCommand(file, 0, 0).Execute(), cancel);
                    break;
                case "Rename":
                    UiTest.Drive<hkDialogForm>(() => new hkRenameCommand(state).Execute(), cancel);
                    break;
                case "AddStateWithBlend":
                    UiTest.Drive<hkDialogForm>(() => new hkAddStateWithBlendCommand(stateMachine).Execute(), cancel);
                    break;
                case "AddModifierGenerator":
                    // The generator is chosen, then the modifier's dialog is cancelled.
                    UiTest.Drive<hkDialogForm>(() => new hkAddModifierGeneratorToBehaviorFileCommand(file, 0, 0).Execute(), form => UiTest.ChooseAndOk(form, "StateMachine"), cancel);
                    break;
            }

            // Comparing the whole written file catches any change, not just the one the command
            // targets.
            Assert.Equal(before, file.WriteToString());
        }
    }
}
