/*
 * Builds the top-level application menus from command objects. PopulateDropdownItemsFromType asks
 * GetCommandsFromType for the commands of one menu type, replaces the menu's dropdown items with
 * items built by hkMenuFactoryUtils, then tidies the separators. GetCommandsFromType assembles a
 * flat list of commands, flyouts and hkDummyTextCommand("-") separators. It reads the current
 * project, character, selection and undo history from hkDataStore at call time, so a menu reflects
 * the state as it was when it was populated. The Modify menu is the largest: it builds a flyout
 * for each node kind and hands each one the single selected node cast to that kind.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Forms;

using ResultDialogs;

namespace LanroRen
{
    /// <summary>
    /// Builds a menu from a list of valid commands.
    /// </summary>
    public class hkToolStripMenuFactory
    {
        #region Public Enumerations

        /// <summary>
        /// Possible menu options that the factory can build.
        /// </summary>
        public enum hkMenuType
        {
            File,
            Edit,
            Modify,
            /// <summary>
            /// Layout has no case in GetCommandsFromType, so it yields an empty array, and
            /// populating a menu with it leaves that menu with no items.
            /// </summary>
            Layout,
            Tools,
            Network,
            Help
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Takes the passed in menu item and fills it with the proper objects based on the given type.
        /// </summary>
        /// <param name="menu">The menu to be manipulated.</param>
        /// <param name="type">The type of commands that should be loaded into the menu item.</param>
        public static void PopulateDropdownItemsFromType(ToolStripMenuItem menu, hkMenuType type)
        {
            // Commands are gathered before the old items are cleared. Building them reads
            // hkDataStore, so the new items capture the selection and project state at this call.
            object[] objects = GetCommandsFromType(type);

            // clear out the old menu items
            menu.DropDownItems.Clear();

            // build the new menu items
            menu.DropDownItems.AddRange(hkMenuFactoryUtils.BuildMenuItemsFromObjects(objects));

            // Remove extraneous separators like duplicates and separators at the beginning and end
            hkMenuFactoryUtils.OrganizeSeparators(menu.DropDownItems);
        }

        /// <summary>
        /// Gets the proper list of commands based on the type requested.
        /// </summary>
        /// <param name="type">The type of commands to get.</param>
        /// <returns>An object array filled with the correct command objects.</returns>
        public static object[] GetCommandsFromType(hkMenuType type)
        {
            // start with a list so we can append easily
            List<object> objects = new List<object>();

            // Use the type to discern what items to include
            switch (type)
            {
                #region File Menu
                // The contents of the file menu
                case hkMenuType.File:
                    {
                        // Create projects and files
                        hkCommandMenuItem newProject = new hkCommandMenuItem(new hkNewProjectCommand(), false, "Project...");
                        hkCommandMenuItem newCharacter = new hkCommandMenuItem(new hkNewCharacterCommand(), false, "Character...");
                        // The Behavior command is bound to the current character at build time.
                        // The three items sit in a New flyout, each with an explicit label and
                        // false as its second argument.
                        hkCommandMenuItem newBehavior = new hkCommandMenuItem(new hkAddNewBehaviorToCharacterCommand(hkDataStore.CurrentCharacter), false, "Behavior...");
                        objects.Add(new hkFlyoutCommand("New", "Create a new object", new object[] { newProject, newCharacter, newBehavior }, true));

                        // project opening and closing
                        objects.Add(new hkOpenProjectCommand());
                        // Open and Close sit directly in the File menu rather than in a flyout.
                        objects.Add(new hkCloseProjectCommand(true));

                        // recent projects
                        List<string> recentProjectPaths = hkDataStore.GetRecentProjects();
                        // The array length is the number of recent paths plus two slots: one for
                        // the separator and one for the clear command. With three paths it holds 5
                        // entries: indices 0 to 2 open projects, 3 is the separator and 4 is
                        // Clear. With no paths it holds just the separator and Clear.
                        hkCommand[] recentProjectFlyoutCommands = new hkCommand[recentProjectPaths.Count + /* separator */ 1 + /* clear */ 1];
                        // commandIndex is declared outside the loop because it carries on past the
                        // loop to place the separator and the clear command.
                        int commandIndex = 0;
                        for (; commandIndex < recentProjectPaths.Count; commandIndex++)
                        {
                            // Each command's menu name is its full path, since
                            // hkOpenRecentProjectCommand.Name returns the path it was given.
                            recentProjectFlyoutCommands[commandIndex] = new hkOpenRecentProjectCommand(recentProjectPaths[commandIndex]);
                        }
                        // add a separator
                        recentProjectFlyoutCommands[commandIndex++] = new hkDummyTextCommand("-");
                        // There is no increment here because this is the final slot, at index
                        // Count + 1, so every slot of the array is filled.
                        recentProjectFlyoutCommands[commandIndex] = new hkClearRecentProjectsCommand();

                        objects.Add(new hkFlyoutCommand("Recent Projects", "Open a recently opened project", recentProjectFlyoutCommands, true));

                        // settings
                        objects.Add(new hkDummyTextCommand("-")); // separator
                        objects.Add(new hkConfigureProjectCommand());

                        // saving
                        objects.Add(new hkDummyTextCommand("-")); // separator
                        // The three save variants are grouped after their separator, and the two
                        // export variants follow in the next group.
                        objects.Add(new hkSaveModifiedFilesCommand());
                        objects.Add(new hkSaveAllModifiedFilesCommand());
                        objects.Add(new hkSaveAllCommand());

                        // exporting
                        objects.Add(new hkDummyTextCommand("-")); // separator
                        objects.Add(new hkExportAllCommand());
                        objects.Add(new hkForceExportAllCommand());

                        // the most important command in the history of file menus!
                        objects.Add(new hkDummyTextCommand("-")); // separator
                        // Exit performs no shutdown itself. It posts an "Exit" message through
                        // hkMessagePump with a null sender, and whatever handles that message acts
                        // on it.
                        objects.Add(new hkSingleCastDelegateCommand("Exit", "Exits the Application", delegate() { hkMessagePump.Send(null, "Exit"); }));

                        break;
                    }
                #endregion

                #region Edit Menu
                // The contents of the edit menu
                case hkMenuType.Edit:
                    {
                        // undoing and redoing
                        hkCommand[] undoCommands = hkMenuFactoryUtils.BuildUndoCommands();
                        // The undo and redo entries are built by the utilities at build time, so
                        // each flyout lists the history as it stood when the menu was populated.
                        objects.Add(new hkFlyoutCommand("Undo", "Undoes a previous edit, chosen from the flyout", undoCommands, true));
                        hkCommand[] redoCommands = hkMenuFactoryUtils.BuildRedoCommands();
                        objects.Add(new hkFlyoutCommand("Redo", "Redoes a previously undone edit, chosen from the flyout", redoCommands, true));

                        // cut & paste classics
                        objects.Add(new hkDummyTextCommand("-")); // separator

                        // cut
                        objects.Add(new hkSingleCastDelegateCommand(
                            "Cut",
                            "Cuts the selected states and transitions from the behavior.\r\n" +
                            "This option is disabled if no states or only transitions are selected.",
                            new hkSingleCastDelegateCommand.DoCommandCallback(hkCutCopyPaste.Cut),
                            new hkSingleCastDelegateCommand.IsCommandEnabledCallback(hkCutCopyPaste.CanCutAndCopy)));
                        // copy
                        objects.Add(new hkSingleCastDelegateCommand(
                            "Copy", 
                            "Copies the selected states and transitions.\r\n" +
                            "This option is disabled if no states or only transitions are selected",
                            new hkSingleCastDelegateCommand.DoCommandCallback(hkCutCopyPaste.Copy),
                            new hkSingleCastDelegateCommand.IsCommandEnabledCallback(hkCutCopyPaste.CanCutAndCopy)));
                        // paste
                        objects.Add(new hkSingleCastDelegateCommand(
                            "Paste", 
                            "Pastes the selected states and transitions into the behavior.\r\n" +
                            "This option is disabled if nothing is on the clipboard or if a behavior is not selected",
                            new hkSingleCastDelegateCommand.DoCommandCallback(hkCutCopyPaste.Paste),
                            new hkSingleCastDelegateCommand.IsCommandEnabledCallback(hkCutCopyPaste.CanPaste)));

                        // Paste and Paste Special use CanPaste as their enabled check, while Cut
                        // and Copy use CanCutAndCopy. The history flyout takes its entries from
                        // BuildPasteCommands.
                        hkCommand[] pasteCommands = hkMenuFactoryUtils.BuildPasteCommands();
                        objects.Add(new hkFlyoutCommand("Paste From History", "Paste an item from the copy history.", pasteCommands, true));

                        // also two paste specials

                        // paste special new
                        objects.Add(new hkSingleCastDelegateCommand(
                            "Paste Special...",
                            "Display the Paste Special dialog to allow you to control how item(s) are pasted",
                            new hkSingleCastDelegateCommand.DoCommandCallback(hkCutCopyPaste.PasteSpecial),
                            new hkSingleCastDelegateCommand.IsCommandEnabledCallback(hkCutCopyPaste.CanPaste)));

                        // paste special from history
                        hkCommand[] pasteSpecialHistoryCommands = hkMenuFactoryUtils.BuildPasteSpecialCommands();
                        // Paste Special From History uses its own list from
                        // BuildPasteSpecialCommands rather than reusing pasteCommands.
                        objects.Add(new hkFlyoutCommand("Paste Special From History...", "Display the Paste Special dialog to allow you to control how item(s) from the copy history are pasted", pasteSpecialHistoryCommands, true));

                        // delete 
                        objects.Add(new hkDummyTextCommand("-")); // separator
                        // Delete and Remove This Use are optional. Each helper may return null,
                        // and only non-null commands are added to the menu.
                        hkCommand deleteCommand = hkMenuFactoryUtils.GetDeleteCommand();
                        if (deleteCommand != null)
                        {
                            objects.Add(deleteCommand);
                        }
                        hkCommand removeUseCommand = hkMenuFactoryUtils.GetRemoveThisUseCommand();
                        if (removeUseCommand != null)
                        {
                            objects.Add(removeUseCommand);
                        }

                        // The trailing separator is added only when at least one of them was
                        // added; otherwise Copy Name would follow two separators in a row.
                        if (deleteCommand != null || removeUseCommand != null)
                        {
                            objects.Add(new hkDummyTextCommand("-"));
                        }
                        // Copy Name receives the first entry of the current selection list, read
                        // at build time.
                        objects.Add(new hkCopyNameCommand(hkDataStore.Selection.Selections.QuickDeref(0)));

                        // Find option
                        objects.Add(new hkDummyTextCommand("-"));
                        objects.Add(new hkFindCommand());

                        break;
                    }
                #endregion

                #region Modify Menu
                // The contents of the modify menu
                case hkMenuType.Modify:
                    {   
                      
                        // get the first state machine from the parent
                        hkStateMachine parentStateMachine = hkDataStore.Selection.GetNearestParentStateMachine();


                        // parentStateMachine is the target for the variable, character property,
                        // state listener, selector and expression commands, and for the state move
                        // and default start state commands. The Create New and Wrap commands
                        // target the selected node instead.
                        List<object> items = new List<object>();
                        hkCharacter activeChar = hkDataStore.CurrentCharacter;
                        bool isActiveInViewport = false;
                        if (activeChar != null)
                        {
                            isActiveInViewport = activeChar.IsActive();
                        }
                        // The command is built with the opposite of the current active flag, so
                        // choosing the item toggles the character. The current flag is passed as
                        // the item's second argument, where other items pass false. With no
                        // current character, activeChar is null and the flag stays false.
                        items.Add(new hkCommandMenuItem(new hkSetCharacterActiveInViewportCommand(activeChar, !isActiveInViewport), isActiveInViewport, "Active in Viewport"));

                        objects.Add(new hkFlyoutCommand("Character", "Modify Character Properties", items.ToArray(), true));

                        // get the selected thing
                        hkBaseNode selection = null;
                        // A node counts as the selection only when exactly one is selected. With
                        // none or several selected, selection stays null and every node-specific
                        // flyout below receives null targets.
                        if (hkDataStore.Selections != null && hkDataStore.Selections.RefCount == 1)
                        {
                            selection = hkDataStore.Selections.QuickDeref(0);
                        }

                        // the trace node is who we're wrapping things inside of
                        hkBaseNode traceNode = null;
                        // When no trace exists, traceNode stays null. A selected state replaces it
                        // just below.
                        if (hkDataStore.SelectionTrace != null)
                        {
                            traceNode = hkDataStore.SelectionTrace.QuickDeref(0);
                        }

                        // check if the selection is a state, and if so, set it to its child
                        hkState state = null;
                        // Selecting a state shifts the node commands to its child. For a state
                        // holding a clip, selection becomes that clip and traceNode becomes the
                        // state, so the Clip flyout targets the clip and its Wrap commands use the
                        // state.
                        if (selection != null && selection.ClassType == hkClassEnum.State)
                        {
                            state = selection as hkState;
                            selection = state.ChildNode.QuickDeref(0);
                            // set the wrap node to the state for state commands
                            traceNode = state;
                        }

                        #region State Machine Commands
                        // dereferenced selection as a state machine
                        hkStateMachine stateMachine = selection as hkStateMachine;
                        // State Machine commands
                        List<hkCommand> stateMachineCommands = new List<hkCommand>();

                        // Each cast below yields null when the selection is of another kind, so
                        // only the flyout matching the selected node gets a real target. The
                        // Create New commands all take the selected state machine itself, not
                        // parentStateMachine.
                        stateMachineCommands.Add(new hkFlyoutCommand(
                            "Create New",
                            "Create a new child state",
                            new hkCommand[]{
                                new hkAddStatesWithClipsCommand(stateMachine),
                                new hkAddStateWithBlendCommand(stateMachine),
                                new hkAddStateWithLayerCommand(stateMachine),
                                new hkAddStateWithStateMachineCommand(stateMachine),
                                new hkAddStateWithBehaviorFileReferenceCommand(stateMachine),
                                new hkAddStateWithModifierGeneratorCommand(stateMachine),
                                new hkAddStateWithGeneratorCommand(stateMachine),
                                new hkAddEmptyStateCommand(stateMachine)},
                            true));

                        // The variable commands take parentStateMachine rather than the selected
                        // node. The order in which they are added here is the order they appear in
                        // the Add Variable flyout.
                        List<hkCommand> varCommandList = new List<hkCommand>();
                        varCommandList.Add(new hkAddVariableCommand(hkVariableTypeEnum.Int8, parentStateMachine));
                        varCommandList.Add(new hkAddVariableCommand(hkVariableTypeEnum.Int16, parentStateMachine));
                        varCommandList.Add(new hkAddVariableCommand(hkVariableTypeEnum.Int32, parentStateMachine));
                        varCommandList.Add(new hkAddVariableCommand(hkVariableTypeEnum.Boolean, parentStateMachine));
                        varCommandList.Add(new hkAddVariableCommand(hkVariableTypeEnum.Real, parentStateMachine));
                        varCommandList.Add(new hkAddVariableCommand(hkVariableTypeEnum.ObjectPointer, parentStateMachine));
                        varCommandList.Add(new hkAddVariableCommand(hkVariableTypeEnum.Quaternion, parentStateMachine));
                        varCommandList.Add(new hkAddVariableCommand(hkVariableTypeEnum.Vector4, parentStateMachine));
                        // The commands are copied into an object array of menu items so that each
                        // entry can carry its own label.
                        object[] varObjectList = new object[varCommandList.Count];
                        for (int i = 0; i < varCommandList.Count; i++)
                        {
                            hkAddVariableCommand addVarCommand = varCommandList[i] as hkAddVariableCommand;
                            // The label uses the same description lookup as
                            // hkAddVariableCommand.Name, through the VariableType getter. The
                            // as-cast cannot yield null because the list above holds only
                            // hkAddVariableCommand objects.
                            string variableTypeDescription = hkFloatVariable.GetVariableEnumDescription(addVarCommand.VariableType);
                            varObjectList[i] = new hkCommandMenuItem(addVarCommand, false, variableTypeDescription);
                        }
                        stateMachineCommands.Add(new hkFlyoutCommand("Add Variable", "Select a Variable Type to Add", varObjectList, true));

                        // State listener children are added through parentStateMachine, like the
                        // selector generator and evaluate-expression children further down.
                        stateMachineCommands.Add(new hkAddChildCommand(hkClassEnum.StateListener, parentStateMachine));


                        List<hkCommand> propCommandList = new List<hkCommand>();

                        // Character properties follow the same pattern as variables, with sixteen
                        // types, all built against parentStateMachine.
                        propCommandList.Add(new hkAddCharacterPropertyCommand(hkCharacterPropertyTypeEnum.Int8, parentStateMachine));
                        propCommandList.Add(new hkAddCharacterPropertyCommand(hkCharacterPropertyTypeEnum.Int16, parentStateMachine));
                        propCommandList.Add(new hkAddCharacterPropertyCommand(hkCharacterPropertyTypeEnum.Int32, parentStateMachine));
                        propCommandList.Add(new hkAddCharacterPropertyCommand(hkCharacterPropertyTypeEnum.BSVectorInt8, parentStateMachine));
                        propCommandList.Add(new hkAddCharacterPropertyCommand(hkCharacterPropertyTypeEnum.BSVectorInt16, parentStateMachine));
                        propCommandList.Add(new hkAddCharacterPropertyCommand(hkCharacterPropertyTypeEnum.BSObjectPointer, parentStateMachine));
                        propCommandList.Add(new hkAddCharacterPropertyCommand(hkCharacterPropertyTypeEnum.BSQuaternion, parentStateMachine));
                        propCommandList.Add(new hkAddCharacterPropertyCommand(hkCharacterPropertyTypeEnum.BSVectorInt32, parentStateMachine));
                        propCommandList.Add(new hkAddCharacterPropertyCommand(hkCharacterPropertyTypeEnum.Boolean, parentStateMachine));
                        propCommandList.Add(new hkAddCharacterPropertyCommand(hkCharacterPropertyTypeEnum.Real, parentStateMachine));
                        propCommandList.Add(new hkAddCharacterPropertyCommand(hkCharacterPropertyTypeEnum.BSRotation, parentStateMachine));
                        propCommandList.Add(new hkAddCharacterPropertyCommand(hkCharacterPropertyTypeEnum.String, parentStateMachine));
                        propCommandList.Add(new hkAddCharacterPropertyCommand(hkCharacterPropertyTypeEnum.Vector4, parentStateMachine));
                        propCommandList.Add(new hkAddCharacterPropertyCommand(hkCharacterPropertyTypeEnum.BSVectorReal, parentStateMachine));
                        propCommandList.Add(new hkAddCharacterPropertyCommand(hkCharacterPropertyTypeEnum.BSVectorQuaternion, parentStateMachine));
                        propCommandList.Add(new hkAddCharacterPropertyCommand(hkCharacterPropertyTypeEnum.MemoryAuto, parentStateMachine));

                        // This is the same conversion as for variables: one hkCommandMenuItem per
                        // command, in list order, labelled by
                        // hkCharacterProperty.GetCharacterPropertyEnumDescription.
                        object[] propObjectList = new object[propCommandList.Count];
                        for (int i = 0; i < propCommandList.Count; i++)
                        {
                            hkAddCharacterPropertyCommand addCharPropCommand = propCommandList[i] as hkAddCharacterPropertyCommand;
                            string characterPropertyTypeDescription = hkCharacterProperty.GetCharacterPropertyEnumDescription(addCharPropCommand.CharacterPropertyType);
                            propObjectList[i] = new hkCommandMenuItem(addCharPropCommand, false, characterPropertyTypeDescription);
                        }
                        stateMachineCommands.Add(new hkFlyoutCommand("Add Character Property", "Select a Character Property Type to Add", propObjectList, true));
                        
                        
                        stateMachineCommands.Add(new hkAddChildCommand(hkClassEnum.SelectorGenerator, parentStateMachine));
                        stateMachineCommands.Add(new hkAddChildCommand(hkClassEnum.EvaluateExpressionCommand, parentStateMachine));

                        stateMachineCommands.Add(new hkDummyTextCommand("-")); // separator

                        // Wrap Inside gets its commands from hkContextMenuFactory using the
                        // selected state machine and traceNode. The Blend, Clip, Layer, Generator
                        // and Modifier flyouts call the same helper with their own casts.
                        stateMachineCommands.Add(new hkFlyoutCommand(
                            "Wrap Inside",
                            "Make this node the child of a new node",
                            hkContextMenuFactory.WrapCommandArray(stateMachine, traceNode),
                            true));
                        // Animation bundle assignment targets the selected state machine. The
                        // Blend, Layer and State flyouts add the same command for their own nodes.
                        stateMachineCommands.Add(new hkAssignClipsToAnimationBundleCommand(stateMachine));
                        objects.Add(new hkFlyoutCommand("State Machine", "Commands that modify State Machine nodes.", stateMachineCommands.ToArray(), true));                          
                        #endregion

                        #region Blend Commands
                        // dereferenced selection as a blend
                        hkBlend blend = selection as hkBlend;
                        // Blend commands
                        List<hkCommand> blendCommands = new List<hkCommand>();

                        // The Blend flyout mirrors the state machine's structure: an Add New
                        // flyout, a separator, Wrap Inside and bundle assignment, all targeting
                        // the selection cast to hkBlend.
                        blendCommands.Add(new hkFlyoutCommand(
                            "Add New",
                            "Add a new child state to the blend",
                            new hkCommand[]{
                                new hkAddClipsToBlendCommand(blend),
                                new hkAddBlendToBlendCommand(blend),
                                new hkAddStateMachineToBlendCommand(blend),
                                new hkAddBehaviorFileReferenceCommand(blend),
                                new hkAddModifierGeneratorToBlendCommand(blend),
                                new hkAddGeneratorToBlendCommand(blend)},
                            true));
                        blendCommands.Add(new hkDummyTextCommand("-")); // separator
                        blendCommands.Add(new hkFlyoutCommand(
                            "Wrap Inside",
                            "Make this node the child of a new node",
                            hkContextMenuFactory.WrapCommandArray(blend, traceNode),
                            true));
                        blendCommands.Add(new hkAssignClipsToAnimationBundleCommand(blend));
                        objects.Add(new hkFlyoutCommand("Blend", "Commands that modify Blend nodes.", blendCommands.ToArray(), true));
                        #endregion

                        #region Clip Commands
                        // dereferenced selection as a clip
                        hkClip clip = selection as hkClip;
                        // Clip commands
                        List<hkCommand> clipCommands = new List<hkCommand>();

                        // The Clip flyout holds Assign Animation and Wrap Inside.
                        // hkAssignAnimationToClipCommand returns at once when its clip is null.
                        clipCommands.Add(new hkAssignAnimationToClipCommand(clip));
                        clipCommands.Add(new hkDummyTextCommand("-")); // separator
                        clipCommands.Add(new hkFlyoutCommand(
                            "Wrap Inside",
                            "Make this node the child of a new node",
                            hkContextMenuFactory.WrapCommandArray(clip, traceNode),
                            true));
                        objects.Add(new hkFlyoutCommand("Clip", "Commands that modify Clip nodes.", clipCommands.ToArray(), true));
                        #endregion

                        #region Layer Commands
                        hkLayerGenerator layerGenerator = selection as hkLayerGenerator;

                        List<hkCommand> layerGeneratorCommands = new List<hkCommand>();
                        // The Layer Generator flyout follows the blend's layout, but its Add New
                        // ends with hkAddOtherToLayerCommand where the blend has a generator
                        // command.
                        layerGeneratorCommands.Add(new hkFlyoutCommand(
                            "Add New",
                            "Add a new child state to the blend",
                            new hkCommand[]{
                                new hkAddClipsToLayerCommand(layerGenerator),
                                new hkAddBlendToLayerCommand(layerGenerator),
                                new hkAddStateMachineToLayerCommand(layerGenerator),
                                new hkAddBehaviorFileReferenceCommand(layerGenerator),
                                new hkAddModifierGeneratorToLayerCommand(layerGenerator),
                                new hkAddOtherToLayerCommand(layerGenerator)},
                            true));

                        layerGeneratorCommands.Add(new hkDummyTextCommand("-")); // separator
                        layerGeneratorCommands.Add(new hkFlyoutCommand(
                            "Wrap Inside",
                            "Make this node the child of a new node",
                            hkContextMenuFactory.WrapCommandArray(layerGenerator, traceNode),
                            true));
                        layerGeneratorCommands.Add(new hkAssignClipsToAnimationBundleCommand(layerGenerator));
                        objects.Add(new hkFlyoutCommand("Layer Generator", "Commands that modify Layer Generator nodes.", layerGeneratorCommands.ToArray(), true));
                        #endregion

                        #region Generator Commands
                        hkCustomGenerator generator = selection as hkCustomGenerator;
                        // The Generator flyout has no commands of its own; its contents are just
                        // the wrap commands for the selection cast to hkCustomGenerator.
                        objects.Add(new hkFlyoutCommand("Generator", "Commands that operate on Generator nodes.", hkContextMenuFactory.WrapCommandArray(generator, traceNode), true));
                        #endregion


                        #region EventTrigger Commands
                        hkEventTrigger eventTrigger = selection as hkEventTrigger;

                        List<hkCommand> eventTriggerCommands = new List<hkCommand>();
                        // The Event Trigger flyout offers event and payload assignment for the
                        // selection cast to hkEventTrigger.
                        eventTriggerCommands.Add(new hkAssignEventTriggerEventCommand(eventTrigger));
                        eventTriggerCommands.Add(new hkAssignEventTriggerPayloadCommand(eventTrigger));

                        objects.Add(new hkFlyoutCommand("Event Trigger", "Commands that modify Event Triggers.", eventTriggerCommands.ToArray(), true));
                        #endregion

                        #region Modifier Commands
                        // dereferenced selection as a modifier
                        hkModifierGenerator modifierGenerator = selection as hkModifierGenerator;

                        // Modifier commands
                        List<hkCommand> modifierGeneratorCommands = new List<hkCommand>();
                        // The modifier generator commands are grouped by separators: add modifier,
                        // then assign modifier and child, then make unique, then remove from
                        // chain, then wrap. Make unique and remove from chain also receive
                        // traceNode.
                        modifierGeneratorCommands.Add(new hkAddModifierCommand(modifierGenerator));
                        modifierGeneratorCommands.Add(new hkDummyTextCommand("-"));
                        modifierGeneratorCommands.Add(new hkAssignModifierToModifierGeneratorCommand(modifierGenerator));
                        modifierGeneratorCommands.Add(new hkAssignChildToModifierGeneratorCommand(modifierGenerator));
                        modifierGeneratorCommands.Add(new hkDummyTextCommand("-"));
                        modifierGeneratorCommands.Add(new hkMakeUniqueCommand(modifierGenerator, traceNode));
                        modifierGeneratorCommands.Add(new hkDummyTextCommand("-"));
                        modifierGeneratorCommands.Add(new hkRemoveFromChainCommand(modifierGenerator, traceNode));
                        modifierGeneratorCommands.Add(new hkDummyTextCommand("-")); // separator
                        modifierGeneratorCommands.Add(new hkFlyoutCommand(
                            "Wrap Inside",
                            "Make this node the child of a new node",
                            hkContextMenuFactory.WrapCommandArray(modifierGenerator, traceNode),
                            true));
                        objects.Add(new hkFlyoutCommand("Modifier Generator", "Commands that modify Modifer Generators.", modifierGeneratorCommands.ToArray(), true));
                        #endregion


                        #region State Commands
                        // the selected state, if any
                        // State commands
                        List<hkCommand> stateCommands = new List<hkCommand>();

                        // state is null unless the single selection is a state, so every state
                        // command here gets null otherwise.
                        stateCommands.Add(new hkAddModifierCommand(state));
                        // Add New appears only for a state with no child node; a state that
                        // already has a child gets no such flyout.
                        if (state != null && state.ChildNode.RefCount == 0)
                        {
                            stateCommands.Add(new hkDummyTextCommand("-"));
                            stateCommands.Add(new hkFlyoutCommand(
                                "Add New",
                                "Add a new node to an empty state",
                                new hkCommand[]{
                                    new hkAddClipToStateCommand(state),
                                    new hkAddBlendToStateCommand(state),
                                    new hkAddStateMachineToStateCommand(state),
                                    new hkAddBehaviorFileReferenceCommand(state),
                                    new hkAddModifierGeneratorToStateCommand(state),
                                    new hkAddGeneratorToStateCommand(state)},
                                true));
                        }
                        stateCommands.Add(new hkDummyTextCommand("-")); // separator
                        // create new transitions to and from states
                        hkState[] stateArray = hkDataStore.Selection.GetSelectedStates();
                        // With two states and one transition selected, stateArray has 2 entries
                        // against a RefCount of 3. It therefore becomes null and the transition
                        // commands get no states.
                        if (stateArray.Length != hkDataStore.Selection.Selections.RefCount)
                        {
                            // Need every item to be a state to enable the commands;
                            // if there are non-state selections present, don't count the state selections
                            stateArray = null;
                        }
                        List<hkCommand> statesCommands = new List<hkCommand>();
                        // All three transition commands share the data store's auto-create-events
                        // flag and default transition duration, both read at build time.
                        statesCommands.Add(new hkCreateTransitionsFromStatesCommand(stateArray, hkDataStore.AutoCreateEvents, hkDataStore.DefaultTransitionDuration));
                        statesCommands.Add(new hkCreateTransitionsToStatesCommand(stateArray, hkDataStore.AutoCreateEvents, hkDataStore.DefaultTransitionDuration));
                        statesCommands.Add(new hkCreateWildcardTransitionsToStatesCommand(stateArray, hkDataStore.AutoCreateEvents, hkDataStore.DefaultTransitionDuration));
                        stateCommands.Add(new hkFlyoutCommand("Add Transitions", "Add a transition between two states in a state machine.", statesCommands.ToArray(), true));
                        stateCommands.Add(new hkDummyTextCommand("-")); // separator
                        hkBaseNode[] selectedNodes = hkDataStore.Selection.GetSelectedStatesAndTransitions();
                        // The move command is added only when every selected item is a state or a
                        // transition, using the same count comparison; otherwise it is left out of
                        // the menu entirely.
                        if (selectedNodes.Length == hkDataStore.Selections.RefCount)
                        {
                            stateCommands.Add(new hkMoveStatesAndTransitionsIntoParentStateMachineCommand(selectedNodes, parentStateMachine));
                        }
                        stateCommands.Add(new hkDummyTextCommand("-")); // separator
                        stateCommands.Add(new hkAssignClipsToAnimationBundleCommand(state));
                        stateCommands.Add(new hkDummyTextCommand("-")); // separator
                        // The default start state command pairs the selected state with
                        // parentStateMachine.
                        stateCommands.Add(new hkSetAsDefaultStartStateCommand(state, parentStateMachine));
                        objects.Add(new hkFlyoutCommand("State", "Commands that modify State nodes.", stateCommands.ToArray(), true));
                        #endregion

                        #region Transition Commands

                        // The transition commands cover event, condition and effect, all for the
                        // selection cast to hkTransition.
                        hkTransition transition = selection as hkTransition;

                        List<hkCommand> transitionCommands = new List<hkCommand>();
                        transitionCommands.Add(new hkAssignTransitionEventCommand(transition));
                        transitionCommands.Add(new hkAssignTransitionConditionCommand(transition));
                        transitionCommands.Add(new hkAssignTransitionEffectCommand(transition));

                        objects.Add(new hkFlyoutCommand("Transition", "Commands that modify Transitions.", transitionCommands.ToArray(), true));
                        #endregion

                        break;
                    }
                #endregion

                #region Tools Menu
                // The contents of the Tools menu
                case hkMenuType.Tools:
                    {
                        objects.Add(new hkDisplayOptionsFormCommand());
                        objects.Add(new hkDummyTextCommand("-")); // separator
                        // The Tools menu holds only the options dialog and the auto-rename dialog,
                        // with a separator between them.
                        objects.Add(new hkDisplayAutoRenameFormCommand());

                        break;
                    }
                #endregion

                #region Network Menu
                // The contents of the Network Menu
                case hkMenuType.Network:
                    {
                        string msg = "Opens the remote connection dialog, allowing debugging of console or local host in Havok Animation Tool.";
                        // This item posts a ShowConnectDialog message through hkMessagePump. The
                        // null last argument gives it no enabled callback, unlike the Cut, Copy
                        // and Paste items.
                        objects.Add(new hkSingleCastDelegateCommand("Remote Connection", msg, delegate() { hkMessagePump.Send(null, "ShowConnectDialog"); }, null));
                        break;
                    }
                #endregion

                #region Help Menu
                // The contents of the Help menu
                case hkMenuType.Help:
                    {
                        // The two user guide commands differ only in their language string; both
                        // pass null as the first argument.
                        objects.Add(new hkDisplayUserGuideCommand(null, "English"));
                        objects.Add(new hkDisplayUserGuideCommand(null, "Japanese"));
                        objects.Add(new hkDummyTextCommand("-"));
                        objects.Add(new hkDisplayTutorialProjectsCommand());
                        objects.Add(new hkDisplayTutorialVideosCommand());
                        objects.Add(new hkDummyTextCommand("-"));
                        objects.Add(new hkDisplayKeyboardShortcutListCommand());
                        objects.Add(new hkDummyTextCommand("-"));
                        objects.Add(new hkDisplayAboutBoxCommand());

                        break;
                    }
                #endregion
            }

            // The list is converted to an array for BuildMenuItemsFromObjects. A menu type with no
            // case returns an empty array.
            return objects.ToArray();
        }

        #endregion
    }
}
