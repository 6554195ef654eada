using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using hkManagedDataModel;
using Xunit;

namespace LanroRen.Tests
{
    /// <summary>
    /// The behavior data model: nodes, references, files, through the commands where one does the job.
    /// </summary>
    public class ModelTests : IDisposable
    {
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "ModelTests" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            foreach (hkRefDirectory folder in hkDataStore.Root.ChildDirectories)
            {
                folder.ChildFiles.ClearRefs();
            }
            if (Directory.Exists(m_folder))
            {
                Directory.Delete(m_folder, true);
            }
        }

        // A behavior file in the Behaviors folder with its root state machine.
        private hkStateMachine NewBehavior(string name)
        {
            hkRefFile file = new hkRefFile(Path.Combine(m_folder, "Behaviors", name + ".hkb"), new hkFileBaseNode());
            hkDataStore.Behaviors.ChildFiles.AddRef(file.RefEntryPoint);
            hkStateMachine root = (hkStateMachine)hkDataStore.CreateObject(hkClassEnum.StateMachine, file, 50);
            root.Priority = 1;
            return root;
        }

        private static T Create<T>(hkBaseNode inFileOf) where T : hkBaseNode
        {
            return (T)hkDataStore.CreateObject(typeof(T), inFileOf.GetRefFile(), 50);
        }

        [Fact]
        public void NewNodesGetNamesUniqueInTheirFile()
        {
            hkStateMachine walk = NewBehavior("Walk");
            hkStateMachine run = NewBehavior("Run");

            new hkAddEmptyStateCommand(walk).Execute();
            new hkAddEmptyStateCommand(walk).Execute();
            new hkAddEmptyStateCommand(run).Execute();
            new hkAddVariableCommand(hkVariableTypeEnum.Int32, walk).Execute();
            new hkAddVariableCommand(hkVariableTypeEnum.Int32, walk).Execute();

            Assert.Equal(new[] { "State", "State1" }, walk.States.DerefAll().Select(state => state.Name));
            Assert.Equal("State", run.States[0].Name);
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
            second.AddNodeToBlend(clip);
            Assert.Equal(new hkBaseNode[] { first, second }, clip.ParentNodes.DerefAll());

            new hkRemoveThisUseCommand(clip, first).Execute();

            Assert.Equal(new hkBaseNode[] { second }, clip.ParentNodes.DerefAll());
            Assert.Equal(0, first.Generators.RefCount);
            Assert.Same(root.GetRefFile(), clip.GetRefFile());

            // The last use removed deletes the node.
            new hkRemoveThisUseCommand(clip, second).Execute();

            Assert.Null(clip.GetRefFile());
            Assert.DoesNotContain(clip, root.GetRefFile().EnumItems(typeof(hkClip)));
        }

        [Fact]
        public void ADeletedNodeLeavesEveryListThatUsedIt()
        {
            hkStateMachine root = NewBehavior("Walk");
            hkEvent jump = Create<hkEvent>(root);
            hkEventTrigger trigger = Create<hkEventTrigger>(root);
            root.AddEvent(jump);
            trigger.Event.AddRef(jump.ParentNodes);
            hkTransition transition = root.AddTransition(null, root.AddState(null, System.Drawing.Point.Empty), jump, new hkTransitionSetupInfo(), false);
            hkDataStore.Selection.SelectFromScratch(jump);

            new hkDeleteNodeCommand(jump).Execute();

            Assert.Equal(0, root.Events.RefCount);
            Assert.Equal(0, trigger.Event.RefCount);
            Assert.Equal(0, transition.Event.RefCount);
            Assert.Equal(0, hkDataStore.Selections.RefCount);
            Assert.Empty(root.GetRefFile().EnumItems(typeof(hkEvent)));
        }

