/*
 * Tests undo, redo and the clipboard against a behavior file that the constructor builds in the
 * temp folder. Each test runs commands inside an undo group, the way a menu click runs them. It
 * then checks the state machine's states, the file's Dirty flag, the undo and redo stacks and
 * their comment strings. The constructor flushes the undo system before building, so the stacks
 * hold only what the test itself records. It also registers a receiver that logs every message
 * name sent through hkMessagePump, and Dispose removes that receiver before the base cleanup.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using hkManagedDataModel;
using Xunit;

namespace LanroRen.Tests
{
    /// <summary>
    /// Undo, redo and the clipboard, through the commands as a menu click runs them.
    /// </summary>
    public class UndoTests : DataStoreFiles
    {
        private readonly hkStateMachine m_root;
        private readonly hkRefFile m_file;
        /// <summary>
        /// Message names in arrival order; a test clears this right before the step whose messages
        /// it compares.
        /// </summary>
        private readonly List<string> m_messages = new List<string>();

        public UndoTests()
        {
            hkUndoSystem.Flush();
            m_root = NewBehavior(Path.GetTempPath(), "Walk.hkb");
            m_file = m_root.GetRefFile();
            // Starting clean lets a test tell that undo puts the flag back to false.
            m_file.Dirty = false;
            hkMessagePump.AddReceiver(Receive);
        }

        public override void Dispose()
        {
            // Removing the receiver first leaves the pump holding no reference to this finished
            // test instance.
            hkMessagePump.RemoveReceiver(Receive);
            base.Dispose();
        }

        /// <summary>
        /// Records only the message name and ignores the sender and the three parameters.
        /// </summary>
        private object Receive(object sender, string message, object p1, object p2, object p3)
        {
            m_messages.Add(message);
            return null;
        }

        // As hkMenuFactoryUtils.OnMenuItemClicked runs an undoable command.
        private static void Click(hkCommand command, string description)
        {
            // The group's description becomes the comment of the single undo entry that the
            // command's changes form.
            hkUndoSystem.BeginGroup(description);
            command.Execute();
            hkUndoSystem.EndGroup(description, true);
        }

        private void AddState()
        {
            Click(new hkAddEmptyStateCommand(m_root), "Add Empty State");
        }

        [Fact]
        public void UndoTakesANewStateOutAndLeavesTheFileClean()
        {
            AddState();
            hkState state = m_root.States[0];
            // Only the messages raised by the undo itself are compared below.
            m_messages.Clear();

            hkDataStore.DoUndo(1);

            // Undo removes the state from the machine and from its file, puts Dirty back to false,
            // and sends ProjectChange and then SelectionChange.
            Assert.Equal(0, m_root.States.RefCount);
            Assert.Null(state.GetRefFile());
            Assert.False(m_file.Dirty);
            Assert.Equal(new[] { "ProjectChange", "SelectionChange" }, m_messages);
        }

        [Fact]
        public void RedoBringsTheStateBackAsStartState()
        {
            AddState();
            hkDataStore.DoUndo(1);

            hkDataStore.DoRedo(1);

            Assert.Equal("State", m_root.States[0].Name);
            // The first state added to an empty machine is its start state, and redo restores that
            // reference too.
            Assert.Same(m_root.States[0], m_root.StartState[0]);
            Assert.True(m_file.Dirty);
            // Redo moves the one entry back, so the undo stack holds exactly one entry again.
            Assert.Single(hkUndoSystem.UndoStack);
        }

        [Fact]
        public void UndoNTimesUndoesTheLatestSteps()
        {
            AddState();
            AddState();
            Click(new hkAddVariableCommand(hkVariableTypeEnum.Int32, m_root), "Add Variable");
            // The strings come newest first, so index 0 is the variable step.
            List<string> titles = hkUndoSystem.GetUndoCommentStrings(25);
            Assert.Equal(new[] { "Add Variable", "Add Empty State", "Add Empty State" }, titles);

            // The second entry of the Undo flyout, as hkMenuFactoryUtils.BuildUndoCommands makes it.
            new hkUndoNTimesCommand(titles[1], 2).Execute();

            // With titles[1] and a count of 2, the command undoes the two latest steps, the
            // variable and the second state, so one state named "State" remains.
            Assert.Equal(new[] { "State" }, m_root.States.DerefAll().Select(state => state.Name));
            Assert.Empty(m_file.EnumItems(typeof(hkFloatVariable)));
            // The redo list lists the step undone last first: the state, then the variable.
            Assert.Equal(new[] { "Add Empty State", "Add Variable" }, hkUndoSystem.GetRedoCommentStrings(25));
            // A command with an empty title is disabled.
            Assert.False(new hkUndoNTimesCommand("", 2).Enabled);
        }

        [Fact]
        public void CutAndPasteMovesAStateWithItsChildIntoTheStateMachine()
        {
            // This state carries a blend child created in m_file; the empty state added next stays
            // at index 0, so the pasted state lands at index 1.
            hkState state = m_root.AddState(hkDataStore.CreateObject(typeof(hkBlend), m_file, 50), Point.Empty);
            m_root.AddState(null, Point.Empty);
            hkDataStore.Selection.SelectFromScratch(state);

            // Cut removes the selected state from the file.
            new hkSingleCastDelegateCommand("Cut", hkCutCopyPaste.Cut, hkCutCopyPaste.CanCutAndCopy).Execute();
            Assert.Null(state.GetRefFile());
            hkCommand paste = new hkSingleCastDelegateCommand("Paste", hkCutCopyPaste.Paste, hkCutCopyPaste.CanPaste);
            Assert.True(paste.Enabled);
            paste.Execute();

            // Paste builds a new state rather than reattaching the cut one, and its child blend
            // belongs to m_file.
            hkState pasted = m_root.States[1];
            Assert.NotSame(state, pasted);
            Assert.Equal("Blend", pasted.Name);
            Assert.Same(m_file, pasted.Child.GetRefFile());
            // Each delegate command records one undo entry under its own title, newest first.
            Assert.Equal(new[] { "Paste", "Cut" }, hkUndoSystem.GetUndoCommentStrings(25));
        }

        [Fact]
        public void CopiesGoIntoAHistoryPastedWithUniqueNames()
        {
            AddState();
            AddState();
            // The copy history is read by index, so the test counts from whatever entries it held
            // before these two copies.
            int count = hkCutCopyPaste.GetBufferCount();
            hkCommand copy = new hkSingleCastDelegateCommand("Copy", hkCutCopyPaste.Copy, hkCutCopyPaste.CanCutAndCopy);
            hkDataStore.Selection.SelectFromScratch(m_root.States[0]);
            copy.Execute();
            hkDataStore.Selection.SelectFromScratch(m_root.States[1]);
            copy.Execute();

            // Pastes the first of the two copies, "State"; the machine already has State and
            // State1, so the paste is renamed State2.
            hkCutCopyPaste.PasteFromHistory(count);

            Assert.Equal(new[] { "State", "State1" }, new[] { hkCutCopyPaste.GetBufferDisplayString(count), hkCutCopyPaste.GetBufferDisplayString(count + 1) });
            Assert.Equal(new[] { "State", "State1", "State2" }, m_root.States.DerefAll().Select(state => state.Name));
        }

        [Fact]
        public void PasteSpecialDialogPastesAUseOfTheSameNodeOrACopyOrNothing()
        {
            hkBaseNode blend = hkDataStore.CreateObject(typeof(hkBlend), m_file, 50);
            hkState full = m_root.AddState(blend, Point.Empty);
            hkState empty = m_root.AddState(null, Point.Empty);
            hkState other = m_root.AddState(null, Point.Empty);
            // Copies the blend node itself, not its state, and flushes so that only the
            // paste-special steps reach the undo list.
            hkDataStore.Selection.SelectFromScratch(blend);
            hkCutCopyPaste.Copy();
            hkUndoSystem.Flush();
            hkDataStore.Selection.SelectFromScratch(empty);

            // Cancel attaches nothing and, judging by the final undo list, records no entry.
            UiTest.Drive<hkPasteSpecialForm>(hkCutCopyPaste.PasteSpecial, form => UiTest.Click(form, "m_cancelButton"));
            Assert.Null(empty.Child);
            // "New uses" attaches the same blend instance, which then has two parent states.
            UiTest.Drive<hkPasteSpecialForm>(hkCutCopyPaste.PasteSpecial, form => UiTest.ChooseAndOk(form, "New uses"));
            hkDataStore.Selection.SelectFromScratch(other);
            // "Copies" attaches a separate new hkBlend.
            UiTest.Drive<hkPasteSpecialForm>(hkCutCopyPaste.PasteSpecial, form => UiTest.ChooseAndOk(form, "Copies"));

            Assert.Same(blend, empty.Child);
            Assert.Equal(new hkBaseNode[] { full, empty }, blend.ParentNodes.DerefAll());
            Assert.IsType<hkBlend>(other.Child);
            Assert.NotSame(blend, other.Child);
            Assert.Equal(new[] { "Paste Special", "Paste Special" }, hkUndoSystem.GetUndoCommentStrings(25));
        }

        [Fact]
        public void AGroupInsideAGroupIsOneStep()
        {
            // Both inner Click groups nest inside "Outer", fold into one entry, and a single undo
            // removes both states.
            hkUndoSystem.BeginGroup("Outer");
            AddState();
            AddState();
            hkUndoSystem.EndGroup("Outer");

            Assert.Equal(new[] { "Outer" }, hkUndoSystem.GetUndoCommentStrings(25));
            hkDataStore.DoUndo(1);
            Assert.Equal(0, m_root.States.RefCount);
        }

        [Theory]
        [InlineData(true, true)]
        [InlineData(false, false)]
        public void NothingIsRecordedWhileDisabledOrWithoutAChange(bool disabled, bool change)
        {
            // A null using resource is allowed in C# and skips disposal. The theory covers only
            // disabled with a change, and enabled with no machine.
            using (disabled ? new hkUndoSystem.DisableUndoSystem() : null)
            {
                Click(new hkAddEmptyStateCommand(change ? m_root : null), "Add Empty State");
            }

            Assert.Empty(hkUndoSystem.UndoStack);
        }

        [Fact]
        public void ANewChangeClearsTheRedoStack()
        {
            AddState();
            hkDataStore.DoUndo(1);
            Assert.Single(hkUndoSystem.RedoStack);

            // A new change after an undo empties the redo stack.
            AddState();

            Assert.Empty(hkUndoSystem.RedoStack);
        }

        [Fact]
        public void AFileAddedInAStepLeavesAndReturnsWithIt()
        {
            // The file is built outside the data store and joins it only inside the group, so the
            // file itself is part of the undoable step.
            hkRefFile run = new hkRefFile("Run.hkb", new hkFileBaseNode());
            hkUndoSystem.BeginGroup("New Behavior");
            hkDataStore.Behaviors.ChildFiles.AddRef(run.RefEntryPoint);
            hkDataStore.CreateObject(hkClassEnum.StateMachine, run, 50);
            hkUndoSystem.EndGroup("New Behavior");

            hkDataStore.DoUndo(1);
            // Undo drops the new file and leaves only m_file in the list.
            Assert.Equal(new[] { m_file }, hkDataStore.Behaviors.ChildFiles.DerefAll());
            hkDataStore.DoRedo(1);

            Assert.Equal(new[] { m_file, run }, hkDataStore.Behaviors.ChildFiles.DerefAll());
            // Redo brings the file back together with the state machine created inside it.
            Assert.Single(run.EnumItems(typeof(hkStateMachine)));
        }
    }
}
