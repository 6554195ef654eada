/*
 * Tests the source-control commands on one behavior file: add, check in, check out, revert, revert
 * if unchanged, get latest, undo add, refresh status, rename and delete, and which of them are
 * enabled in each state of the file. The constructor turns version control on and points it at a
 * depot folder inside the test's temp folder. It then creates and saves a project P holding one
 * behavior whose root state machine has one state, and keeps that root and its file. The tests act
 * through the command classes and check the file's SourceControlData, its read-only attribute and
 * what the depot records. A second Depot on workspace Q acts as another user.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SourceControl;
using Xunit;

namespace LanroRen.Tests
{
    /// <summary>
    /// The source-control commands on a saved behavior of a project in a temp folder, with a depot
    /// beside it set in temp settings; dialogs are driven from a timer.
    /// </summary>
    public class SourceControlTests : DataStoreSettings
    {
        private readonly hkStateMachine m_root;
        private readonly hkRefFile m_file;

        public SourceControlTests()
        {
            hkDataStore.Config.SetValue("VersionControl.EnableVersionControl", true);
            hkDataStore.Config.SetValue("VersionControl.DepotFolder", DepotFolder);
            // The project file goes to P/P.hkp in the temp folder; the depot paths checked below,
            // such as Behaviors/Behavior.hkb, are relative to P.
            hkDataStore.NewProjectPath = Path.Combine(m_dir, "P", "P.hkp");
            hkDataStore.LoadProject("", true);
            // The first state machine item of the new behavior file is its root.
            m_root = (hkStateMachine)hkDataStore.CreateBehaviorFile(false).EnumItems(typeof(hkStateMachine))[0];
            // One empty state is added so the rename and revert tests have a state, named State,
            // to change.
            new hkAddEmptyStateCommand(m_root).Execute();
            hkDataStore.SaveProject(null);
            // The file is taken from the root after the save, so it refers to the saved behavior.
            m_file = m_root.GetRefFile();
        }

        private string DepotFolder
        {
            get { return Path.Combine(m_dir, "depot"); }
        }

        /// <summary>
        /// A new one-item list on each read, which is the form the source-control system's AddFile
        /// and Submit take.
        /// </summary>
        private List<hkRefFile> Files
        {
            get { return new List<hkRefFile> { m_file }; }
        }

        private static bool ReadOnly(string file)
        {
            // Files opened for add or edit are expected writable, and checked-in or reverted ones
            // read-only; this reads that attribute.
            return (File.GetAttributes(file) & FileAttributes.ReadOnly) != 0;
        }

        /// <summary>
        /// Adds and submits through the system itself, without the commands or the submit dialog,
        /// to reach the submitted state.
        /// </summary>
        private void Submit()
        {
            hkSourceControlSystem.GetSourceControlSystem().AddFile(Files);
            hkSourceControlSystem.GetSourceControlSystem().Submit(Files, "First");
        }

        /// <summary>
        /// Checks out, renames the single state and saves, so the file on disk differs from the
        /// depot unless the name given is State.
        /// </summary>
        private void CheckOutAndRename(string name)
        {
            new hkCheckOutFromServerCommand(m_file).Execute();
            m_root.States[0].Name = name;
            hkDataStore.SaveProject(null);
        }

        [Fact]
        public void AddedFileIsCheckedInAsRevisionOne()
        {
            new hkAddToServerCommand(m_file).Execute();
            // Right after add, the file is opened for add but not yet on the server.
            Assert.True(m_file.SourceControlData.OpenedForAdd && !m_file.SourceControlData.IsOnServer);

            hkCheckInToServerCommand checkIn = new hkCheckInToServerCommand(m_file);
            // Check-in shows a submit form; the timer step types the description and clicks OK.
            UiTest.Drive<hkSourceControlSubmitForm>(() => checkIn.Execute(), f =>
            {
                f.Controls.Find("m_descriptionBox", true)[0].Text = "New behavior";
                UiTest.Click(f, "m_okButton");
            });

            Assert.True(checkIn.OperationSuccessful && m_file.SourceControlData.IsOnServer && !m_file.SourceControlData.OpenedForAdd);
            Assert.True(ReadOnly(m_file.LongFilename));
            // Revision 1 is kept under files, then the depot path, then 1, with the same text as
            // the local file; changes.txt records the description with the path and revision.
            Assert.Equal(File.ReadAllText(m_file.LongFilename), File.ReadAllText(Path.Combine(DepotFolder, "files", "Behaviors", "Behavior.hkb", "1")));
            Assert.Contains("\tNew behavior\tBehaviors/Behavior.hkb#1", File.ReadAllText(Path.Combine(DepotFolder, "changes.txt")));
        }

        [Fact]
        public void CheckedOutFileIsWritable()
        {
            Submit();

            new hkCheckOutFromServerCommand(m_file).Execute();

            Assert.True(m_file.SourceControlData.OpenedForEdit && !ReadOnly(m_file.LongFilename));
        }

        [Fact]
        public void RevertGivesBackTheSubmittedRevision()
        {
            Submit();
            CheckOutAndRename("Changed");

            new hkRevertFromServerCommand(m_file).Execute();

            // Revert reloads the submitted content into memory, so the state has its old name
            // again.
            Assert.Equal("State", m_root.States[0].Name);
            Assert.True(!m_file.SourceControlData.OpenedForEdit && ReadOnly(m_file.LongFilename));
        }

        [Theory]
        [InlineData("State", false)]
        [InlineData("Changed", true)]
        public void RevertIfUnchangedKeepsChangedFilesCheckedOut(string name, bool stays)
        {
            Submit();
            // Saving with the name State again still checks the file out, but its content matches
            // the depot, so revert if unchanged reverts it.
            CheckOutAndRename(name);

            new hkRevertIfUnchangedFromServerCommand(m_file).Execute();

            Assert.Equal(stays, m_file.SourceControlData.OpenedForEdit);
            Assert.Equal(!stays, ReadOnly(m_file.LongFilename));
        }

        [Fact]
        public void GetLatestReadsTheRevisionSubmittedFromAnotherWorkspace()
        {
            Submit();
            string theirs = Path.Combine(m_dir, "Q", "Behaviors", "Behavior.hkb");
            // A second Depot on the same depot folder with workspace Q syncs, edits and submits
            // the file as another user would.
            Depot other = new Depot(DepotFolder, Path.Combine(m_dir, "Q"));
            other.Sync(theirs);
            other.Edit(theirs);
            // The edit renames the state by replacing its Name attribute in the saved text.
            File.WriteAllText(theirs, File.ReadAllText(theirs).Replace("Name=\"State\"", "Name=\"Theirs\""));
            other.Submit(new[] { theirs }, "Theirs");

            new hkGetLatestFromServerCommand(m_file).Execute();

            // Get Latest changes the behavior in memory, not only the file on disk.
            Assert.Equal("Theirs", m_root.States[0].Name);
            Assert.True(ReadOnly(m_file.LongFilename));
        }

        [Fact]
        public void UndoAddLeavesTheFileOnDisk()
        {
            new hkAddToServerCommand(m_file).Execute();

            new hkUndoAddToServerCommand(m_file).Execute();

            Assert.False(m_file.SourceControlData.OpenedForAdd);
            // Undo add only clears the add: the file stays on disk and stays writable.
            Assert.True(File.Exists(m_file.LongFilename) && !ReadOnly(m_file.LongFilename));
        }

        [Fact]
        public void RefreshStatusReadsWhatTheDepotSays()
        {
            // The add goes straight to the depot, so the file's SourceControlData learns of it
            // only when Refresh Status reads the depot.
            new Depot(DepotFolder, Path.Combine(m_dir, "P")).Add(m_file.LongFilename);

            new hkRefreshStatusFromServerCommand(m_file).Execute();

            Assert.True(m_file.SourceControlData.OpenedForAdd);
        }

        [Fact]
        public void RenameMovesTheFileInTheDepot()
        {
            Submit();
            string oldName = m_file.LongFilename;
            // The new name is in the same folder as the old one.
            string newName = Path.Combine(Path.GetDirectoryName(oldName), "Run.hkb");
            new hkCheckOutFromServerCommand(m_file).Execute();

            // Renaming a checked-out file moves its depot entry and the file on disk, and it stays
            // opened for edit.
            new hkRenameFileCommand(m_file, newName).Execute();

            Depot depot = new Depot(DepotFolder, Path.Combine(m_dir, "P"));
            Assert.True(depot.IsOnServer(newName) && !depot.IsOnServer(oldName));
            Assert.True(m_file.SourceControlData.OpenedForEdit && File.Exists(newName) && !File.Exists(oldName));
        }

        [Fact]
        public void DeleteTakesTheFileOffDepotDiskAndProject()
        {
            Submit();
            string name = m_file.LongFilename;

            // The confirm-delete form is answered with Yes.
            UiTest.Drive<hkVersionControlConfirmDeleteForm>(() => new hkDeleteFromProjectAndServerCommand(m_file).Execute(), f => UiTest.Click(f, "m_yesButton"));

            Assert.False(new Depot(DepotFolder, Path.Combine(m_dir, "P")).IsOnServer(name));
            Assert.False(File.Exists(name));
            // A RefCount of 0 means the project's behaviors no longer hold the file.
            Assert.Equal(0, hkDataStore.Behaviors.ChildFiles.RefCount);
        }

        [Fact]
        public void WithNoDepotSetTheCommandSaysSo()
        {
            // With an empty depot folder, Execute returns without throwing; it fails and logs an
            // error instead.
            hkDataStore.Config.SetValue("VersionControl.DepotFolder", "");
            hkAddToServerCommand add = new hkAddToServerCommand(m_file);

            add.Execute();

            Assert.False(add.OperationSuccessful || m_file.SourceControlData.OpenedForAdd);
            Assert.StartsWith("Error: No source-control depot is set", hkDataStore.Log.Entries.Last());
        }

        // Enabled of Get Latest, Revert If Unchanged, Refresh Status, Check Out, Check In, Add,
        // Revert, Undo Add and Delete, for the file in each state.
        [Theory]
        [InlineData("local", "FFTFFTFFT")]
        [InlineData("added", "FFTFTTFTT")]
        [InlineData("submitted", "TFTTFFFFT")]
        [InlineData("checked out", "TTTFTFTFT")]
        public void CommandsAreEnabledAsTheFileStateAllows(string state, string enabled)
        {
            // Each state builds on the one before: added is add only, submitted also submits, and
            // checked out also checks out.
            if (state != "local")
                new hkAddToServerCommand(m_file).Execute();
            if (state == "submitted" || state == "checked out")
                hkSourceControlSystem.GetSourceControlSystem().Submit(Files, "First");
            if (state == "checked out")
                new hkCheckOutFromServerCommand(m_file).Execute();

            hkSourceControlCommand[] commands =
            {
                new hkGetLatestFromServerCommand(m_file), new hkRevertIfUnchangedFromServerCommand(m_file),
                new hkRefreshStatusFromServerCommand(m_file), new hkCheckOutFromServerCommand(m_file),
                new hkCheckInToServerCommand(m_file), new hkAddToServerCommand(m_file), new hkRevertFromServerCommand(m_file),
                new hkUndoAddToServerCommand(m_file), new hkDeleteFromProjectAndServerCommand(m_file),
            };
            // One letter per command in array order; for submitted, TFTTFFFFT means only Get
            // Latest, Refresh Status, Check Out and Delete are enabled.
            Assert.Equal(enabled, new string(commands.Select(command => command.Enabled ? 'T' : 'F').ToArray()));
        }
    }
}