        [Fact]
        public void ADeletedStateTakesItsTransitionsAlong()
        {
            hkStateMachine root = NewBehavior("Walk");
            hkState idle = root.AddState(null, System.Drawing.Point.Empty);
            hkState walk = root.AddState(null, System.Drawing.Point.Empty);
            hkTransition toWalk = root.AddTransition(idle, walk, null, new hkTransitionSetupInfo(), false);

            new hkDeleteNodeCommand(idle).Execute();

            Assert.Equal(0, root.Transitions.RefCount);
            Assert.Null(toWalk.GetRefFile());
            Assert.Equal(0, walk.TransitionsIn.RefCount);
            Assert.Equal(0, root.StartState.RefCount);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void AddTransitionLinksBothStatesOrOnlyTheTargetForAWildCard(bool withSource)
        {
            hkStateMachine root = NewBehavior("Walk");
            hkState idle = root.AddState(null, System.Drawing.Point.Empty);
            hkState walk = root.AddState(null, System.Drawing.Point.Empty);
            hkEvent go = Create<hkEvent>(root);

            hkTransition transition = root.AddTransition(withSource ? idle : null, walk, go, new hkTransitionSetupInfo(), false);

            Assert.Equal(withSource ? new[] { idle } : new hkState[0], transition.StateFrom.DerefAll());
            Assert.Equal(withSource ? 1 : 0, idle.TransitionsOut.RefCount);
            Assert.Same(walk, transition.StateTo[0]);
            Assert.Same(transition, walk.TransitionsIn[0]);
            Assert.Same(go, transition.Event[0]);
            Assert.Equal(new hkBaseNode[] { root }, transition.ParentNodes.DerefAll());
            // A transition is not a parent of its states.
            Assert.Equal(new hkBaseNode[] { root }, walk.ParentNodes.DerefAll());
        }

        // root > outer state > machine > inner state > blend > two clips; root > other state > third clip.
        private hkState NestedClips(out hkClip[] nested, out hkBlend blend, out hkStateMachine root)
        {
            root = NewBehavior("Walk");
            hkStateMachine machine = Create<hkStateMachine>(root);
            blend = Create<hkBlend>(root);
            nested = new[] { Create<hkClip>(root), Create<hkClip>(root) };
            blend.AddNodeToBlend(nested[0]);
            blend.AddNodeToBlend(nested[1]);
            machine.AddState(blend, System.Drawing.Point.Empty);
            root.AddState(Create<hkClip>(root), System.Drawing.Point.Empty);
            return root.AddState(machine, System.Drawing.Point.Empty);
        }

        [Fact]
        public void ClipsWithinAStateAreFoundThroughNestedNodes()
        {
            hkClip[] nested;
            hkBlend blend;
            hkStateMachine root;
            hkState outer = NestedClips(out nested, out blend, out root);

            new hkSelectClipsWithinStatesCommand(new[] { outer }).Execute();

            Assert.Equal(nested, hkDataStore.Selections.DerefAll());
        }

        [Fact]
        public void NodesAtOrAboveTheTargetAreCircularDependencies()
        {
            hkClip[] nested;
            hkBlend blend;
            hkStateMachine root;
            hkState outer = NestedClips(out nested, out blend, out root);
            hkBlend other = Create<hkBlend>(root);
            List<hkIRefBase> targets = new List<hkIRefBase> { root.RefEntryPoint, other.RefEntryPoint, blend.RefEntryPoint, nested[0].RefEntryPoint, outer.RefEntryPoint };

            List<hkIRefBase> circular = hkDataStore.GetCircularDependencies(blend, targets);

            Assert.Equal(new hkIRefBase[] { root.RefEntryPoint, blend.RefEntryPoint, outer.RefEntryPoint }, circular);
        }

        [Fact]
        public void ABehaviorFileReadBackEqualsWhatWasWrittenReferencesIncluded()
        {
            hkRefFile animations = new hkRefFile(Path.Combine(m_folder, "Animations", "Run.hkx"), new hkAnimation());
            hkDataStore.Animations.ChildFiles.AddRef(animations.RefEntryPoint);
            hkAnimation run = (hkAnimation)animations.ChildItems[0];
            hkStateMachine root = NewBehavior("Walk");
            hkRefFile behavior = root.GetRefFile();
            hkClip clip = hkDataStore.CreateClips(behavior, new[] { run })[0];
            clip.Duration = 0.1f;
            hkCustomGenerator selector = Create<hkCustomGenerator>(root);
            selector.Name = "Selector";
            selector.CustomNodeType = "Manual Selector Generator";
            selector.RebuildNew();
            hkRefMaker<hkBaseNode> choice = new hkRefMaker<hkBaseNode>();
            choice.AddRef(clip.ParentNodes);
            ((hkList<object>)selector.ParameterList.GetValue("m_generators")).Add(choice);
            hkState running = root.AddState(selector, new System.Drawing.Point(10, 20));
            hkState idle = root.AddState(null, System.Drawing.Point.Empty);
            root.AddTransition(running, idle, Create<hkEvent>(root), new hkTransitionSetupInfo(), false);
            root.AddTransition(null, running, null, new hkTransitionSetupInfo(), false);
            string written = behavior.WriteToString();

            hkRefFile copy = new hkRefFile(behavior.LongFilename);
            copy.ReadFromString(written);

            Assert.Equal(written, copy.WriteToString());
            hkStateMachine copiedRoot = (hkStateMachine)copy.EnumItems(null, null, 1, 1)[0];
            hkClip copiedClip = (hkClip)copy.EnumItems(typeof(hkClip))[0];
            Assert.Same(run, copiedClip.Animation[0]);
            Assert.Contains(copiedClip, run.ParentNodes.DerefAll());
            Assert.Same(copiedRoot.States[0], copiedRoot.StartState[0]);
            hkList<object> choices = (hkList<object>)((hkCustomGenerator)copiedRoot.States[0].Child).ParameterList.GetValue("m_generators");
            Assert.Same(copiedClip, ((hkRefMaker<hkBaseNode>)choices[0])[0]);

            // Read back in place, the file's nodes stay the same objects and its dirty flag returns.
            Directory.CreateDirectory(m_folder);
            behavior.Save(Path.Combine(m_folder, "saved.hkb"));
            hkDataStore.DeleteObject(idle);
            running.Name = "Sprint";
            behavior.Load(Path.Combine(m_folder, "saved.hkb"));

            Assert.False(behavior.Dirty);
            Assert.Same(running, root.States[0]);
            Assert.Equal("Selector", running.Name);
            Assert.Equal(2, root.States.RefCount);
            Assert.Equal(2, root.Transitions.RefCount);
        }
    }
}
