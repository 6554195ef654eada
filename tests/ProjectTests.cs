/*
 * Tests project creation, opening, the recent-project list, saving, closing, refreshing, deleting
 * and exporting by running the command objects against hkDataStore, then checking both the
 * in-memory tree and the files under m_dir. Most tests begin with NewProject, which creates and
 * saves project P so that later steps have a project folder and file on disk. SavedBehavior adds
 * to that a saved behavior file holding one state. Dialogs and message boxes are answered through
 * UiTest.Drive, Click and AnswerMessageBox, which run the command and act on the form it opens.
 * Each theory row pairs a button or answer with the outcome it should give, so one test body
 * covers both branches.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace LanroRen.Tests
{
    /// <summary>
    /// Projects and their files, in a temp folder with temp settings; dialogs are driven from a timer.
    /// </summary>
    public class ProjectTests : DataStoreSettings
    {
        // A saved, loaded project named P.
        private string NewProject()
        {
            // The project file sits in its own folder P under m_dir, which is the layout InProject
            // builds paths against.
            hkDataStore.NewProjectPath = Path.Combine(m_dir, "P", "P.hkp");
            // An empty path with true loads a fresh project at NewProjectPath; the configure test
            // relies on the same call to make a project count as loaded.
            hkDataStore.LoadProject("", true);
            // Saving at once writes P.hkp, so tests that close the project can reopen it from
            // disk.
            hkDataStore.SaveProject(null);
            return hkDataStore.NewProjectPath;
        }

        /// <summary>
        /// Builds a path inside project P; for example, InProject("Behaviors", "Behavior.hkb")
        /// gives m_dir\P\Behaviors\Behavior.hkb.
        /// </summary>
        private string InProject(string folder, string file)
        {
            return Path.Combine(m_dir, "P", folder, file);
        }

        /// <summary>
        /// Dereferences each child file of the folder and returns their item names in folder order,
        /// so tests can compare them with an expected array.
        /// </summary>
        private static List<string> Names(hkManagedDataModel.hkRefDirectory folder)
        {
            return folder.ChildFiles.SafeDerefAllToList().Select(file => file.ItemName).ToList();
        }

        [Fact]
        public void NewProjectIsMadeWhereTheDialogSays()
        {
            // The dialog gets the name Game and the temp folder before OK is clicked, so the
            // project should land at m_dir\Game\Game.hkp.
            UiTest.Drive<hkNewProjectForm>(() => new hkNewProjectCommand().Execute(), f =>
            {
                f.Controls.Find("m_nameBox", true)[0].Text = "Game";
                f.Controls.Find("m_folderBox", true)[0].Text = m_dir;
                UiTest.Click(f, "m_okButton");
            });

            string path = Path.Combine(m_dir, "Game", "Game.hkp");
            Assert.True(hkDataStore.ProjectLoaded);
            // The saved project file must name the Behaviors folder, and every root directory must
            // also exist as a subfolder on disk.
            Assert.Contains("Behaviors", File.ReadAllText(path));
            Assert.All(hkDataStore.Root.ChildDirectories, folder => Assert.True(Directory.Exists(Path.Combine(m_dir, "Game", folder.Name))));
            // The new project goes to the front of the recent list.
            Assert.Equal(path, hkDataStore.GetRecentProjects()[0]);
            Assert.Equal(Path.Combine(m_dir, "Game", "Scripts"), hkDataStore.AssetLocationInfo.ScriptsFolderAbs);
        }

        [Fact]
        public void ConfigureProjectOpensTheOptionsOnceAProjectIsLoaded()
        {
            hkConfigureProjectCommand command = new hkConfigureProjectCommand();
            // Read before any project is loaded, so the command starts out disabled and becomes
            // enabled only after LoadProject.
            bool enabledBefore = command.Enabled;
            hkDataStore.NewProjectPath = Path.Combine(m_dir, "P.hkp");
            hkDataStore.LoadProject("", true);
            // Drive fails the test unless the options open.
            UiTest.Drive<hkOptionsForm>(() => command.Execute(), f => f.Close());

            Assert.False(enabledBefore);
            Assert.True(command.Enabled);
        }

        [Fact]
        public void OpenedProjectHasItsFilesAndTheirReferences()
        {
            string path = NewProject();
            // A character with one behavior is saved and the project is closed, so the open below
            // has to rebuild both from disk.
            hkDataStore.CreateCharacter(true);
            hkDataStore.CurrentCharacter.AddNewBehaviorToCharacter(false);
            hkDataStore.SaveProject(null);
            hkDataStore.CloseProject();

            new hkOpenProjectCommand(path).Execute();

            hkCharacter character = hkDataStore.CurrentCharacter;
            Assert.Equal("Behavior.hkb", character.BehaviorFile[0].ItemName);
            // Assert.Same requires the character's state-machine reference to resolve to the very
            // object inside the loaded behavior file.
            Assert.Same(character.BehaviorFile[0].EnumItems(typeof(hkStateMachine))[0], character.StateMachine[0]);
            // A freshly opened project must not count as changed.
            Assert.False(hkSaveChangesForm.AreAnyFilesDirty());
        }

        [Fact]
        public void RecentProjectOpensAndTheListClears()
        {
            string path = NewProject();
            hkDataStore.CloseProject();
            hkOpenRecentProjectCommand open = new hkOpenRecentProjectCommand(path);
            open.Execute();
            Assert.True(open.OperationSuccessful && hkDataStore.ProjectLoaded);

            hkClearRecentProjectsCommand clear = new hkClearRecentProjectsCommand();
            // Clear is enabled only while the list has entries; after clearing, it turns disabled
            // again.
            Assert.True(clear.Enabled);
            clear.Execute();
            Assert.Empty(hkDataStore.GetRecentProjects());
            Assert.False(clear.Enabled);
        }

        [Fact]
        public void MissingRecentProjectIsDroppedFromTheList()
        {
            string path = NewProject();
            string missing = Path.Combine(m_dir, "Gone", "Gone.hkp");
            // The list holds a path that does not exist, followed by the real project.
            hkDataStore.SetRecentProjects(new List<string> { missing, path });
            hkOpenRecentProjectCommand open = new hkOpenRecentProjectCommand(missing);

            // Opening the missing path shows a message box, which is answered OK.
            UiTest.AnswerMessageBox(() => open.Execute(), "OK");

            Assert.False(open.OperationSuccessful);
            // The missing entry is dropped and the real one kept, while the project that was
            // already loaded stays current.
            Assert.Equal(new[] { path }, hkDataStore.GetRecentProjects());
            Assert.Equal(path, hkDataStore.AssetLocationInfo.ProjectPath);
        }

        [Fact]
        public void SaveAllWritesEveryChangedFile()
        {
            NewProject();
            hkDataStore.CreateCharacter(true);
            // Both new files exist only in memory, so they count as dirty until Save All writes
            // them.
            hkDataStore.CreateBehaviorFile(false);
            Assert.True(hkSaveChangesForm.AreAnyFilesDirty());

            new hkSaveAllCommand().Execute();

            Assert.True(File.Exists(InProject("Characters", "Character.hkc")) && File.Exists(InProject("Behaviors", "Behavior.hkb")));
            Assert.False(hkSaveChangesForm.AreAnyFilesDirty());
        }

        [Theory]
        [InlineData("m_okButton", true)]
        [InlineData("m_cancelButton", false)]
        public void CloseAsksToSaveAndStopsWhenCancelled(string button, bool closed)
        {
            NewProject();
            // The unsaved character makes closing ask about saving; OK saves and closes, while
            // Cancel leaves the project open and the file unwritten.
            hkDataStore.CreateCharacter(true);

            UiTest.Drive<hkSaveChangesForm>(() => new hkCloseProjectCommand(true).Execute(), f => UiTest.Click(f, button));

            Assert.Equal(closed, !hkDataStore.ProjectLoaded);
            Assert.Equal(closed, File.Exists(InProject("Characters", "Character.hkc")));
        }

        [Fact]
        public void NewBehaviorIsPlayedByTheCharacter()
        {
            NewProject();
            hkDataStore.CreateCharacter(true);
            hkCharacter character = hkDataStore.CurrentCharacter;

            new hkAddNewBehaviorToCharacterCommand(character).Execute();

            hkRefFile file = character.BehaviorFile[0];
            // The new behavior file takes the default name Behavior.hkb and is linked to the
            // character through a state machine of priority 1.
            Assert.Equal(new[] { "Behavior.hkb" }, Names(hkDataStore.Behaviors));
            Assert.Equal(1, character.StateMachine[0].Priority);
            Assert.Same(file, character.StateMachine[0].GetRefFile());
            // Both the behavior file and the character's own file must be marked dirty, because
            // both changed.
            Assert.True(file.Dirty && character.GetRefFile().Dirty);
        }

        [Fact]
        public void NewCharacterGetsAFreeNameAndBecomesCurrent()
        {
            NewProject();
            new hkNewCharacterCommand().Execute();
            new hkNewCharacterCommand().Execute();

            // The second character cannot reuse Character.hkc, so it gets the suffix 1, and it
            // becomes the current character.
            Assert.Equal(new[] { "Character.hkc", "Character1.hkc" }, Names(hkDataStore.Characters));
            Assert.Same(hkDataStore.Characters.ChildFiles[1].ChildItems[0], hkDataStore.CurrentCharacter);
        }

        // A saved behavior with one state, named State.
        private hkStateMachine SavedBehavior()
        {
            // The root state machine of a new behavior file; an empty state is added to it and the
            // whole project is saved, so the file on disk holds that state.
            hkStateMachine root = (hkStateMachine)hkDataStore.CreateBehaviorFile(false).EnumItems(typeof(hkStateMachine))[0];
            new hkAddEmptyStateCommand(root).Execute();
            hkDataStore.SaveProject(null);
            return root;
        }

        [Fact]
        public void FileChangedOnDiskIsReadAgain()
        {
            NewProject();
            hkStateMachine root = SavedBehavior();
            string path = root.GetRefFile().LongFilename;
            // Renames the state in the saved XML directly on disk, outside the data store.
            File.WriteAllText(path, File.ReadAllText(path).Replace("Name=\"State\"", "Name=\"Edited\""));

            // Refreshing the file's first item reads the file again, so the in-memory state takes
            // the edited name.
            new hkRefreshNodeCommand(root.GetRefFile().ChildItems[0]).Execute();

            Assert.Equal("Edited", root.States[0].Name);
        }

        [Theory]
        [InlineData("Yes", "State")]
        [InlineData("No", "Changed")]
        public void RefreshAsksBeforeChangesAreLost(string answer, string name)
        {
            NewProject();
            hkStateMachine root = SavedBehavior();
            // An unsaved change means refreshing would lose it, so a question is asked: Yes
            // reloads the name State, and No keeps Changed.
            root.States[0].Name = "Changed";

            UiTest.AnswerMessageBox(() => new hkRefreshNodesCommand(new hkBaseNode[] { root.GetRefFile().ChildItems[0] }).Execute(), answer);

            Assert.Equal(name, root.States[0].Name);
        }

        [Fact]
        public void FolderRefreshTakesInNewFilesAndDropsGoneOnes()
        {
            NewProject();
            string path = SavedBehavior().GetRefFile().LongFilename;
            // The disk now has Copy.hkb and no longer has the original, so refreshing the folder
            // must add the one and drop the other.
            File.Copy(path, InProject("Behaviors", "Copy.hkb"));
            File.Delete(path);

            new hkRefreshFolderCommand("Behaviors").Execute();

            Assert.Equal(new[] { "Copy.hkb" }, Names(hkDataStore.Behaviors));
        }

        [Theory]
        [InlineData("m_okButton", true)]
        [InlineData("m_cancelButton", false)]
        public void ReadOnlyFileIsSavedOnlyWhenMadeWritable(string button, bool saved)
        {
            NewProject();
            hkRefFile file = SavedBehavior().GetRefFile();
            // The in-memory change makes the file dirty, while the read-only attribute blocks
            // writing it.
            file.ChildItems[0].Name = "Changed";
            File.SetAttributes(file.LongFilename, FileAttributes.ReadOnly);

            // Saving opens the read-only dialog: OK clears the attribute and writes the change,
            // and Cancel leaves the file untouched and dirty.
            UiTest.Drive<hkChangeRWForm>(() => hkSaveChangesForm.QuickSaveAllModified(), f => UiTest.Click(f, button));

            Assert.Equal(saved, !file.Dirty);
            Assert.Equal(saved, File.ReadAllText(file.LongFilename).Contains("Changed"));
            Assert.Equal(saved, (File.GetAttributes(file.LongFilename) & FileAttributes.ReadOnly) == 0);
        }

        [Fact]
        public void DeletedFileLeavesDiskProjectAndCharacter()
        {
            NewProject();
            hkDataStore.CreateCharacter(true);
            hkCharacter character = hkDataStore.CurrentCharacter;
            character.AddNewBehaviorToCharacter(false);
            hkDataStore.SaveProject(null);

            // Deletion removes the file from disk and from the Behaviors folder, and clears both
            // of the character's references to it.
            hkCommand delete = new hkDeleteFromProjectAndServerCommand(character.BehaviorFile[0]);
            Assert.True(delete.Enabled);
            delete.Execute();

            Assert.False(File.Exists(InProject("Behaviors", "Behavior.hkb")));
            Assert.Empty(Names(hkDataStore.Behaviors));
            Assert.Equal(0, character.BehaviorFile.RefCount + character.StateMachine.RefCount);
            // The character lost its references, so its own file is left dirty.
            Assert.True(character.GetRefFile().Dirty);
        }

        [Fact]
        public void ForceExportOverwritesAReadOnlyTargetThatExportLeaves()
        {
            NewProject();
            hkStateMachine root = SavedBehavior();
            string target = InProject("Exports", "Behavior.hkb.xml");
            // The first export writes Exports\Behavior.hkb.xml and lists it under Exports.
            new hkExportAllCommand().Execute();
            Assert.Contains("Name=\"State\"", File.ReadAllText(target));
            Assert.Equal(new[] { "Behavior.hkb.xml" }, Names(hkDataStore.Exports));

            // With the target read-only, a plain export leaves the old text in place even though
            // the behavior was renamed and saved.
            File.SetAttributes(target, FileAttributes.ReadOnly);
            root.States[0].Name = "Moved";
            hkDataStore.SaveProject(null);
            new hkExportAllCommand().Execute();
            Assert.DoesNotContain("Moved", File.ReadAllText(target));

            // A forced export writes over the read-only target, so the new name appears.
            new hkForceExportAllCommand().Execute();
            Assert.Contains("Name=\"Moved\"", File.ReadAllText(target));
        }
    }
}
