using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using hkManagedDataModel;
using Xunit;

namespace LanroRen.Tests
{
    /// <summary>
    /// The commands of the menus, each through its command as a click runs it.
    /// </summary>
    public class CommandsTests : DataStoreFiles
    {
        private readonly hkStateMachine m_root;
        private readonly hkRefFile m_file;

        public CommandsTests()
        {
            // Each test gets a fresh behavior, and new nodes are made in its file.
            m_root = NewBehavior(Path.GetTempPath(), "Walk.hkb");
            m_file = m_root.GetRefFile();
        }

        private T Create<T>() where T : hkBaseNode
        {
            // The result is cast to T, so an object of another type throws InvalidCastException
            // here.
            return (T)hkDataStore.CreateObject(typeof(T), m_file, 50);
        }

        [Fact]
        public void WrapInsideBlendPutsTheBlendInTheNodesPlace()
        {
            hkClip clip = Create<hkClip>();
            hkState state = m_root.AddState(clip, Point.Empty);

            new hkWrapInsideNodeCommand(clip, state, hkClassEnum.hkbBlender).Execute();

            // The state's child is now the blend, with the clip as its first generator, and the
            // selection holds only the blend.
            hkBlend blend = (hkBlend)state.Child;
            Assert.Same(clip, blend.Generators[0]);
            Assert.Equal(new hkBaseNode[] { blend }, hkDataStore.Selections.DerefAll());
        }

        [Fact]
        public void WrapInsideSelectorAddsTheNodeToItsGenerators()
        {
            hkClip clip = Create<hkClip>();
            hkState state = m_root.AddState(clip, Point.Empty);

            // The selector form takes a template name, the list field to put the node in and a
            // name suffix. The expected name "Clip Selector" ends with the suffix passed here.
            new hkWrapInsideNodeCommand(clip, state, "Manual Selector Generator", "m_generators", " Selector").Execute();

            hkCustomGenerator selector = (hkCustomGenerator)state.Child;
            Assert.Equal("Clip Selector", selector.Name);
            // Entries of the generators list are hkRefMaker wrappers, indexed with [0] to reach
            // the node. The clip's ParentNodes pointing back at the selector shows the link is
            // kept on both sides.
            hkList<object> generators = (hkList<object>)selector.ParameterList.GetValue("m_generators");
            Assert.Same(clip, ((hkRefMaker<hkBaseNode>)generators[0])[0]);
            Assert.Same(selector, clip.ParentNodes[0]);
        }

        [Fact]
        public void RemoveFromChainPutsTheChildInPlaceAndDeletesTheUnusedGenerator()
        {
            hkClip clip = Create<hkClip>();
            hkModifierGenerator generator = Create<hkModifierGenerator>();
            // Links the clip under the generator, so the clip starts with the generator as a
            // parent.
            generator.ChildNode.AddRef(clip.ParentNodes);
            hkState state = m_root.AddState(generator, Point.Empty);

            new hkRemoveFromChainCommand(generator, state).Execute();

            Assert.Same(clip, state.Child);
            Assert.Null(generator.GetRefFile());
            // A RefCount of 1 means the generator's link to the clip did not outlive its removal
            // from the chain.
            Assert.Equal(1, clip.ParentNodes.RefCount);
        }

        [Fact]
        public void SelectClipsWithinStatesRootOnlySelectsOnlyRootClips()
        {
            hkClip rootClip = Create<hkClip>();
            hkBlend blend = Create<hkBlend>();
            blend.AddNodeToBlend(Create<hkClip>());
            // One state holds a clip directly and the other holds a blend with a clip inside. Only
            // the first clip is expected in the selection.
            hkState[] states = { m_root.AddState(rootClip, Point.Empty), m_root.AddState(blend, Point.Empty) };

            new hkSelectClipsWithinStatesRootOnlyCommand(states).Execute();

            Assert.Equal(new hkBaseNode[] { rootClip }, hkDataStore.Selections.DerefAll());
        }

