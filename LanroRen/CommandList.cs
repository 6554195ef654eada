/*
 * Defines editor commands for a behavior graph, plus a toolbar split button whose dropdown is
 * regenerated from a delegate each time it is opened or clicked. Each command exposes Enabled,
 * Name and Execute. Execute typically checks that the selected nodes share one file and one parent
 * state machine, asks the user through hkSelectObjectsForm dialogs, changes the graph through
 * hkDataStore and the state machine, then updates hkDataStore.Selection or calls
 * FixGraphOnNewNodesAdded. The two transition commands share the same state-picker and per-pair
 * event and transition loop. The two wrap commands follow the same steps apart from the custom
 * node type, the name suffix and the Parametric Motion Generator's clip-only check.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Xml.Serialization;

using CustomControls;

namespace LanroRen
{
    // Used for dropdown-button commands, which take a delegate for populating their dropdown commands at any time later.
    public class hkCommandDynamicToolStripSplitButton : ToolStripSplitButton
    {
        // delegate type for performing the generic dropdown-command population function
        public delegate hkCommand[] GenerateDropdownCommandArrayFunc();

        // Instance members
        private GenerateDropdownCommandArrayFunc m_generateCommandsFunc;


        /// <summary>
        /// Stores the delegate and subscribes both handlers, so no dropdown items exist until the
        /// first opening or click builds them from whatever the delegate returns at that moment.
        /// </summary>
        public hkCommandDynamicToolStripSplitButton(Image icon, String toolTipText,
                                                     GenerateDropdownCommandArrayFunc generateCommandsFunc)
        {
            // The icon is set on the base ToolStripSplitButton's Image property.
            base.Image = icon;
            ToolTipText = toolTipText;
            m_generateCommandsFunc = generateCommandsFunc;
            DropDownOpening += OnDropDownOpening;
            ButtonClick += OnButtonClick;
        }


        // Place the commands from the command as dropdown items
        public virtual hkCommand[] GenerateCommands()
        {
            // Invokes the stored delegate on every call, so the list reflects current editor
            // state, such as the redo stack at click time. Being virtual, a subclass can supply
            // commands in another way.
            return m_generateCommandsFunc();
        }


        // Our private handler, called whenever the dropdown is opened
        private void OnDropDownOpening(object obj, EventArgs args)
        {
            // Rebuilds the items on every opening rather than once, so commands that depend on
            // changing data are never stale.
            hkCommand[] commandsArray = GenerateCommands();

            // The menu builder is given an object array, so the typed command array is copied
            // element by element into one.
            object[] commandObjects = new object[commandsArray.Length];
            commandsArray.CopyTo(commandObjects, 0);

            // Clearing first keeps items from the previous opening from piling up alongside the
            // new ones.
            DropDownItems.Clear();
            DropDownItems.AddRange(hkMenuFactoryUtils.BuildMenuItemsFromObjects(commandObjects));
        }


        // Our private handler, called whenever the button is clicked
        private void OnButtonClick(object obj, EventArgs args)
        {
            // Get the commands
            hkCommand[] commandsArray = GenerateCommands();

            // Builds the same list that an opening would, so the first generated command is
            // available to run as the button's own action.
            object[] commandObjects = new object[commandsArray.Length];
            commandsArray.CopyTo(commandObjects, 0);

            DropDownItems.Clear();
            DropDownItems.AddRange(hkMenuFactoryUtils.BuildMenuItemsFromObjects(commandObjects));

            // If there are any commands, perform the first one since that is the button command
            if (DropDownItems.Count > 0)
            {
                // The first generated command acts as the button's default; with an empty list the
                // click does nothing.
                DropDownItems[0].PerformClick();
            }

            // Repaints the button after its items have been replaced and the command has run.
            Invalidate();
        }
    }

    public class hkNewBehaviorCommand : hkCommand
    {
        public hkNewBehaviorCommand()
        {
        }

        /// <summary>
        /// Enabled only while a project is loaded.
        /// </summary>
        public bool Enabled
        {
            get { return hkDataStore.ProjectLoaded; }
        }
        public string Name
        {
            get { return "New Behavior..."; }
        }
        public void Execute()
        {
            string includePathToUse = "";
            string newPath = "";
            bool pickFromMultiplePaths = false;

            // With multiple search paths, the user picks an include path and a new path. If the
            // prompt returns false the command stops and no file is created.
            if (hkDataStore.MultipleSearchPathsEnabled)
            {
                pickFromMultiplePaths = hkDataStore.PromptForAndUpdateAssetIncludePath(hkClassEnum.hkbBehaviorGraph, out includePathToUse, out newPath, null);
                if (!pickFromMultiplePaths) return;
            }
            // Both paths must be non-empty to use the path-taking overload. When multiple search
            // paths are off, both stay empty and the parameterless overload is used.
            if (newPath != "" && includePathToUse != "")
                hkDataStore.CreateBehaviorFile(includePathToUse, newPath, false);
            else
                hkDataStore.CreateBehaviorFile(false);
        }
    }

    [hkToolTip("Adds a new node of any type to the current behavior file.\r\nEnabled when you right-click on the background in the Graph View.")]
    public class hkAddGeneratorToBehaviorFileCommand : hkAddNodeToBehaviorFileCommand
    {
        public hkAddGeneratorToBehaviorFileCommand(hkRefFile refFile, float nodeX, float nodeY)
            : base(refFile, nodeX, nodeY)
        {
        }

        /// <summary>
        /// The node position comes from the constructor's click coordinates, held in the inherited
        /// m_nodeX and m_nodeY, and the target file is the first entry of the inherited m_refFiles.
        /// </summary>
        public override string Name
        {
            get { return "Add Generator..."; }
        }

        public override void Execute()
        {
            // The dialog creates or chooses the child. A null result leaves the graph untouched.
            hkIRefBase userChosenChild = hkSelectObjectsForm.PickSingleChild(m_refFiles[0], null, "Generator", null, -1, hkClassEnum.Clip, typeof(hkClip), false);
            if (userChosenChild != null)
            {
                // Only positioned nodes are moved to the click point; any other owner object keeps
                // the position it was given.
                hkPositionedBaseNode pn = userChosenChild.OwnerObj as hkPositionedBaseNode;
                if (pn != null)
                {
                    pn.X = m_nodeX;
                    pn.Y = m_nodeY;
                }
            }
        }
    }


    [hkToolTip("Displays the Save Modified Files dialog.")]
    [hkNonUndoableCommand()]
    public class hkSaveModifiedFilesCommand : hkCommand
    {
        public hkSaveModifiedFilesCommand()
        {
        }

        public bool Enabled
        {
            // Requires both a loaded project and at least one dirty file, so the menu item greys
            // out when there is nothing to save.
            get { return (hkDataStore.ProjectLoaded && hkSaveChangesForm.AreAnyFilesDirty()); }
        }
        public string Name
        {
            get { return "Save Modified Files..."; }
        }
        public void Execute()
        {
            // Shows the dialog, unlike the quick-save command, which saves every modified file
            // without asking.
            hkSaveChangesForm.DoSaveChangesForm();
        }
    }

    [hkToolTip("Saves all modified files in the current project without displaying a dialog.")]
    [hkNonUndoableCommand()]
    public class hkSaveAllModifiedFilesCommand : hkCommand
    {
        public hkSaveAllModifiedFilesCommand()
        {
        }

        public bool Enabled
        {
            // Same enabling rule as the dialog-based save command.
            get { return (hkDataStore.ProjectLoaded && hkSaveChangesForm.AreAnyFilesDirty()); }
        }
        public string Name
        {
            get { return "Save All Modified Files"; }
        }
        public void Execute()
        {
            hkSaveChangesForm.QuickSaveAllModified();
        }
    }

    [hkToolTip("Redoes an operation on the redo stack with the displayed name.")]
    [hkNonUndoableCommand()]
    public class hkRedoNTimesCommand : hkCommand
    {
        /// <summary>
        /// How many redo entries this single menu item replays at once.
        /// </summary>
        int m_numberOfEntriesToRedo;
        /// <summary>
        /// Display text supplied by the caller, returned unchanged as Name.
        /// </summary>
        string m_name;

        public hkRedoNTimesCommand(string redoName, int numberOfEntriesToRedo)
        {
            m_numberOfEntriesToRedo = numberOfEntriesToRedo;
            m_name = redoName;
        }

        public bool Enabled
        {
            // Enabled only when the redo stack holds at least the requested number of entries; for
            // example, asking for 3 with 2 entries on the stack disables the item.
            get { if (hkUndoSystem.RedoStack.Count >= m_numberOfEntriesToRedo) return true; else return false; }
        }
        public string Name
        {
            get { return m_name; }
        }
        public void Execute()
        {
            // All requested entries are redone in one call rather than one menu action per entry.
            hkDataStore.DoRedo(m_numberOfEntriesToRedo);
        }
    }

    [hkUndoDescription("Add Transitions To Here...")]
    public class hkCreateTransitionToStateCommand : hkStateCommand
    {
        /// <summary>
        /// Supplies the list of candidate source states and receives every transition created.
        /// </summary>
        hkStateMachine m_parentStateMachine;  // The StateMachine that will receive the new transition
        bool m_autoCreateEvent = false; // If true, an event is created to represent the transition event.
        float m_transitionDuration = 0.0f; // The duration of the transition in seconds if a transition info is created.
        public hkCreateTransitionToStateCommand(hkState state, hkStateMachine parentStateMachine, bool autoCreateEvent, float transitionDuration)
            : base(state)
        {
            m_parentStateMachine = parentStateMachine;
            m_autoCreateEvent = autoCreateEvent;
            m_transitionDuration = transitionDuration;
        }

        public override string Name
        {
            get { return "To Here..."; }
        }
        public override bool RequiresRebuild
        {
            get { return false; }
        }
        /// <summary>
        /// Creates transitions from one or more user-picked sibling states into State, which comes
        /// from the base command.
        /// </summary>
        public override void Execute()
        {
            if (State == null)
            {
                return;
            }
            // The first parent file of the target state is where new events and transitions are
            // created.
            hkRefFile targetRefFile = State.ParentFile[0];
            if (targetRefFile == null)
            {
                return;
            }
            hkState[] states = null;

            // Show selection dialog with all available states
            hkSelectObjectsForm graphForm = new hkSelectObjectsForm("Select From State", false, true, false, hkClassEnum.State, targetRefFile);
            List<hkIRefFileItem> targetItems = new List<hkIRefFileItem>();
            // Offers every non-null state of the parent state machine as a possible source, sorted
            // by the item comparer before being shown.
            for (int childIndex = 0; childIndex < m_parentStateMachine.States.RefCount; ++childIndex)
            {
                if (m_parentStateMachine.States.QuickDeref(childIndex) != null)
                {
                    targetItems.Add(m_parentStateMachine.States.QuickDeref(childIndex));
                }
            }
            targetItems.Sort(new hkIRefFileItemComparer());
            hkSelectObjectsForm.AppendList(graphForm.TargetList, targetItems);

            // Only an OK result with a first selection that owns an hkState yields sources.
            // Otherwise states stays null and the command returns before anything is created.
            if (graphForm.ShowDialog() == DialogResult.OK && graphForm.NewSelectionTargets.Count > 0 &&
                graphForm.NewSelectionTargets[0] != null && graphForm.NewSelectionTargets[0].OwnerObj is hkState)
            {
                states = new hkState[graphForm.NewSelectionTargets.Count];

                for (int statecount = 0; statecount < states.Length; ++statecount)
                {
                    states[statecount] = graphForm.NewSelectionTargets[statecount].OwnerObj as hkState;
                }
            }
            if (states == null)
            {
                return;
            }
            // Each picked source state gets its own event and transition setup, so choosing three
            // sources can prompt up to three times.
            foreach (hkState otherState in states)
            {
                targetRefFile.EnumItems(typeof(hkEvent), "", 1, 1);
                hkEvent eventObj = null;
                bool dummyPickedNewEventType = false;
                if (m_autoCreateEvent)
                {
                    // In auto-create mode, a new tiny-size event node is created per transition
                    // and announced through SendObjectsAddedMessage instead of asking the user.
                    eventObj = hkDataStore.CreateObject(typeof(hkEvent), targetRefFile, (int)hkPositionedBaseNode.Size.TINY) as hkEvent;
                    hkDataStore.SendObjectsAddedMessage(eventObj, false);
                }
                else
                {
                    string title = "Select Event for Transition From \"" + otherState.Name + "\" to \"" + State.Name + "\"";
                    DialogResult result = hkSelectObjectsForm.GetUserChosenEvent(targetRefFile, out eventObj, ref dummyPickedNewEventType, true, title);
                    // Abort ends the whole command, skipping the remaining sources and the final
                    // graph fix-up. Cancel only skips this source.
                    if (result == DialogResult.Abort)
                    {
                        return;
                    }
                    if (result == DialogResult.Cancel)
                    {
                        continue;
                    }
                }
                List<hkClip> clips = otherState.GetChildClips();
                {
                    // The setup dialog receives the source state's clips and the target's first
                    // clip. A null result means no transition is added for this source.
                    hkTransitionSetupInfo transInfo = hkCreateTransitionDialog.CreateTransitionSetupInfo(clips, State.GetFirstChildClip(), otherState.Name, State.Name, otherState.ParentFile[0]);
                    if (transInfo != null)
                    {
                        if (transInfo.m_addEventTriggerToFromGenerator)
                        {
                            // When the setup asks for it, trigger events are added to the source's
                            // clips at the chosen time fractions, and this runs before the
                            // transition is added.
                            hkAddTriggerToClipsCommand triggerCommand = new hkAddTriggerToClipsCommand(clips, eventObj, transInfo.m_eventTriggerTimeFractions);
                            triggerCommand.Execute();
                        }

                        // The flag filled in by the event picker is passed on, so AddTransition
                        // knows whether a new event type was picked.
                        m_parentStateMachine.AddTransition(otherState, State, eventObj, transInfo, dummyPickedNewEventType);
                    }
                }
            }
            // Runs once after all sources are handled, with false as its first argument.
            hkDataStore.FixGraphOnNewNodesAdded(false, targetRefFile);
        }
    }

    [hkUndoDescription("Add Modifier Generator to Blend...")]
    [hkToolTip("Adds a child modifier generator to the selected blend. The modifier and generator are chosen in a dialog.")]
    public class hkAddModifierGeneratorToBlendCommand : hkBlendNodeCommand
    {
        public hkAddModifierGeneratorToBlendCommand(hkBlend blend)
            : base(blend)
        {
        }

        public override string Name
        {
            get { return "Modifier Generator..."; }
        }
        public override bool RequiresRebuild
        {
            get { return false; }
        }
        public override void Execute()
        {
            if (BlendNode == null)
            {
                return;
            }
            // The blend's first parent file is where the modifier generator is created.
            hkRefFile targetRefFile = BlendNode.ParentFile[0];
            if (targetRefFile == null)
            {
                return;
            }
            // A null result means the user cancelled the dialog, and nothing is added.
            hkModifierGenerator modGenerator = hkSelectObjectsForm.CreateUserChosenModifierGenerator(typeof(hkModifierGenerator),
                    targetRefFile, BlendNode, null, null, 0f, 0f);

            if (modGenerator == null)
            {
                return;
            }
            hkBaseNode generatorNode = modGenerator.ChildNode[0];
            // The wrapped generator counts as single-use when it has fewer than two parents. For
            // example, one parent gives true and two give false, and the value is passed to the
            // graph fix-up.
            bool generatorIsSingleUse = (generatorNode != null && generatorNode.ParentNodes.RefCount < 2);

            if (modGenerator != null)
            {
                BlendNode.AddNodeToBlend(modGenerator);
                hkDataStore.FixGraphOnNewNodesAdded(generatorIsSingleUse, targetRefFile);
            }
        }
    }

    [hkUndoDescription("Add Transitions To Here...")]
    [hkToolTip("Creates one or more new transitions to the selected state(s) from one or more chosen states.\r\nThis is enabled when all states selected are siblings in the same behavior.")]
    public class hkCreateTransitionsToStatesCommand : hkMultipleStatesCommand
    {
        /// <summary>
        /// When true, each transition gets a freshly created event instead of a user-chosen one.
        /// </summary>
        bool m_autoCreateEvent = false;     // If true, an event is created to represent the transition.
        float m_transitionDuration = 0.0f;  // The duration in seconds of the transitions if infos are created.
        public hkCreateTransitionsToStatesCommand(hkState[] states, bool autoCreateEvent, float transitionDuration)
            : base(states)
        {
            m_autoCreateEvent = autoCreateEvent;
            m_transitionDuration = transitionDuration;
        }

        public override string Name
        {
            get { return "To Here..."; }
        }
        /// <summary>
        /// Requires at least one state, and every state must share the first state's file and the
        /// state machine that is its first parent node.
        /// </summary>
        public override bool Enabled
        {
            get
            {
                if (States == null || States.Length == 0)
                {
                    return false;
                }
                hkRefFile commonRefFile = States[0].ParentFile[0];
                hkStateMachine commonStateMachine = States[0].ParentNodes[0] as hkStateMachine;
                foreach (hkState state in States)
                {
                    if (state.ParentFile[0] != commonRefFile ||
                        state.ParentNodes[0] as hkStateMachine != commonStateMachine)
                    {
                        return false;
                    }
                }
                return true;
            }
        }
        public override void Execute()
        {
            // Execute repeats the Enabled checks and returns silently if any fails, so calling it
            // directly on a mixed selection changes nothing.
            if (States == null || States.Length == 0)
            {
                return;
            }
            hkRefFile targetRefFile = States[0].ParentFile[0];
            if (targetRefFile == null)
            {
                return;
            }
            hkStateMachine stateMachine = States[0].ParentNodes[0] as hkStateMachine;
            if (stateMachine == null)
            {
                return;
            }
            foreach (hkState state in States)
            {
                if (state.ParentFile[0] != targetRefFile ||
                    state.ParentNodes[0] as hkStateMachine != stateMachine)
                {
                    return;
                }
            }
            hkState[] states = null;

            // Show selection dialog with all available states
            hkSelectObjectsForm graphForm = new hkSelectObjectsForm("Select From State", false, true, false, hkClassEnum.State, targetRefFile);
            List<hkIRefFileItem> targetItems = new List<hkIRefFileItem>();
            // Candidate sources are the non-null sibling states of the shared state machine,
            // sorted before display.
            for (int childIndex = 0; childIndex < stateMachine.States.RefCount; ++childIndex)
            {
                if (stateMachine.States.QuickDeref(childIndex) != null)
                {
                    targetItems.Add(stateMachine.States.QuickDeref(childIndex));
                }
            }
            targetItems.Sort(new hkIRefFileItemComparer());
            hkSelectObjectsForm.AppendList(graphForm.TargetList, targetItems);
            if (graphForm.ShowDialog() == DialogResult.OK && graphForm.NewSelectionTargets.Count > 0 &&
                graphForm.NewSelectionTargets[0] != null && graphForm.NewSelectionTargets[0].OwnerObj is hkState)
            {
                states = new hkState[graphForm.NewSelectionTargets.Count];

                for (int statecount = 0; statecount < states.Length; ++statecount)
                {
                    states[statecount] = graphForm.NewSelectionTargets[statecount].OwnerObj as hkState;
                }
            }
            if (states == null)
            {
                return;
            }
            // Every selected target is paired with every picked source. For example, 2 targets and
            // 3 sources give up to 6 transitions, each with its own event prompt unless events are
            // auto-created.
            foreach (hkState state in States)
            {
                foreach (hkState otherState in states)
                {
                    targetRefFile.EnumItems(typeof(hkEvent), "", 1, 1);
                    hkEvent eventObj = null;
                    bool dummyPickedNewEventType = false;
                    if (m_autoCreateEvent)
                    {
                        eventObj = hkDataStore.CreateObject(typeof(hkEvent), targetRefFile, (int)hkPositionedBaseNode.Size.TINY) as hkEvent;
                        hkDataStore.SendObjectsAddedMessage(eventObj, false);
                    }
                    else
                    {
                        string title = "Select Event for Transition From \"" + otherState.Name + "\" to \"" + state.Name + "\"";
                        DialogResult result = hkSelectObjectsForm.GetUserChosenEvent(targetRefFile, out eventObj, ref dummyPickedNewEventType, true, title);
                        // Abort stops all remaining pairs. Cancel skips only the current source
                        // and target pair.
                        if (result == DialogResult.Abort)
                        {
                            return;
                        }
                        if (result == DialogResult.Cancel)
                        {
                            continue;
                        }
                    }
                    List<hkClip> foreignClips = otherState.GetChildClips();
                    {
                        // A null setup info leaves the pair without a transition. When the info
                        // asks for triggers, they are added to the source's clips before the
                        // transition.
                        hkTransitionSetupInfo transInfo = hkCreateTransitionDialog.CreateTransitionSetupInfo(foreignClips, state.GetFirstChildClip(), otherState.Name, state.Name, otherState.ParentFile[0]);
                        if (transInfo != null)
                        {
                            if (transInfo.m_addEventTriggerToFromGenerator)
                            {
                                hkAddTriggerToClipsCommand triggerCommand = new hkAddTriggerToClipsCommand(foreignClips, eventObj, transInfo.m_eventTriggerTimeFractions);
                                triggerCommand.Execute();
                            }
                            stateMachine.AddTransition(otherState, state, eventObj, transInfo, dummyPickedNewEventType);
                        }
                    }
                }
            }
        }
    }

    [hkUndoDescription("Add Clips to State Machine...")]
    [hkToolTip("Creates one or more new states, each containing a clip.")]
    public class hkAddStatesWithClipsCommand : hkStateMachineCommand
    {
        /// <summary>
        /// When null, Execute lets the user pick clips in a dialog; otherwise it adds one state per
        /// given clip.
        /// </summary>
        hkClip[] m_clips;
        public hkAddStatesWithClipsCommand(hkStateMachine stateMachine)
            : base(stateMachine)
        {
        }

        public hkAddStatesWithClipsCommand(hkStateMachine stateMachine, hkClip[] clips)
            : base(stateMachine)
        {
            m_clips = clips;
        }

        public override string Name
        {
            get { return "Clips..."; }
        }
        public override bool RequiresRebuild
        {
            get { return false; }
        }
        public override void Execute()
        {
            if (StateMachine == null)
            {
                return;
            }
            hkRefFile targetRefFile = StateMachine.ParentFile[0];
            if (targetRefFile == null)
            {
                return;
            }
            // The state count before adding marks where the new states begin, so they can be found
            // by index afterwards.
            int oldCount = StateMachine.States.RefCount;

            if (m_clips == null)
            {
                // Returns without touching the selection when the dialog adds no states.
                bool addedStates = hkSelectObjectsForm.AddUserChosenClipStatesToStateMachine(StateMachine, targetRefFile);
                if (!addedStates)
                {
                    return;
                }
            }
            else
            {
                foreach (hkClip clip in m_clips)
                {
                    // Each clip becomes its own state at Point.Empty.
                    StateMachine.AddState(clip, Point.Empty);
                }
            }
            {
                // New states are read from index oldCount onward, which relies on AddState
                // appending. For example, going from 4 to 6 states selects indices 4 and 5.
                int addedStateCount = StateMachine.States.RefCount - oldCount;
                if (addedStateCount > 0)
                {
                    // Select all new states
                    hkDataStore.Selection.SelectExistingObjectOrParent(StateMachine, true);
                    List<hkBaseNode> addedStates = new List<hkBaseNode>();
                    for (int i = 0; i < addedStateCount; ++i)
                    {
                        addedStates.Add(StateMachine.States.QuickDeref(oldCount + i));
                    }
                    // A single new state is selected together with its child clip, while several
                    // new states are selected as a group.
                    if (addedStateCount == 1)
                    {
                        hkState newState = addedStates[0] as hkState;
                        hkDataStore.Selection.SelectChild(newState);
                        hkDataStore.Selection.SelectChild(newState.Child);
                    }
                    else
                    {
                        hkDataStore.Selection.SelectChildren(addedStates);
                    }
                    // Called only when at least one state was added, with true as its first
                    // argument.
                    hkDataStore.FixGraphOnNewNodesAdded(true, targetRefFile);
                }
            }
        }
    }

    [hkToolTip("Creates a new state with a Manual Selector Generator wrapping the selected states.")]
    [hkUndoDescription("Wrap Nodes in Manual Selector Generator...")]
    public class hkWrapStatesInsideSelectorCommand : hkMultipleBaseNodesCommand
    {
        /// <summary>
        /// Only the State-class nodes from the selection; other node types are dropped by the first
        /// constructor.
        /// </summary>
        List<hkState> m_states;
        hkStateMachine m_parentStateMachine;  // The StateMachine that will rehandle these states
        public hkWrapStatesInsideSelectorCommand(hkBaseNode[] baseNodes, hkStateMachine parentStateMachine)
            : base(baseNodes)
        {
            m_parentStateMachine = parentStateMachine;
            m_states = new List<hkState>();
            foreach (hkBaseNode node in baseNodes)
            {
                // Nodes of any other class are ignored, so a mixed selection wraps only its
                // states.
                if (node.ClassType == hkClassEnum.State)
                {
                    m_states.Add(node as hkState);
                }
            }
        }
        public hkWrapStatesInsideSelectorCommand(hkState[] states, hkStateMachine parentStateMachine)
            : base(states)
        {
            m_parentStateMachine = parentStateMachine;
            m_states = new List<hkState>(states);
        }

        public override string Name
        {
            get { return "Wrap Inside Manual Selector Generator"; }
        }
        /// <summary>
        /// Requires a parent state machine and at least one state, and every state must share one
        /// file and have that state machine as its first parent.
        /// </summary>
        public override bool Enabled
        {
            get
            {
                if (m_parentStateMachine == null)
                {
                    return false;
                }
                if (m_states == null || m_states.Count == 0)
                {
                    return false;
                }
                hkRefFile commonRefFile = m_states[0].ParentFile[0];
                foreach (hkState state in m_states)
                {
                    if (state.ParentFile[0] != commonRefFile ||
                        state.ParentNodes[0] as hkStateMachine != m_parentStateMachine)
                    {
                        return false;
                    }
                }
                return true;
            }
        }
        public override void Execute()
        {
            // Execute repeats the validity checks and returns without changes if any fails.
            if (m_states == null || m_states.Count == 0)
            {
                return;
            }
            hkRefFile targetRefFile = m_states[0].ParentFile[0];
            if (targetRefFile == null)
            {
                return;
            }
            foreach (hkState state in m_states)
            {
                if (state.ParentFile[0] != targetRefFile ||
                    state.ParentNodes[0] as hkStateMachine != m_parentStateMachine)
                {
                    return;
                }
            }
            // Creates a medium-size custom generator, sets its node type, then calls RebuildNew
            // before the generator list is read from its parameter list.
            hkCustomGenerator custom = hkDataStore.CreateObject(hkClassEnum.CustomGenerator, targetRefFile, (int)hkPositionedBaseNode.Size.MEDIUM) as hkCustomGenerator;
            custom.CustomNodeType = "Manual Selector Generator";
            custom.RebuildNew();

            // Give new selector node a unique name.
            string selectorName = m_states[0].Name == null ? "Selector" : m_states[0].Name + " Selector";
            if (!hkDataStore.NameUnique(null, targetRefFile, custom.GetType(), selectorName, false, false))
            {
                selectorName = hkSelectObjectsForm.ForceUniqueName(custom, targetRefFile, custom.GetType(), selectorName, false);
            }
            custom.Name = selectorName;

            // Handle start node replacement
            bool needToChangeStartState = false;

            // Handle parameterlist variables of the new selector
            hkList<Object> generatorsList = custom.ParameterList.GetValue("m_generators") as hkList<Object>;
            // Notes whether any wrapped state is the start state, so the replacement state can
            // take over that role after the originals are deleted.
            foreach (hkState state in m_states)
            {
                if (m_parentStateMachine.StartState[0] == state)
                {
                    needToChangeStartState = true;
                }
                hkBaseNode stateGenerator = state.ChildNode[0];
                if (stateGenerator != null)
                {
                    // The state's generator loses all its parents, then a reference maker linked
                    // to the generator's ParentNodes is added to the selector's m_generators list,
                    // making the selector its new parent. States without a child contribute
                    // nothing.
                    stateGenerator.ParentNodes.ClearRefs();
                    hkRefMaker<hkBaseNode> generatorInStateParentNodesReference = new hkRefMaker<hkBaseNode>();
                    generatorInStateParentNodesReference.AddRef(stateGenerator.ParentNodes);
                    generatorsList.Add(generatorInStateParentNodesReference);
                }
            }
            // Rebuilds again now that m_generators holds the moved generators.
            custom.RebuildNew();

            // delete all states.
            foreach (hkState state in m_states)
            {
                // Deletion runs only after every generator has been detached and moved, and a
                // single ObjectsDeleted message follows all deletions.
                hkDataStore.DeleteObject(state);
            }
            hkMessagePump.Send(null, "ObjectsDeleted", null, null, null);

            // The new state holds the selector and takes the first wrapped state's name, read from
            // the object still held in m_states.
            hkState newState = m_parentStateMachine.AddState(custom, Point.Empty);
            newState.Name = m_states[0].Name;
            if (needToChangeStartState)
            {
                // The start reference is cleared and repointed to the new state's entry point, so
                // the state machine does not keep the deleted state as its start.
                m_parentStateMachine.StartState.ClearRefs();
                m_parentStateMachine.StartState.AddRef(newState.RefEntryPoint);
            }

            if (newState != null)
            {
                // Selects the parent state machine, then the new state, then the selector node, so
                // the newly created wrapper ends up selected.
                hkDataStore.Selection.SelectExistingObjectOrParent(m_parentStateMachine, true);
                hkDataStore.Selection.SelectChild(newState);
                hkDataStore.Selection.SelectChild(custom);
            }
        }
    }

    [hkUndoDescription("Wrap Clips in Parametric Motion Generator...")]
    [hkToolTip("Creates a new state with a Parametric Motion Generator wrapping the selected clips.")]
    public class hkWrapStatesInsideParametricMotionGeneratorCommand : hkMultipleBaseNodesCommand
    {
        /// <summary>
        /// Only the State-class nodes from the selection; other node types are dropped by the first
        /// constructor.
        /// </summary>
        List<hkState> m_states;
        hkStateMachine m_parentStateMachine;  // The StateMachine that will rehandle these states

        public hkWrapStatesInsideParametricMotionGeneratorCommand(hkBaseNode[] baseNodes, hkStateMachine parentStateMachine)
            : base(baseNodes)
        {
            m_parentStateMachine = parentStateMachine;
            m_states = new List<hkState>();
            foreach (hkBaseNode node in baseNodes)
            {
                if (node.ClassType == hkClassEnum.State)
                {
                    m_states.Add(node as hkState);
                }
            }
        }

        public hkWrapStatesInsideParametricMotionGeneratorCommand(hkState[] states, hkStateMachine parentStateMachine)
            : base(states)
        {
            m_parentStateMachine = parentStateMachine;
            m_states = new List<hkState>(states);
        }

        public override string Name
        {
            get { return "Wrap Inside Parametric Motion Generator"; }
        }
        /// <summary>
        /// Shares IsValid with ToolTip, so the item is disabled exactly when a reason could be
        /// shown or the basic checks fail.
        /// </summary>
        public override bool Enabled
        {
            get
            {
                string dummyError;
                return IsValid(out dummyError);
            }
        }
        /// <summary>
        /// Returns null when the command is valid. When invalid, it returns the reason, which is
        /// set only for the non-clip case and is null for the other failures.
        /// </summary>
        public string ToolTip
        {
            get
            {
                string errorReason;
                if (IsValid(out errorReason))
                {
                    return null;
                }
                return errorReason;
            }
        }
        /// <summary>
        /// Follows the same steps as the selector wrap: validate, create a custom generator, move
        /// each state's generator into m_generators, delete the states, add one replacement state
        /// and repoint the start state if needed.
        /// </summary>
        public override void Execute()
        {
            if (m_states == null || m_states.Count == 0)
            {
                return;
            }
            hkRefFile targetRefFile = m_states[0].ParentFile[0];
            if (targetRefFile == null)
            {
                return;
            }
            foreach (hkState state in m_states)
            {
                if (state.ParentFile[0] != targetRefFile ||
                    state.ParentNodes[0] as hkStateMachine != m_parentStateMachine)
                {
                    return;
                }
            }
            hkCustomGenerator custom = hkDataStore.CreateObject(hkClassEnum.CustomGenerator, targetRefFile, (int)hkPositionedBaseNode.Size.MEDIUM) as hkCustomGenerator;
            custom.CustomNodeType = "Parametric Motion Generator";
            custom.RebuildNew();

            // Give new motion generator node a unique name.
            string motionGeneratorName = m_states[0].Name == null ? "Motion Generator" : m_states[0].Name + " Motion Generator";
            if (!hkDataStore.NameUnique(null, targetRefFile, custom.GetType(), motionGeneratorName, false, false))
            {
                motionGeneratorName = hkSelectObjectsForm.ForceUniqueName(custom, targetRefFile, custom.GetType(), motionGeneratorName, false);
            }
            custom.Name = motionGeneratorName;

            // Handle start node replacement
            bool needToChangeStartState = false;

            // Handle parameterlist variables of the new motion generator
            hkList<Object> generatorsList = custom.ParameterList.GetValue("m_generators") as hkList<Object>;
            foreach (hkState state in m_states)
            {
                if (m_parentStateMachine.StartState[0] == state)
                {
                    needToChangeStartState = true;
                }
                hkBaseNode stateGenerator = state.ChildNode[0];
                if (stateGenerator != null)
                {
                    // Each generator is detached from its state and added to the motion
                    // generator's m_generators through a reference maker tied to its ParentNodes.
                    stateGenerator.ParentNodes.ClearRefs();
                    hkRefMaker<hkBaseNode> generatorInStateParentNodesReference = new hkRefMaker<hkBaseNode>();
                    generatorInStateParentNodesReference.AddRef(stateGenerator.ParentNodes);
                    generatorsList.Add(generatorInStateParentNodesReference);
                }
            }
            // Rebuilds the motion generator after its generator list has been filled.
            custom.RebuildNew();

            // delete all states.
            foreach (hkState state in m_states)
            {
                // States are deleted only after their generators were moved, followed by one
                // ObjectsDeleted message.
                hkDataStore.DeleteObject(state);
            }
            hkMessagePump.Send(null, "ObjectsDeleted", null, null, null);

            // The replacement state takes the first wrapped state's name, and takes over as start
            // state if any wrapped state was the start.
            hkState newState = m_parentStateMachine.AddState(custom, Point.Empty);
            newState.Name = m_states[0].Name;
            if (needToChangeStartState)
            {
                m_parentStateMachine.StartState.ClearRefs();
                m_parentStateMachine.StartState.AddRef(newState.RefEntryPoint);
            }

            if (newState != null)
            {
                hkDataStore.Selection.SelectExistingObjectOrParent(m_parentStateMachine, true);
                hkDataStore.Selection.SelectChild(newState);
                hkDataStore.Selection.SelectChild(custom);
            }
        }

        /// <summary>
        /// Adds a clip-only rule to the usual checks of a parent state machine, at least one state,
        /// and one shared file and parent. Only the clip rule sets errorString.
        /// </summary>
        private bool IsValid(out string errorString)
        {
            errorString = null;

            if (m_parentStateMachine == null)
            {
                return false;
            }
            if (m_states == null || m_states.Count == 0)
            {
                return false;
            }
            hkRefFile commonRefFile = m_states[0].ParentFile[0];
            foreach (hkState state in m_states)
            {
                if (state.ParentFile[0] != commonRefFile ||
                    state.ParentNodes[0] as hkStateMachine != m_parentStateMachine)
                {
                    return false;
                }
                hkBaseNode stateGenerator = state.ChildNode[0];
                // A state whose child is missing or is not a clip, such as a blend, fails
                // validation with the explanatory message.
                if (stateGenerator == null || stateGenerator.ClassType != hkClassEnum.Clip)
                {
                    errorString = "Selected nodes contain a non-supported type. Parametric Motion Generators can only wrap clips.";
                    return false;
                }
            }
            return true;
        }
    }
}
