/*
 * Builds behavior files in a temporary folder per test and checks the node graph kept by
 * hkDataStore. The tests cover unique default names, parent links made by uses, deletion clearing
 * every reference, transition links, nested searches, and a write and read round trip. Most tests
 * run a command with Execute and then inspect reference lists such as States, Transitions and
 * ParentNodes through RefCount, indexing and DerefAll. Create makes each node in the same file as
 * a given node, so references stay within one file.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Xunit;

namespace LanroRen.Tests
{
    /// <summary>
    /// The behavior data model, through the commands where one does the job without a dialog.
    /// </summary>
    public class ModelTests : DataStoreFiles
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own folder name; the
        /// folder is created only when a test saves.
        /// </summary>
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "ModelTests" + Guid.NewGuid().ToString("N"));

        public override void Dispose()
        {
            base.Dispose();
            // The folder is deleted with all its contents, and only if a test actually created it.
            if (Directory.Exists(m_folder))
            {
                Directory.Delete(m_folder, true);
            }
        }

        // The root state machine of a new behavior file in the Behaviors folder.
        private hkStateMachine NewBehavior(string name)
        {
            // Keeping behavior files under m_folder lets Dispose remove them.
            return NewBehavior(Path.Combine(m_folder, "Behaviors"), name + ".hkb");
        }

        private static T Create<T>(hkBaseNode inFileOf) where T : hkBaseNode
        {
            return (T)hkDataStore.CreateObject(typeof(T), inFileOf.GetRefFile(), 50);
        }

        [Fact]
        public void NewNodesGetNamesUniqueInTheirFile()
        {
            hkStateMachine walk = NewBehavior("Walk");
            // A second file shows that numbering restarts per file, since Run's first state is
            // "State" again.
            hkStateMachine run = NewBehavior("Run");

            new hkAddEmptyStateCommand(walk).Execute();
            new hkAddEmptyStateCommand(walk).Execute();
            new hkAddEmptyStateCommand(run).Execute();
            new hkAddVariableCommand(hkVariableTypeEnum.Int32, walk).Execute();
            new hkAddVariableCommand(hkVariableTypeEnum.Int32, walk).Execute();

            Assert.Equal(new[] { "State", "State1" }, walk.States.DerefAll().Select(state => state.Name));
            Assert.Equal("State", run.States[0].Name);
            // Variables are numbered apart from states, so the first variable carries no suffix.
            Assert.Equal(new[] { "Int32Variable", "Int32Variable1" }, walk.GetRefFile().EnumItems(typeof(hkFloatVariable)).Cast<hkFloatVariable>().Select(variable => variable.Name));
        }

        [Fact]
        public void AUseShowsInParentNodesAndGoesWithRemoveThisUse()
        {
            hkStateMachine root = NewBehavior("Walk");
            hkBlend first = Create<hkBlend>(root);
            hkBlend second = Create<hkBlend>(root);
            hkClip clip = Create<hkClip>(root);
            first.AddNodeToBlend(clip);
            // Each use adds the using blend to the clip's ParentNodes, in the order the uses were
            // added.
            second.AddNodeToBlend(clip);
            Assert.Equal(new hkBaseNode[] { first, second }, clip.ParentNodes.DerefAll());

            // Removing one use drops the link in both directions, and the clip stays in the file.
            new hkRemoveThisUseCommand(clip, first).Execute();

            Assert.Equal(new hkBaseNode[] { second }, clip.ParentNodes.DerefAll());
            Assert.Equal(0, first.Generators.RefCount);
            Assert.Same(root.GetRefFile(), clip.GetRefFile());

            // Without a use left, the node is deleted.
            new hkRemoveThisUseCommand(clip, second).Execute();

            // A null file marks the clip as deleted.
            Assert.Null(clip.GetRefFile());
        }

        [Fact]
        public void ADeletedNodeLeavesEveryListThatUsedIt()
        {
            hkStateMachine root = NewBehavior("Walk");
            hkEvent jump = Create<hkEvent>(root);
            hkEventTrigger trigger = Create<hkEventTrigger>(root);
            root.AddEvent(jump);
            // Referencing jump records the trigger in jump's ParentNodes.
            trigger.Event.AddRef(jump.ParentNodes);
            hkTransition transition = root.AddTransition(null, root.AddState(null, Point.Empty), jump, null, false);
            // The event is selected too, so deleting it must also clear the selection.
            hkDataStore.Selection.SelectFromScratch(jump);

            new hkDeleteNodeCommand(jump).Execute();

            // The event is referenced from four places (events list, trigger, transition,
            // selection), and all four must be emptied.
            Assert.Equal(new[] { 0, 0, 0, 0 }, new[] { root.Events.RefCount, trigger.Event.RefCount, transition.Event.RefCount, hkDataStore.Selections.RefCount });
            Assert.Empty(root.GetRefFile().EnumItems(typeof(hkEvent)));
        }

        [Fact]
        public void ADeletedStateTakesItsTransitionsAlongSoNoneBecomesAWildCard()
        {
            hkStateMachine root = NewBehavior("Walk");
            hkState idle = root.AddState(null, Point.Empty);
            hkState walk = root.AddState(null, Point.Empty);
            root.AddTransition(idle, walk, null, null, false);

            new hkDeleteNodeCommand(idle).Execute();

            // A transition left without a source would read as a wildcard into walk, so the
            // transition must go entirely.
            Assert.Equal(0, root.Transitions.RefCount);
            Assert.Equal(0, walk.TransitionsIn.RefCount);
            // An empty StartState also shows the start reference is not moved on to walk.
            Assert.Equal(0, root.StartState.RefCount);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void AddTransitionLinksBothStatesOrOnlyTheTargetOfAWildCard(bool withSource)
        {
            hkStateMachine root = NewBehavior("Walk");
            hkState idle = root.AddState(null, Point.Empty);
            hkState walk = root.AddState(null, Point.Empty);

            // A null source makes a wildcard transition, which has no StateFrom entry.
            hkTransition transition = root.AddTransition(withSource ? idle : null, walk, Create<hkEvent>(root), null, false);

            Assert.Equal(withSource ? new[] { idle } : new hkState[0], transition.StateFrom.DerefAll());
            Assert.Equal(withSource ? 1 : 0, idle.TransitionsOut.RefCount);
            Assert.Same(transition, walk.TransitionsIn[0]);
            Assert.Equal(new hkBaseNode[] { root }, transition.ParentNodes.DerefAll());
            // A transition is no parent of its states.
            Assert.Equal(new hkBaseNode[] { root }, walk.ParentNodes.DerefAll());
        }

        [Fact]
        public void NestedNodesAreSearchedForClipsAndForCircularDependencies()
        {
            // root > outer state > machine > state > blend > two clips; root > other state > clip.
            hkStateMachine root = NewBehavior("Walk");
            hkStateMachine machine = Create<hkStateMachine>(root);
            hkBlend blend = Create<hkBlend>(root);
            hkClip[] nested = { Create<hkClip>(root), Create<hkClip>(root) };
            blend.AddNodeToBlend(nested[0]);
            blend.AddNodeToBlend(nested[1]);
            machine.AddState(blend, Point.Empty);
            root.AddState(Create<hkClip>(root), Point.Empty);
            hkState outer = root.AddState(machine, Point.Empty);

            // Only the subtree under outer is searched, so the clip under the other state is not
            // selected.
            new hkSelectClipsWithinStatesCommand(new[] { outer }).Execute();
            // The candidates mix ancestors of blend (root, outer), blend itself, an unrelated new
            // blend, and one of blend's child clips.
            List<hkIRefBase> circular = hkDataStore.GetCircularDependencies(blend, new List<hkIRefBase> {
                root.RefEntryPoint, Create<hkBlend>(root).RefEntryPoint, blend.RefEntryPoint, nested[0].RefEntryPoint, outer.RefEntryPoint });

            Assert.Equal(nested, hkDataStore.Selections.DerefAll());
            // Only blend and the nodes above it remain, in the order given; the child clip and the
            // unrelated blend drop out.
            Assert.Equal(new hkIRefBase[] { root.RefEntryPoint, blend.RefEntryPoint, outer.RefEntryPoint }, circular);
        }

        [Fact]
        public void ABehaviorFileReadBackEqualsWhatWasWrittenReferencesIncluded()
        {
            hkRefFile animations = new hkRefFile(Path.Combine(m_folder, "Animations", "Run.hkx"), new hkAnimation());
            // Registering the animation file lets the clip's reference resolve, on reading back,
            // to this same hkAnimation object.
            hkDataStore.Animations.ChildFiles.AddRef(animations.RefEntryPoint);
            hkAnimation run = (hkAnimation)animations.ChildItems[0];
            hkStateMachine root = NewBehavior("Walk");
            hkRefFile behavior = root.GetRefFile();
            hkClip clip = hkDataStore.CreateClips(behavior, new[] { run })[0];
            clip.Duration = 0.1f;
            hkCustomGenerator selector = Create<hkCustomGenerator>(root);
            selector.CustomNodeType = "Manual Selector Generator";
            // RebuildNew is called after CustomNodeType is set, and it builds the parameter list
            // that holds m_generators.
            selector.RebuildNew();
            hkRefMaker<hkBaseNode> choice = new hkRefMaker<hkBaseNode>();
            // The choice references the clip, which records the selector's link in the clip's
            // ParentNodes.
            choice.AddRef(clip.ParentNodes);
            ((hkList<object>)selector.ParameterList.GetValue("m_generators")).Add(choice);
            hkState running = root.AddState(selector, new Point(10, 20));
            hkState idle = root.AddState(null, Point.Empty);
            root.AddTransition(running, idle, Create<hkEvent>(root), null, false);
            // This wildcard transition into running has no source state.
            root.AddTransition(null, running, null, null, false);
            string written = behavior.WriteToString();

            // The copy starts with the same filename and no nodes, and is filled from the written
            // text.
            hkRefFile copy = new hkRefFile(behavior.LongFilename);
            copy.ReadFromString(written);

            // Identical output shows that nothing was lost or reordered on the way through.
            Assert.Equal(written, copy.WriteToString());
            hkStateMachine copiedRoot = (hkStateMachine)copy.EnumItems(null, null, 1, 1)[0];
            hkClip copiedClip = (hkClip)copy.EnumItems(typeof(hkClip))[0];
            Assert.Same(run, copiedClip.Animation[0]);
            Assert.Contains(copiedClip, run.ParentNodes.DerefAll());
            // The copy's first state is also its start state.
            Assert.Same(copiedRoot.States[0], copiedRoot.StartState[0]);
            hkList<object> choices = (hkList<object>)((hkCustomGenerator)copiedRoot.States[0].Child).ParameterList.GetValue("m_generators");
            Assert.Same(copiedClip, ((hkRefMaker<hkBaseNode>)choices[0])[0]);

            // Read back in place from disk, the file keeps its node objects and is clean again.
            Directory.CreateDirectory(m_folder);
            behavior.Save(Path.Combine(m_folder, "saved.hkb"));
            hkDataStore.DeleteObject(idle);
            running.Name = "Sprint";
            // The file is changed in memory after saving and before loading, so Load must bring
            // back the saved content.
            behavior.Load(Path.Combine(m_folder, "saved.hkb"));

            Assert.False(behavior.Dirty);
            Assert.Same(running, root.States[0]);
            // The state takes back the name it had when saved.
            Assert.Equal("CustomGenerator", running.Name);
            // The deleted state idle and its transition are back, giving two states and two
            // transitions.
            Assert.Equal(new[] { 2, 2 }, new[] { root.States.RefCount, root.Transitions.RefCount });
        }
    }
}