        [Fact]
        public void RaiseEventIsDisabledWithoutSimulationAndSaysSo()
        {
            hkEvent jump = Create<hkEvent>();
            jump.Name = "Jump";
            hkRaiseEventCommand command = new hkRaiseEventCommand(jump);

            command.Execute();

            // Execute does not throw. Afterwards Enabled is false and the last log entry names the
            // event "Jump".
            Assert.False(command.Enabled);
            Assert.Contains("Event \"Jump\" was not raised", hkDataStore.Log.Entries.Last());
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void OpenContainingFolderNeedsTheFilesFolderOnDisk(bool onDisk)
        {
            // When onDisk is false, the folder is a fresh Guid subfolder of the temp folder that
            // the test never creates. Enabled is expected to follow whether the folder exists.
            string folder = onDisk ? Path.GetTempPath() : Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            hkRefFile file = new hkRefFile(Path.Combine(folder, "Walk.hkx"), new hkAnimation());

            Assert.Equal(onDisk, new hkOpenContainingFolderCommand(file.ChildItems[0]).Enabled);
        }

        [Fact]
        public void UserGuideNamesThePageItWasAskedFor()
        {
            hkState state = m_root.AddState(null, Point.Empty);

            new hkDisplayUserGuideCommand(state, "English").Execute();

            // The page path is the base directory, then UserGuide, then the language passed, then
            // the node's type name with .html. Equal compares the whole log message.
            string page = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UserGuide", "English", "hkState.html");
            Assert.Equal("Warning: No user guide is installed: " + page + " was asked for.", hkDataStore.Log.Entries.Last());
        }

        [Fact]
        public void AssignNodeToStateDeletesTheReplacedChildOnceUnused()
        {
            hkClip oldClip = Create<hkClip>();
            hkClip newClip = Create<hkClip>();
            hkState state = m_root.AddState(oldClip, Point.Empty);

            // The command shows a message box during Execute, and "Yes" lets the replacement go
            // ahead.
            UiTest.AnswerMessageBox(() => new hkAssignNodeToStateCommand(state, newClip).Execute(), "Yes");

            Assert.Same(newClip, state.Child);
            Assert.Null(oldClip.GetRefFile());
        }

        [Fact]
        public void KeyboardShortcutListShowsTheMenusShortcuts()
        {
            using (hkMainForm form = new hkMainForm())
            {
                form.Show();
                ToolStripMenuItem file = (ToolStripMenuItem)form.MainMenuStrip.Items[0];
                // Adds an item with Ctrl+S to the first menu so the listing has a shortcut to
                // show.
                file.DropDownItems.Add(new ToolStripMenuItem("Save All") { ShortcutKeys = Keys.Control | Keys.S });

                // AnswerMessageBox returns the text of the box it answered, which is compared
                // whole against the single listing line.
                string text = UiTest.AnswerMessageBox(() => new hkDisplayKeyboardShortcutListCommand().Execute(), "OK");

                Assert.Equal("File > Save All: Ctrl+S", text);
            }
        }

        [Fact]
        public void AutoRenameWithChildrenNamesTheClipAfterItsAnimationAndTheStateAfterTheClip()
        {
            hkClip clip = Create<hkClip>();
            clip.AssignAnimation(AddAnimation("Run"));
            hkState state = m_root.AddState(clip, Point.Empty);

            UiTest.AnswerMessageBox(() => new hkAutoRenameNodeCommand(state).Execute(), "Yes");

            // After the prompt is answered, both the clip and the state take the name "Run", the
            // name of the clip's animation.
            Assert.Equal(new[] { "Run", "Run" }, new[] { clip.Name, state.Name });
        }

        [Fact]
        public void MakeUniqueGivesTheParentACopyOfTheSharedNode()
        {
            hkClip clip = Create<hkClip>();
            clip.AssignAnimation(AddAnimation("Run"));
            hkBlend[] blends = { Create<hkBlend>(), Create<hkBlend>() };
            // Both blends share one clip, so it starts with two parents.
            Array.ForEach(blends, blend => blend.AddNodeToBlend(clip));

            new hkMakeUniqueCommand(clip, blends[1]).Execute();

            hkClip copy = (hkClip)blends[1].Generators[0];
            Assert.NotSame(clip, copy);
            // The copy gets a new node name but keeps the same animation, and the original keeps
            // only the first blend as a parent.
            Assert.Equal(new[] { "Clip1", "Run" }, new[] { copy.Name, copy.Animation[0].Name });
            Assert.Equal(1, clip.ParentNodes.RefCount);
        }

        [Fact]
        public void AddClipsToBlendAddsTheGivenClips()
        {
            hkBlend blend = Create<hkBlend>();
            hkClip[] clips = { Create<hkClip>(), Create<hkClip>() };

            new hkAddClipsToBlendCommand(blend, clips).Execute();

            // The blend's generators are the given clips, in the order given.
            Assert.Equal(clips, blend.Generators.DerefAll());
        }

        [Fact]
        public void AddClipToStateMakesAClipOfTheChosenAnimation()
        {
            AddAnimation("Walk");
            AddAnimation("Run");
            hkState state = m_root.AddState(null, Point.Empty);

            // Drive runs the command and passes the dialog it opens to the handler, which picks
            // "Run" out of the two animations.
            UiTest.Drive<hkDialogForm>(() => new hkAddClipToStateCommand(state).Execute(), form => UiTest.ChooseAndOk(form, "Run"));

            Assert.Equal("Run", ((hkClip)state.Child).Animation[0].Name);
        }

        [Fact]
        public void AddStateWithBehaviorReferenceReferencesTheChosenBehavior()
        {
            hkRefFile other = new hkRefFile(Path.Combine(Path.GetTempPath(), "Jump.hkb"), new hkFileBaseNode());
            // Registering the other file with the data store's behaviors is what makes "Jump.hkb"
            // a choice in the dialog.
            hkDataStore.Behaviors.ChildFiles.AddRef(other.RefEntryPoint);

            UiTest.Drive<hkDialogForm>(() => new hkAddStateWithBehaviorFileReferenceCommand(m_root).Execute(), form => UiTest.ChooseAndOk(form, "Jump.hkb"));

            hkBehaviorFileReference reference = (hkBehaviorFileReference)m_root.States[0].Child;
            Assert.Same(other, reference.BehaviorFile[0]);
        }

        [Fact]
        public void AddStateWithModifierGeneratorJoinsTheChosenGeneratorAndModifier()
        {
            hkClip clip = Create<hkClip>();

            // The two handlers take the two dialogs in the order they open: first the generator
            // ("Clip"), then the modifier ("(New").
            UiTest.Drive<hkDialogForm>(() => new hkAddStateWithModifierGeneratorCommand(m_root).Execute(),
                form => UiTest.ChooseAndOk(form, "Clip"), form => UiTest.ChooseAndOk(form, "(New"));

            hkModifierGenerator generator = (hkModifierGenerator)m_root.States[0].Child;
            Assert.Same(clip, generator.ChildNode[0]);
            Assert.IsType<hkCustomModifier>(generator.ChildModifier[0]);
        }

        [Fact]
        public void AssignChildToModifierGeneratorTakesTheChosenGenerator()
        {
            hkModifierGenerator generator = Create<hkModifierGenerator>();
            hkBlend blend = Create<hkBlend>();

            UiTest.Drive<hkDialogForm>(() => new hkAssignChildToModifierGeneratorCommand(generator).Execute(), form => UiTest.ChooseAndOk(form, "Blend"));

            Assert.Same(blend, generator.ChildNode[0]);
        }

        [Fact]
        public void AddModifierOnAStateWithAClipWrapsTheClipAndAddsTheChosenModifier()
        {
            hkClip clip = Create<hkClip>();
            hkState state = m_root.AddState(clip, Point.Empty);

            // Only the modifier is chosen, and the clip already under the state becomes the
            // generator's child.
            UiTest.Drive<hkDialogForm>(() => new hkAddModifierCommand(state).Execute(), form => UiTest.ChooseAndOk(form, "(New"));

            hkModifierGenerator generator = (hkModifierGenerator)state.Child;
            Assert.Same(clip, generator.ChildNode[0]);
            Assert.IsType<hkCustomModifier>(generator.ChildModifier[0]);
        }

        [Fact]
        public void WildCardOnSelectedStatesAddsATransitionIntoEachAndShowsIt()
        {
            hkState[] states = { m_root.AddState(null, Point.Empty), m_root.AddState(null, Point.Empty) };
            List<object> shown = new List<object>();
            // The receiver collects the objects passed as the first parameter of each
            // "ObjectsAdded" message.
            Func<object, string, object, object, object, object> receive = (s, m, p1, p2, p3) => { if (m == "ObjectsAdded") shown.AddRange((object[])p1); return null; };
            hkMessagePump.AddReceiver(receive);
            hkDataStore.AutoCreateEvents = true;
            try
            {
                UiTest.ClickMenu(hkContextMenuFactory.CreateFromMultipleBaseNodes(states, null).Items, "Wild-Card");
            }
            finally
            {
                hkDataStore.AutoCreateEvents = false;
                hkMessagePump.RemoveReceiver(receive);
            }

            hkTransition[] transitions = m_root.Transitions.DerefAll();
            // Each transition leads into the matching state, in order.
            Assert.Equal(states, transitions.Select(transition => transition.StateTo[0]));
            // Every new transition must be among the objects that were announced as added.
            Assert.Subset(new HashSet<object>(shown), new HashSet<object>(transitions));
        }

        [Fact]
        public void AttributesFolderMenuAddsAnAttribute()
        {
            // Clicks "Add Attribute" on the folder menu built for "Attributes" under the root,
            // which gives the root its first attribute.
            UiTest.ClickMenu(hkContextMenuFactory.CreateFromFolderName("Attributes", m_root).Items, "Add Attribute");

            Assert.IsType<hkAttribute>(m_root.Attributes[0]);
        }
    }
}
