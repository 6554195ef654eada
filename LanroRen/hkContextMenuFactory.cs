/*
 * Builds WinForms context menus for the editor by collecting command objects into a List<object>,
 * turning the array into items with hkMenuFactoryUtils.BuildMenuItemsFromObjects, and adding those
 * items to a new hkContextMenuStrip. CreateFromBaseNode chooses commands from one node's
 * ClassType. CreateFromMultipleBaseNodes chooses them from flags computed over a whole selection.
 * CreateFromFolderName works from a folder label, and CreateFromBehaviorFile from a file and a
 * position. WrapCommandArray supplies the shared "Wrap Inside" submenu, and
 * AddSourceControlCommands appends the shared version-control block. In every builder here,
 * settings such as "VersionControl.EnableVersionControl" are read afresh on each call, so a menu
 * reflects the configuration at the moment it is opened.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using hkManagedDataModel;
using CustomControls;

namespace LanroRen
{
    //
    // Factory class to create context menus.
    //
    public class hkContextMenuFactory
    {
        /// <summary>
        /// Returns null only for a null node; otherwise it returns a menu that starts with
        /// "Properties..." and a "-" entry, whatever the type. The parent argument goes to the
        /// commands that act on the link between node and the node above it, such as wrap, remove
        /// this use, make unique and remove from chain. treeView matters only for file nodes in the
        /// default case, where it decides whether source-control commands appear.
        /// </summary>
        public static ContextMenuStrip CreateFromBaseNode(hkBaseNode node, hkBaseNode parent, TreeView treeView)
        {
            // No strip is created for a null node, so callers must handle a null return as well as
            // a strip that holds only a few entries.
            if (node == null)
            {
                return null;
            }

            // Typed as object, the list accepts every kind of entry added below, including the
            // hkCommandMenuItem and hkNonUndoableCommand wrappers. The order of the Add calls is
            // the order of the array handed to BuildMenuItemsFromObjects at the end.
            List<object> commands = new List<object>();
            // This entry does not receive the node. Its delegate only sends the "ShowScratchPad"
            // message through hkMessagePump with a null first argument, leaving the work to
            // whatever handles that message.
            commands.Add(new hkSingleCastDelegateCommand("Properties...", () => { hkMessagePump.Send(null, "ShowScratchPad"); }));
            commands.Add(new hkDummyTextCommand("-"));

            // Both settings are read once per call and shared by every branch below; lang goes to
            // each hkDisplayUserGuideCommand. The casts unbox the stored objects. A missing
            // "VersionControl.EnableVersionControl" value (null) or one that is not a bool throws
            // before any menu exists. A missing language setting simply yields a null lang.
            string lang = (string)hkDataStore.Config.GetValue("General.UserGuideLanguage");
            bool versioncontrol = (bool)hkDataStore.Config.GetValue("VersionControl.EnableVersionControl");

            // Dispatch is on the ClassType value, not on the runtime type. Each case then casts
            // with as, so it relies on the ClassType matching the class it casts to; when they
            // differ, the as cast gives null and the commands are built with null.
            switch (node.ClassType)
            {
                case hkClassEnum.hkbStateMachine:
                    {
                        hkStateMachine stateMachine = node as hkStateMachine;
                        // "Create New" bundles eight add-state commands, each a fresh object bound
                        // to this state machine, under a single menu entry.
                        commands.Add(new hkFlyoutCommand("Create New", "Create a new child state", new hkCommand[] { 
                                                                                    new hkAddStatesWithClipsCommand(stateMachine),
                                                                                    new hkAddStateWithBlendCommand(stateMachine),
                                                                                    new hkAddStateWithLayerCommand(stateMachine),
                                                                                    new hkAddStateWithStateMachineCommand(stateMachine),
                                                                                    new hkAddStateWithBehaviorFileReferenceCommand(stateMachine),
                                                                                    new hkAddStateWithModifierGeneratorCommand(stateMachine),
                                                                                    new hkAddStateWithGeneratorCommand(stateMachine),
                                                                                    new hkAddEmptyStateCommand(stateMachine) }, true));

                        commands.Add(new hkDummyTextCommand("-"));
                        // WrapCommandArray builds a new set of eight wrap commands for this node
                        // and its parent. The same call pattern repeats in each wrappable case
                        // below, so a change to the wrap choices belongs in WrapCommandArray, not
                        // here.
                        commands.Add(new hkFlyoutCommand("Wrap Inside", "Make this node the child of a new node", WrapCommandArray(stateMachine, parent), true));
                        commands.Add(new hkAssignClipsToAnimationBundleCommand(stateMachine));
                        commands.Add(new hkDummyTextCommand("-"));
                        // The clipboard entries take static hkCutCopyPaste methods as delegates,
                        // with CanCutAndCopy or CanPaste passed alongside. None of them receives
                        // the node, so they act on whatever hkCutCopyPaste works with, not on the
                        // node this menu was built for.
                        commands.Add(new hkSingleCastDelegateCommand("Cut", hkCutCopyPaste.Cut, hkCutCopyPaste.CanCutAndCopy));
                        commands.Add(new hkSingleCastDelegateCommand("Copy", hkCutCopyPaste.Copy, hkCutCopyPaste.CanCutAndCopy));
                        commands.Add(new hkSingleCastDelegateCommand("Paste", hkCutCopyPaste.Paste, hkCutCopyPaste.CanPaste));
                        commands.Add(new hkSingleCastDelegateCommand("Paste Special...", hkCutCopyPaste.PasteSpecial, hkCutCopyPaste.CanPaste));
                        commands.Add(new hkDummyTextCommand("-"));
                        // Delete gets only the node, while hkRemoveThisUseCommand also gets
                        // parent, so only the second one is tied to this particular parent link.
                        commands.Add(new hkDeleteNodeCommand(stateMachine));
                        commands.Add(new hkRemoveThisUseCommand(stateMachine, parent));
                        commands.Add(new hkDummyTextCommand("-"));
                        commands.Add(new hkAutoRenameNodeCommand(stateMachine));
                        commands.Add(new hkCopyNameCommand(stateMachine));
                        commands.Add(new hkDummyTextCommand("-"));
                        commands.Add(new hkDisplayUserGuideCommand(stateMachine, lang));
                    }
                    break;

                case hkClassEnum.hkbBlender:
                    {
                        // The blend case follows the same layout as the state machine case.
                        // Differences: an "Add New" flyout of six child kinds replaces the
                        // add-state flyout, there are no clipboard entries, and the naming group
                        // gains hkRenameCommand.
                        hkBlend blend = node as hkBlend;
                        commands.Add(new hkFlyoutCommand("Add New", "Add a new child state to the blend", new hkCommand[] { 
                                                                               new hkAddClipsToBlendCommand(blend),
                                                                               new hkAddBlendToBlendCommand(blend),
                                                                               new hkAddStateMachineToBlendCommand(blend),
                                                                               new hkAddBehaviorFileReferenceCommand(blend),
                                                                               new hkAddModifierGeneratorToBlendCommand(blend),
                                                                               new hkAddGeneratorToBlendCommand(blend) }, true));
                        commands.Add(new hkDummyTextCommand("-"));
                        commands.Add(new hkFlyoutCommand("Wrap Inside", "Make this node the child of a new node", WrapCommandArray(blend, parent), true));
                        commands.Add(new hkAssignClipsToAnimationBundleCommand(blend));
                        commands.Add(new hkDummyTextCommand("-"));
                        commands.Add(new hkDeleteNodeCommand(blend));
                        commands.Add(new hkRemoveThisUseCommand(blend, parent));
                        commands.Add(new hkDummyTextCommand("-"));
                        commands.Add(new hkRenameCommand(blend));
                        commands.Add(new hkAutoRenameNodeCommand(blend));
                        commands.Add(new hkCopyNameCommand(blend));
                        commands.Add(new hkDummyTextCommand("-"));
                        commands.Add(new hkDisplayUserGuideCommand(blend, lang));
                    }
                    break;

                case hkClassEnum.hkbLayer:
                    {
                        // The layer case follows the blend layout without hkRenameCommand.
                        // hkAddBehaviorFileReferenceCommand is used in the blend, layer and state
                        // flyouts and is constructed with whichever of those nodes it is given.
                        hkLayerGenerator layer = node as hkLayerGenerator;
                        commands.Add(new hkFlyoutCommand("Add New", "Add a new child state to the layer generator", new hkCommand[] { 
                                                                               new hkAddClipsToLayerCommand(layer),
                                                                               new hkAddBlendToLayerCommand(layer),
                                                                               new hkAddStateMachineToLayerCommand(layer),
                                                                               new hkAddBehaviorFileReferenceCommand(layer),
                                                                               new hkAddModifierGeneratorToLayerCommand(layer),
                                                                               new hkAddOtherToLayerCommand(layer) }, true));
                        commands.Add(new hkDummyTextCommand("-"));
                        commands.Add(new hkFlyoutCommand("Wrap Inside", "Make this node the child of a new node", WrapCommandArray(layer, parent), true));
                        commands.Add(new hkAssignClipsToAnimationBundleCommand(layer));
                        commands.Add(new hkDummyTextCommand("-"));
                        commands.Add(new hkDeleteNodeCommand(layer));
                        commands.Add(new hkRemoveThisUseCommand(layer, parent));
                        commands.Add(new hkDummyTextCommand("-"));
                        commands.Add(new hkAutoRenameNodeCommand(layer));
                        commands.Add(new hkCopyNameCommand(layer));
                        commands.Add(new hkDummyTextCommand("-"));
                        commands.Add(new hkDisplayUserGuideCommand(layer, lang));
                    }
                    break;

                case hkClassEnum.hkbClip:
                    {
                        // Clips get no add flyout. The first entries assign an animation to the
                        // clip and make it unique with respect to parent, followed by the usual
                        // wrap, delete and naming groups.
                        hkClip clip = node as hkClip;
                        commands.Add(new hkAssignAnimationToClipCommand(clip));
                        commands.Add(new hkDummyTextCommand("-"));
                        commands.Add(new hkMakeUniqueCommand(clip, parent));
                        commands.Add(new hkDummyTextCommand("-"));
                        commands.Add(new hkFlyoutCommand("Wrap Inside", "Make this node the child of a new node", WrapCommandArray(clip, parent), true));
                        commands.Add(new hkDummyTextCommand("-"));
                        commands.Add(new hkDeleteNodeCommand(clip));
                        commands.Add(new hkRemoveThisUseCommand(clip, parent));
                        commands.Add(new hkDummyTextCommand("-"));
                        commands.Add(new hkAutoRenameNodeCommand(clip));
                        commands.Add(new hkCopyNameCommand(clip));
                        commands.Add(new hkDummyTextCommand("-"));
                        commands.Add(new hkDisplayUserGuideCommand(clip, lang));
                        // clip.Animation is dereferenced at index 0 while the menu is being built,
                        // so the folder target is fixed at that point and not looked up again when
                        // the entry is chosen.
                        commands.Add(new hkOpenContainingFolderCommand(clip.Animation.QuickDeref(0)));
                    }
                    break;

                case hkClassEnum.hkbModifierGenerator:
                    {
                        // The modifier generator gets two separate assign commands, one for its
                        // modifier and one for its child, ahead of the make-unique and
                        // remove-from-chain entries.
                        hkModifierGenerator modifierGenerator = node as hkModifierGenerator;
                        commands.Add(new hkAddModifierCommand(modifierGenerator));
                        commands.Add(new hkDummyTextCommand("-"));
                        commands.Add(new hkAssignModifierToModifierGeneratorCommand(modifierGenerator));
                        commands.Add(new hkAssignChildToModifierGeneratorCommand(modifierGenerator));
                        commands.Add(new hkDummyTextCommand("-"));
                        commands.Add(new hkMakeUniqueCommand(modifierGenerator, parent));
                        commands.Add(new hkDummyTextCommand("-"));
                        // Like make unique and remove this use, hkRemoveFromChainCommand gets
                        // parent as well as the node, so it acts on this specific place in the
                        // graph.
                        commands.Add(new hkRemoveFromChainCommand(modifierGenerator, parent));
                        commands.Add(new hkDummyTextCommand("-"));
                        commands.Add(new hkFlyoutCommand("Wrap Inside", "Make this node the child of a new node", WrapCommandArray(modifierGenerator, parent), true));
                        commands.Add(new hkDummyTextCommand("-"));
                        commands.Add(new hkDeleteNodeCommand(modifierGenerator));
                        commands.Add(new hkRemoveThisUseCommand(modifierGenerator, parent));
                        commands.Add(new hkDummyTextCommand("-"));
                        commands.Add(new hkAutoRenameNodeCommand(modifierGenerator));
                        commands.Add(new hkCopyNameCommand(modifierGenerator));
                        commands.Add(new hkDummyTextCommand("-"));
                        commands.Add(new hkDisplayUserGuideCommand(modifierGenerator, lang));
                    }
                    break;

                case hkClassEnum.hkbStateMachineStateInfo:
                    {
                        // The parent state machine is the first entry of the state's ParentNodes,
                        // resolved once here. The transition, move and default-start commands in
                        // both branches below share it. If that entry is not an hkStateMachine,
                        // the as cast gives null and those commands receive null.
                        hkState stateInfo = node as hkState;
                        hkStateMachine parentStateMachine = stateInfo.ParentNodes.QuickDeref(0) as hkStateMachine;

                        commands.Add(new hkAddModifierCommand(stateInfo));
                        // The branch depends on whether the state already has a child. A RefCount
                        // of 0 on ChildNode gets an "Add New" flyout to fill the state. A state
                        // with a child gets "Wrap Inside" and the animation-bundle command
                        // instead. Example: a freshly added empty state shows Add New but no Wrap
                        // Inside; once a clip is attached, RefCount is non-zero and the menu swaps
                        // to the second list.
                        if (stateInfo.ChildNode.RefCount == 0)
                        {
                            commands.Add(new hkDummyTextCommand("-"));
                            commands.Add(new hkFlyoutCommand("Add New", "Add a new node to an empty state", new hkCommand[] {
                                                                        new hkAddClipToStateCommand(stateInfo),
                                                                        new hkAddBlendToStateCommand(stateInfo),
                                                                        new hkAddStateMachineToStateCommand(stateInfo),
                                                                        new hkAddBehaviorFileReferenceCommand(stateInfo),
                                                                        new hkAddModifierGeneratorToStateCommand(stateInfo),
                                                                        new hkAddGeneratorToStateCommand(stateInfo) }, true));
                            commands.Add(new hkDummyTextCommand("-"));
                            // All three transition commands get the state, its parent state
                            // machine, and the current values of hkDataStore.AutoCreateEvents and
                            // hkDataStore.DefaultTransitionDuration, fetched while the menu is
                            // being built.
                            commands.Add(new hkFlyoutCommand("Add Transition", "Add a new transition", new hkCommand[] {
                                                                        new hkCreateTransitionFromStateCommand(stateInfo, parentStateMachine, hkDataStore.AutoCreateEvents, hkDataStore.DefaultTransitionDuration),
                                                                        new hkCreateTransitionToStateCommand(stateInfo, parentStateMachine, hkDataStore.AutoCreateEvents, hkDataStore.DefaultTransitionDuration),
                                                                        new hkCreateWildcardTransitionToStateCommand(stateInfo, parentStateMachine, hkDataStore.AutoCreateEvents, hkDataStore.DefaultTransitionDuration) }, true));
                            commands.Add(new hkDummyTextCommand("-"));
                            // The move command uses the same parentStateMachine resolved above, so
                            // it shares the null case described there.
                            commands.Add(new hkMoveStateIntoParentStateMachineCommand(stateInfo, parentStateMachine));
                            commands.Add(new hkDummyTextCommand("-"));
                            // Two selection commands are offered side by side, a root-only variant
                            // and a full variant, both bound to this state.
                            commands.Add(new hkSelectClipsWithinStateRootOnlyCommand(stateInfo));
                            commands.Add(new hkSelectClipsWithinStateCommand(stateInfo));
                            commands.Add(new hkDummyTextCommand("-"));
                            // Setting the default start state needs both the state and the state
                            // machine it belongs to, again the one resolved from ParentNodes.
                            commands.Add(new hkSetAsDefaultStartStateCommand(stateInfo, parentStateMachine));
                            commands.Add(new hkDummyTextCommand("-"));
                            commands.Add(new hkSingleCastDelegateCommand("Cut", hkCutCopyPaste.Cut, hkCutCopyPaste.CanCutAndCopy));
                            commands.Add(new hkSingleCastDelegateCommand("Copy", hkCutCopyPaste.Copy, hkCutCopyPaste.CanCutAndCopy));
                            commands.Add(new hkSingleCastDelegateCommand("Paste", hkCutCopyPaste.Paste, hkCutCopyPaste.CanPaste));
                            commands.Add(new hkSingleCastDelegateCommand("Paste Special...", hkCutCopyPaste.PasteSpecial, hkCutCopyPaste.CanPaste));
                            commands.Add(new hkDummyTextCommand("-"));
                            commands.Add(new hkDeleteNodeCommand(stateInfo));
                            commands.Add(new hkDummyTextCommand("-"));
                            commands.Add(new hkRenameCommand(stateInfo));
                            commands.Add(new hkAutoRenameNodeCommand(stateInfo));
                            commands.Add(new hkCopyNameCommand(stateInfo));
                            commands.Add(new hkDummyTextCommand("-"));
                            commands.Add(new hkDisplayUserGuideCommand(stateInfo, lang));
                        }
                        else
                        {
                            commands.Add(new hkDummyTextCommand("-"));
                            commands.Add(new hkFlyoutCommand("Add Transition", "Add a new transition", new hkCommand[] {
                                                                        new hkCreateTransitionFromStateCommand(stateInfo, parentStateMachine, hkDataStore.AutoCreateEvents, hkDataStore.DefaultTransitionDuration),
                                                                        new hkCreateTransitionToStateCommand(stateInfo, parentStateMachine, hkDataStore.AutoCreateEvents, hkDataStore.DefaultTransitionDuration),
                                                                        new hkCreateWildcardTransitionToStateCommand(stateInfo, parentStateMachine, hkDataStore.AutoCreateEvents, hkDataStore.DefaultTransitionDuration) }, true));
                            commands.Add(new hkDummyTextCommand("-"));
                            commands.Add(new hkMoveStateIntoParentStateMachineCommand(stateInfo, parentStateMachine));
                            commands.Add(new hkDummyTextCommand("-"));
                            // Unlike every other "Wrap Inside" entry, this one wraps the state's
                            // child, not the state itself, and passes the state in the parent
                            // position. The wrapper is therefore built around stateInfo.Child with
                            // the state standing in as its parent.
                            commands.Add(new hkFlyoutCommand("Wrap Inside", "Make this node the child of a new node", WrapCommandArray(stateInfo.Child, stateInfo), true));
                            // The animation-bundle command is offered only in this branch, where
                            // the state has a child.
                            commands.Add(new hkAssignClipsToAnimationBundleCommand(stateInfo));
                            commands.Add(new hkDummyTextCommand("-"));
                            commands.Add(new hkSelectClipsWithinStateRootOnlyCommand(stateInfo));
                            commands.Add(new hkSelectClipsWithinStateCommand(stateInfo));
                            commands.Add(new hkDummyTextCommand("-"));
                            commands.Add(new hkSetAsDefaultStartStateCommand(stateInfo, parentStateMachine));
                            commands.Add(new hkDummyTextCommand("-"));
                            commands.Add(new hkSingleCastDelegateCommand("Cut", hkCutCopyPaste.Cut, hkCutCopyPaste.CanCutAndCopy));
                            commands.Add(new hkSingleCastDelegateCommand("Copy", hkCutCopyPaste.Copy, hkCutCopyPaste.CanCutAndCopy));
                            commands.Add(new hkSingleCastDelegateCommand("Paste", hkCutCopyPaste.Paste, hkCutCopyPaste.CanPaste));
                            commands.Add(new hkSingleCastDelegateCommand("Paste Special...", hkCutCopyPaste.PasteSpecial, hkCutCopyPaste.CanPaste));
                            commands.Add(new hkDummyTextCommand("-"));
                            commands.Add(new hkDeleteNodeCommand(stateInfo));
                            commands.Add(new hkDummyTextCommand("-"));
                            commands.Add(new hkRenameCommand(stateInfo));
                            commands.Add(new hkAutoRenameNodeCommand(stateInfo));
                            commands.Add(new hkCopyNameCommand(stateInfo));
                            commands.Add(new hkDummyTextCommand("-"));
                            commands.Add(new hkDisplayUserGuideCommand(stateInfo, lang));
                        }
                    }
                    break;

                case hkClassEnum.hkbStateMachineTransitionInfo:
                    {
                        // The transition menu starts with three assign commands (condition, event,
                        // effect), followed by clipboard, delete and naming groups. It has no
                        // remove-this-use entry, so parent is not used for transitions.
                        hkTransition transitionInfo = node as hkTransition;

                        commands.Add(new hkAssignTransitionConditionCommand(transitionInfo));
                        commands.Add(new hkAssignTransitionEventCommand(transitionInfo));
                        commands.Add(new hkAssignTransitionEffectCommand(transitionInfo));
                        commands.Add(new hkDummyTextCommand("-"));
                        commands.Add(new hkSingleCastDelegateCommand("Cut", hkCutCopyPaste.Cut, hkCutCopyPaste.CanCutAndCopy));
                        commands.Add(new hkSingleCastDelegateCommand("Copy", hkCutCopyPaste.Copy, hkCutCopyPaste.CanCutAndCopy));
                        commands.Add(new hkSingleCastDelegateCommand("Paste", hkCutCopyPaste.Paste, hkCutCopyPaste.CanPaste));
                        commands.Add(new hkSingleCastDelegateCommand("Paste Special...", hkCutCopyPaste.PasteSpecial, hkCutCopyPaste.CanPaste));
                        commands.Add(new hkDummyTextCommand("-"));
                        commands.Add(new hkDeleteNodeCommand(transitionInfo));
                        commands.Add(new hkDummyTextCommand("-"));
                        commands.Add(new hkRenameCommand(transitionInfo));
                        commands.Add(new hkAutoRenameNodeCommand(transitionInfo));
                        commands.Add(new hkCopyNameCommand(transitionInfo));
                        commands.Add(new hkDummyTextCommand("-"));
                        commands.Add(new hkDisplayUserGuideCommand(transitionInfo, lang));
                    }
                    break;

                case hkClassEnum.hkbCustomGenerator:
                    {
                        // Custom generators get make unique, wrap, delete and remove this use, all
                        // with parent, but no add or assign commands.
                        hkCustomGenerator customGenerator = node as hkCustomGenerator;
                        commands.Add(new hkMakeUniqueCommand(customGenerator, parent));
                        commands.Add(new hkDummyTextCommand("-"));
                        commands.Add(new hkFlyoutCommand("Wrap Inside", "Make this node the child of a new node", WrapCommandArray(customGenerator, parent), true));
                        commands.Add(new hkDummyTextCommand("-"));
                        commands.Add(new hkDeleteNodeCommand(customGenerator));
                        commands.Add(new hkRemoveThisUseCommand(customGenerator, parent));
                        commands.Add(new hkDummyTextCommand("-"));
                        commands.Add(new hkAutoRenameNodeCommand(customGenerator));
                        commands.Add(new hkCopyNameCommand(customGenerator));
                        commands.Add(new hkDummyTextCommand("-"));
                        commands.Add(new hkDisplayUserGuideCommand(customGenerator, lang));
                    }
                    break;

                case hkClassEnum.hkbCustomModifier:
                    {
                        // Custom modifiers get hkAddModifierCommand and the parent-based commands
                        // but no "Wrap Inside" flyout.
                        hkCustomModifier customModifier = node as hkCustomModifier;
                        commands.Add(new hkAddModifierCommand(customModifier));
                        commands.Add(new hkDummyTextCommand("-"));
                        commands.Add(new hkMakeUniqueCommand(customModifier, parent));
                        commands.Add(new hkDummyTextCommand("-"));
                        commands.Add(new hkDeleteNodeCommand(customModifier));
                        commands.Add(new hkRemoveThisUseCommand(customModifier, parent));
                        commands.Add(new hkDummyTextCommand("-"));
                        commands.Add(new hkAutoRenameNodeCommand(customModifier));
                        commands.Add(new hkCopyNameCommand(customModifier));
                        commands.Add(new hkDummyTextCommand("-"));
                        commands.Add(new hkDisplayUserGuideCommand(customModifier, lang));
                    }
                    break;

                // Six ClassType values share one block. It works on node as hkBaseNode with no
                // cast, so no command here depends on a cast succeeding.
                case hkClassEnum.hkbCharacterStringData:
                case hkClassEnum.hkbVariableInfo:
                case hkClassEnum.hkbVariableBindingSet:
                case hkClassEnum.hkbExpressionCondition:
                case hkClassEnum.hkbStateMachineEventPropertyArray:
                case hkClassEnum.hkbGeneratorTransitionEffect:
                    {
                        commands.Add(new hkDeleteNodeCommand(node));
                        commands.Add(new hkRemoveThisUseCommand(node, parent));
                        commands.Add(new hkDummyTextCommand("-"));
                        commands.Add(new hkMakeUniqueCommand(node, parent));
                        commands.Add(new hkDummyTextCommand("-"));
                        commands.Add(new hkAutoRenameNodeCommand(node));
                        commands.Add(new hkCopyNameCommand(node));
                        commands.Add(new hkDummyTextCommand("-"));
                        commands.Add(new hkDisplayUserGuideCommand(node, lang));
                    }
                    break;

                case hkClassEnum.hkbEventRangeData:
                    {
                        // Event range data is cast to hkEventTrigger twice, once for each assign
                        // command; both receive the same result, including null if the node is not
                        // an hkEventTrigger.
                        commands.Add(new hkAssignEventTriggerEventCommand(node as hkEventTrigger));
                        commands.Add(new hkAssignEventTriggerPayloadCommand(node as hkEventTrigger));
                        commands.Add(new hkDummyTextCommand("-"));
                        commands.Add(new hkDeleteNodeCommand(node));
                        commands.Add(new hkRemoveThisUseCommand(node, parent));
                        commands.Add(new hkDummyTextCommand("-"));
                        commands.Add(new hkMakeUniqueCommand(node, parent));
                        commands.Add(new hkDummyTextCommand("-"));
                        commands.Add(new hkAutoRenameNodeCommand(node));
                        commands.Add(new hkCopyNameCommand(node));
                        commands.Add(new hkDummyTextCommand("-"));
                        commands.Add(new hkDisplayUserGuideCommand(node, lang));
                    }
                    break;

                case hkClassEnum.hkbEvent:
                    {
                        // Adding an event ignores the parent argument. The target is the state
                        // machine returned by
                        // hkDataStore.Selection.GetNearestParentStateMachine(), evaluated while
                        // the menu is built, so it depends on the current selection, not on the
                        // clicked node's parent.
                        commands.Add(new hkAddChildCommand(hkClassEnum.hkbEvent, hkDataStore.Selection.GetNearestParentStateMachine()));
                        commands.Add(new hkDummyTextCommand("-"));
                        // Raising the event uses the node cast to hkEvent, while the remaining
                        // commands take the node as hkBaseNode.
                        commands.Add(new hkRaiseEventCommand(node as hkEvent));
                        commands.Add(new hkDummyTextCommand("-"));
                        commands.Add(new hkDeleteNodeCommand(node));
                        commands.Add(new hkRemoveThisUseCommand(node, parent));
                        commands.Add(new hkDummyTextCommand("-"));
                        commands.Add(new hkMakeUniqueCommand(node, parent));
                        commands.Add(new hkDummyTextCommand("-"));
                        commands.Add(new hkAutoRenameNodeCommand(node));
                        commands.Add(new hkCopyNameCommand(node));
                        commands.Add(new hkDummyTextCommand("-"));
                        commands.Add(new hkDisplayUserGuideCommand(node, lang));
                    }
                    break;

                case hkClassEnum.hkbGamepadConfig:
                    {
                        // The gamepad config cast is used only for the duplicate command. Delete
                        // and naming take the base node, and there are no parent-based entries.
                        hkGamepadConfig gamepad = node as hkGamepadConfig;
                        commands.Add(new hkDuplicateGamepadCommand(gamepad));
                        commands.Add(new hkDummyTextCommand("-"));
                        commands.Add(new hkDeleteNodeCommand(node));
                        commands.Add(new hkDummyTextCommand("-"));
                        commands.Add(new hkAutoRenameNodeCommand(node));
                        commands.Add(new hkCopyNameCommand(node));
                        commands.Add(new hkDummyTextCommand("-"));
                        commands.Add(new hkDisplayUserGuideCommand(node, lang));
                    }
                    break;

                case hkClassEnum.hkbSequence:
                    {
                        // Sequences get only delete, the two naming commands and the user guide.
                        commands.Add(new hkDeleteNodeCommand(node));
                        commands.Add(new hkDummyTextCommand("-"));
                        commands.Add(new hkAutoRenameNodeCommand(node));
                        commands.Add(new hkCopyNameCommand(node));
                        commands.Add(new hkDummyTextCommand("-"));
                        commands.Add(new hkDisplayUserGuideCommand(node, lang));
                    }
                    break;

                case hkClassEnum.hkbBehaviorReferenceGenerator:
                    {
                        // A behavior file reference gets wrap, delete and remove this use, all
                        // tied to parent, followed by the naming group and the user guide.
                        hkBehaviorFileReference reference = node as hkBehaviorFileReference;
                        commands.Add(new hkFlyoutCommand("Wrap Inside", "Make this node the child of a new node", WrapCommandArray(reference, parent), true));
                        commands.Add(new hkDummyTextCommand("-"));
                        commands.Add(new hkDeleteNodeCommand(reference));
                        commands.Add(new hkRemoveThisUseCommand(reference, parent));
                        commands.Add(new hkDummyTextCommand("-"));
                        commands.Add(new hkDummyTextCommand("-"));
                        commands.Add(new hkAutoRenameNodeCommand(reference));
                        commands.Add(new hkCopyNameCommand(reference));
                        commands.Add(new hkDummyTextCommand("-"));
                        commands.Add(new hkDisplayUserGuideCommand(reference, lang));
                    }
                    break;

                default:
                    // Every ClassType not listed above reaches this default case. Nodes that
                    // report IsRefFile get file commands. Any other node is logged as an error,
                    // and the returned menu then holds just the Properties entry and its "-"
                    // entry.
                    if (node.IsRefFile)
                    {
                        // fileBase is null when the node is not an hkFileBaseNode. It is used only
                        // further down, to decide whether to offer refresh.
                        hkFileBaseNode fileBase = node as hkFileBaseNode;
                        hkRefFile refFile = node.GetRefFile();
                        string filename = refFile.ItemName;
                        // The first item returned by EnumItems(null, null, 1, 1) is treated as the
                        // file's root node. Indexing [0] needs at least one item, or
                        // ArgumentOutOfRangeException is thrown. An item that is not an hkBaseNode
                        // leaves rootNode null and skips the first test.
                        List<hkIRefFileItem> refFileItems = refFile.EnumItems(null, null, 1, 1);
                        hkBaseNode rootNode = refFileItems[0] as hkBaseNode;

                        // The three file kinds are tested in order and only one can apply. A file
                        // whose root is an hkStateMachine gets the behavior-file commands.
                        // Otherwise the node's own runtime type selects terrain or character
                        // commands. Any other file gets only the shared tail below.
                        if (rootNode != null &&
                            rootNode.ClassType == hkClassEnum.hkbStateMachine)
                        {
                            commands.Add(new hkAssignToCharacterCommand(rootNode as hkStateMachine));
                            commands.Add(new hkDummyTextCommand("-"));
                            commands.Add(new hkSaveCopyAsCommand(refFile));
                            // Deleting from project and server is wrapped in hkNonUndoableCommand;
                            // the character branch wraps its delete the same way.
                            commands.Add(new hkNonUndoableCommand(new hkDeleteFromProjectAndServerCommand(refFile)));
                        }
                        else if (node is hkTerrainHKX)
                        {
                            hkTerrainHKX terrain = node as hkTerrainHKX;
                            // The terrain command is built with the opposite of the current
                            // viewport state. Example: terrain that is active now gets a command
                            // constructed with false.
                            commands.Add(new hkSetTerrainActiveInViewportCommand(terrain, !terrain.IsActiveInViewport()));
                        }
                        else if (node is hkCharacter)
                        {
                            hkCharacter character = node as hkCharacter;
                            // The character command is built with the negation of IsActive(). It
                            // is wrapped in hkCommandMenuItem together with the current IsActive()
                            // value and the fixed label "Active in Viewport", so the entry knows
                            // the present state while its command targets the other one.
                            commands.Add(new hkCommandMenuItem(new hkSetCharacterActiveInViewportCommand(character, !character.IsActive()), character.IsActive(), "Active in Viewport"));
                            commands.Add(new hkAddNewBehaviorToCharacterCommand(character));
                            // Save-copy here takes the character's first parent file, not refFile,
                            // which is used by the behavior-file branch above.
                            commands.Add(new hkSaveCopyAsCommand(character.ParentFile.QuickDeref(0)));
                            commands.Add(new hkNonUndoableCommand(new hkDeleteNodeCommand(node)));
                        }

                        // Source-control commands for this file need the setting switched on and
                        // the menu to come either from the tree named "treeViewAssets" or from no
                        // tree at all. Example: treeView null gives the commands; a tree named
                        // anything else gives none.
                        if (versioncontrol)
                        {
                            if ((treeView != null && treeView.Name == "treeViewAssets") || treeView == null)
                            {
                                // The single file is wrapped in a one-element list so that it can
                                // share the code used for folders and multi-selections.
                                AddSourceControlCommands(commands, new List<hkRefFile>() { refFile });
                            }
                        }

                        // Shared tail for every file kind: a "-" entry, an optional refresh, then
                        // copy name, user guide and open folder.
                        commands.Add(new hkDummyTextCommand("-"));
                        // Refresh is left out only when the node is an hkFileBaseNode with
                        // IsOutputOnly set. Example: a ref-file node that is not an hkFileBaseNode
                        // has a null fileBase and therefore does get refresh.
                        if(fileBase == null || fileBase.IsOutputOnly == false)
                        {
                            commands.Add(new hkRefreshNodeCommand(node));
                        }
                        // Copy name takes refFile, while the user guide and open-folder commands
                        // take the node itself.
                        commands.Add(new hkCopyNameCommand(refFile));
                        commands.Add(new hkDisplayUserGuideCommand(node, lang));
                        commands.Add(new hkOpenContainingFolderCommand(node));
                    }
                    else
                    {
                        // Only the log entry is produced here; no command is added, and execution
                        // still goes on to build and return the strip.
                        hkDataStore.Log.AddError("Context menu not supported for base node of type " + node.ClassType);
                    }
                    break;
            }

            // Each call creates a new hkContextMenuStrip, which the assignment shows to be a
            // ContextMenuStrip. It is not kept or disposed here, so the caller owns it.
            ContextMenuStrip contextMenuStrip = new CustomControls.hkContextMenuStrip();
            // ToArray passes a snapshot of the list in the order commands were added; entries
            // added to the list later would not reach the menu.
            contextMenuStrip.Items.AddRange(hkMenuFactoryUtils.BuildMenuItemsFromObjects(commands.ToArray()));

            return contextMenuStrip;
        }

        /// <summary>
        /// Returns a new array of eight wrap commands bound to node and parent, so menus never
        /// share command instances. Four choices are built from a class enum value. The other four
        /// are built from three strings: a display name, a member name of the form "m_…", and a
        /// suffix that begins with a space. Every "Wrap Inside" flyout in this file gets its
        /// choices from here.
        /// </summary>
        public static hkCommand[] WrapCommandArray(hkBaseNode node, hkBaseNode parent)
        {
            hkCommand[] wrapCommandArray = new hkCommand[] {
            
                                           new hkWrapInsideNodeCommand(node, parent, hkClassEnum.hkbBlender),
                                           new hkWrapInsideNodeCommand(node, parent, hkClassEnum.hkbStateMachine),
                                           new hkWrapInsideNodeCommand(node, parent, hkClassEnum.hkbModifierGenerator),
                                           new hkWrapInsideNodeCommand(node, parent, hkClassEnum.hkbLayer),
                                           new hkWrapInsideNodeCommand(node, parent, "Manual Selector Generator", "m_generators", " Selector"),
                                           new hkWrapInsideNodeCommand(node, parent, "Script", "m_child", " Script"),
                                           new hkWrapInsideNodeCommand(node, parent, "Docking Generator", "m_child", " Docking"),
                                           new hkWrapInsideNodeCommand(node, parent, "Parametric Motion Generator", "m_generators", " Parametric Motion")
                                       };

            return wrapCommandArray;
        }

        /// <summary>
        /// Builds the menu for a named folder. An empty string returns null. A null folderName
        /// passes that check, matches no case in the switch, and yields an empty strip; so does any
        /// unknown name. parentStateMachine is used only by the folders that add children; the file
        /// folders work from hkDataStore directories instead.
        /// </summary>
        public static ContextMenuStrip CreateFromFolderName(string folderName, hkStateMachine parentStateMachine)
        {
            if (folderName == string.Empty)
            {
                return null;
            }

            List<object> commands = new List<object>();
            // refDirectory stays null for folders that only add children to parentStateMachine,
            // which also skips the version-control block.
            hkRefDirectory refDirectory = null;

            switch (folderName)
            {
                case "Attributes":
                    // The "Attributes" folder adds an attribute to the given state machine.
                    commands.Add(new hkAddChildCommand(hkClassEnum.hkAttribute, parentStateMachine));
                    break;

                case "Character Properties":
                    // Sixteen character-property types are offered, one command each, in the order
                    // written here, all targeting parentStateMachine.
                    commands.Add(new hkAddCharacterPropertyCommand(hkCharacterPropertyTypeEnum.Int, parentStateMachine));
                    commands.Add(new hkAddCharacterPropertyCommand(hkCharacterPropertyTypeEnum.Bool, parentStateMachine));
                    commands.Add(new hkAddCharacterPropertyCommand(hkCharacterPropertyTypeEnum.String, parentStateMachine));
                    commands.Add(new hkAddCharacterPropertyCommand(hkCharacterPropertyTypeEnum.StringStrippingLFOnLoad, parentStateMachine));
                    commands.Add(new hkAddCharacterPropertyCommand(hkCharacterPropertyTypeEnum.StringStrippingCROnLoad, parentStateMachine));
                    commands.Add(new hkAddCharacterPropertyCommand(hkCharacterPropertyTypeEnum.Vector3, parentStateMachine));
                    commands.Add(new hkAddCharacterPropertyCommand(hkCharacterPropertyTypeEnum.Vector4, parentStateMachine));
                    commands.Add(new hkAddCharacterPropertyCommand(hkCharacterPropertyTypeEnum.Quaternion, parentStateMachine));
                    commands.Add(new hkAddCharacterPropertyCommand(hkCharacterPropertyTypeEnum.Float, parentStateMachine));
                    commands.Add(new hkAddCharacterPropertyCommand(hkCharacterPropertyTypeEnum.Real, parentStateMachine));
                    commands.Add(new hkAddCharacterPropertyCommand(hkCharacterPropertyTypeEnum.InplaceString, parentStateMachine));
                    commands.Add(new hkAddCharacterPropertyCommand(hkCharacterPropertyTypeEnum.InplaceStringStrippingLFOnLoad, parentStateMachine));
                    commands.Add(new hkAddCharacterPropertyCommand(hkCharacterPropertyTypeEnum.InplaceStringStrippingCROnLoad, parentStateMachine));
                    commands.Add(new hkAddCharacterPropertyCommand(hkCharacterPropertyTypeEnum.FixedString, parentStateMachine));
                    commands.Add(new hkAddCharacterPropertyCommand(hkCharacterPropertyTypeEnum.FixedStringStrippingLFOnLoad, parentStateMachine));
                    commands.Add(new hkAddCharacterPropertyCommand(hkCharacterPropertyTypeEnum.FixedStringStrippingCROnLoad, parentStateMachine));
                    break;

                case "Events":
                    commands.Add(new hkAddChildCommand(hkClassEnum.hkbEvent, parentStateMachine));
                    break;

                case "Gamepad Configs":
                    commands.Add(new hkAddChildCommand(hkClassEnum.hkbGamepadConfig, parentStateMachine));
                    break;

                case "Sequences":
                    commands.Add(new hkAddChildCommand(hkClassEnum.hkbSequence, parentStateMachine));
                    break;

                case "Variables":
                    // Eight variable types are offered, one command each, all added to
                    // parentStateMachine in this order.
                    commands.Add(new hkAddVariableCommand(hkVariableTypeEnum.Int, parentStateMachine));
                    commands.Add(new hkAddVariableCommand(hkVariableTypeEnum.Bool, parentStateMachine));
                    commands.Add(new hkAddVariableCommand(hkVariableTypeEnum.Real, parentStateMachine));
                    commands.Add(new hkAddVariableCommand(hkVariableTypeEnum.String, parentStateMachine));
                    commands.Add(new hkAddVariableCommand(hkVariableTypeEnum.Vector3, parentStateMachine));
                    commands.Add(new hkAddVariableCommand(hkVariableTypeEnum.Vector4, parentStateMachine));
                    commands.Add(new hkAddVariableCommand(hkVariableTypeEnum.Quaternion, parentStateMachine));
                    commands.Add(new hkAddVariableCommand(hkVariableTypeEnum.Pointer, parentStateMachine));
                    break;

                case "States":
                    // The "States" folder offers seven add-state commands directly on the menu,
                    // not inside a flyout, all bound to parentStateMachine.
                    commands.Add(new hkAddStatesWithClipsCommand(parentStateMachine));
                    commands.Add(new hkAddStateWithBlendCommand(parentStateMachine));
                    commands.Add(new hkAddStateWithStateMachineCommand(parentStateMachine));
                    commands.Add(new hkAddStateWithBehaviorFileReferenceCommand(parentStateMachine));
                    commands.Add(new hkAddStateWithModifierGeneratorCommand(parentStateMachine));
                    commands.Add(new hkAddStateWithGeneratorCommand(parentStateMachine));
                    commands.Add(new hkAddEmptyStateCommand(parentStateMachine));
                    break;

                case "Characters":
                    // Characters add no command of their own; they only point refDirectory at
                    // hkDataStore.Characters. With version control off, this folder's menu is
                    // empty.
                    refDirectory = hkDataStore.Characters;
                    break;

                case "Animations":
                    // The refresh command receives the same folder name that was used as the
                    // switch key. It is wrapped in hkNonUndoableCommand with false as the second
                    // argument, like every refresh-folder entry in this method.
                    commands.Add(new hkNonUndoableCommand(new hkRefreshFolderCommand(folderName), false));
                    refDirectory = hkDataStore.Animations;
                    break;

                case "Behaviors":
                    // Behaviors put "new behavior" first, then a "-" entry, then refresh.
                    commands.Add(new hkNewBehaviorCommand());
                    commands.Add(new hkDummyTextCommand("-"));
                    commands.Add(new hkNonUndoableCommand(new hkRefreshFolderCommand(folderName), false));
                    refDirectory = hkDataStore.Behaviors;
                    break;

                case "CharacterAssets":
                    commands.Add(new hkNonUndoableCommand(new hkRefreshFolderCommand(folderName), false));
                    refDirectory = hkDataStore.CharacterAssets;
                    break;

                case "Terrain":
                    commands.Add(new hkNonUndoableCommand(new hkRefreshFolderCommand(folderName), false));
                    refDirectory = hkDataStore.Terrains;
                    break;

                case "Scripts":
                    commands.Add(new hkNonUndoableCommand(new hkRefreshFolderCommand(folderName), false));
                    refDirectory = hkDataStore.Scripts;
                    break;

                case "Exports":
                    // Like Characters, Exports only selects a directory and gains entries only
                    // from the version-control block.
                    refDirectory = hkDataStore.Exports;
                    break;
            }

            // Only folders mapped to a hkDataStore directory reach the version-control check.
            if(refDirectory != null)
            {
                // Read only on this path; the same unboxing rule applies, so a missing or non-bool
                // setting throws here.
                bool versioncontrol = (bool)hkDataStore.Config.GetValue("VersionControl.EnableVersionControl");
                if (versioncontrol)
                {
                    // Source control commands
                    List<hkRefFile> refFiles = refDirectory.ChildFiles.SafeDerefAllToList();
                    // Every child file of the directory, gathered with SafeDerefAllToList, goes
                    // into one list shared by all the commands. An empty directory still gets the
                    // full block, acting on an empty list.
                    AddSourceControlCommands(commands, refFiles);
                }
            }

            ContextMenuStrip contextMenuStrip = new CustomControls.hkContextMenuStrip();
            contextMenuStrip.Items.AddRange(hkMenuFactoryUtils.BuildMenuItemsFromObjects(commands.ToArray()));

            return contextMenuStrip;
        }

        /// <summary>
        /// Returns null for a null file; otherwise it always returns five add commands. Each one
        /// receives nodeX and nodeY unchanged, so the new node's placement is decided inside those
        /// commands.
        /// </summary>
        public static ContextMenuStrip CreateFromBehaviorFile(hkRefFile refFile, float nodeX, float nodeY)
        {
            if (refFile == null)
            {
                return null;
            }

            List<object> commands = new List<object>();

            commands.Add(new hkAddClipToBehaviorFileCommand(refFile, nodeX, nodeY));
            commands.Add(new hkAddBlendToBehaviorFileCommand(refFile, nodeX, nodeY));
            commands.Add(new hkAddStateMachineToBehaviorFileCommand(refFile, nodeX, nodeY));
            commands.Add(new hkAddModifierGeneratorToBehaviorFileCommand(refFile, nodeX, nodeY));
            commands.Add(new hkAddGeneratorToBehaviorFileCommand(refFile, nodeX, nodeY));

            // Construct context menu
            ContextMenuStrip contextMenuStrip = new CustomControls.hkContextMenuStrip();
            contextMenuStrip.Items.AddRange(hkMenuFactoryUtils.BuildMenuItemsFromObjects(commands.ToArray()));

            return contextMenuStrip;
        }

        /// <summary>
        /// Builds the menu for a selection. A null or empty array returns null. One pass over all
        /// nodes computes four flags, an if/else-if chain then chooses at most one command group,
        /// and file commands are appended on their own when every node is a file node.
        /// </summary>
        public static ContextMenuStrip CreateFromMultipleBaseNodes(hkBaseNode[] baseNodes, TreeView treeView)
        {
            if (baseNodes == null || baseNodes.Length == 0)
            {
                return null;
            }

            // All four flags start true and can only be cleared, so each ends true only if every
            // node passes its test. A one-node selection always has sameNodeClass true.
            bool sameNodeClass = true;
            bool endStatesOnly = true;
            bool allStates = true;
            bool allNodesAreFiles = true;

            // Every node's class is compared with the first node's. Because the loop starts at 0,
            // the first node is compared with itself, which never clears the flag.
            hkBaseNode firstNode = baseNodes[0];

            for (int i = 0; i < baseNodes.Length; i++)
            {
                if (baseNodes[i].ClassType != firstNode.ClassType)
                {
                    sameNodeClass = false;
                }

                // endStatesOnly stays true only if each node is a state or a transition.
                if (baseNodes[i].ClassType != hkClassEnum.hkbStateMachineTransitionInfo && 
                    baseNodes[i].ClassType != hkClassEnum.hkbStateMachineStateInfo)
                {
                    endStatesOnly = false;
                }

                // allStates stays true only if each node is one of four kinds: state machine,
                // state, blend or layer.
                if (baseNodes[i].ClassType != hkClassEnum.hkbStateMachine && 
                    baseNodes[i].ClassType != hkClassEnum.hkbStateMachineStateInfo &&
                    baseNodes[i].ClassType != hkClassEnum.hkbBlender &&
                    baseNodes[i].ClassType != hkClassEnum.hkbLayer)
                {
                    allStates = false;
                }

                // Unlike the other three flags, which compare ClassType values, allNodesAreFiles
                // uses a runtime type test against hkFileBaseNode.
                if (!(baseNodes[i] is hkFileBaseNode))
                {
                    allNodesAreFiles = false;
                }
            }

            List<object> commands = new List<object>();

            // The order of the tests matters because sameNodeClass wins. Three states get the full
            // state group even though endStatesOnly and allStates are also true. A state plus a
            // transition has mixed classes but passes endStatesOnly, so it gets the move and wrap
            // group. A state machine plus a blend falls to allStates and gets only the
            // animation-bundle command.
            if (sameNodeClass)
            {
                switch (baseNodes[0].ClassType)
                {
                    // Clip selections get nothing from this switch; only the file block below can
                    // add entries.
                    case hkClassEnum.hkbClip:
                        break;

                    case hkClassEnum.hkbStateMachineStateInfo:
                        // All selected nodes are states
                        hkState[] stateInfoArray = new hkState[baseNodes.Length];
                        for (int i = 0; i < baseNodes.Length; i++)
                        {
                            stateInfoArray[i] = baseNodes[i] as hkState;
                        }

                        // The parent is taken from the first state only. If it is not an
                        // hkStateMachine, the break skips every state command, although the file
                        // block below still runs.
                        hkStateMachine parentStateMachine = stateInfoArray[0].ParentNodes.QuickDeref(0) as hkStateMachine;
                        if (parentStateMachine == null)
                        {
                            break;
                        }

                        // The three multi-state transition commands get the current
                        // AutoCreateEvents and DefaultTransitionDuration values, fetched while the
                        // menu is built, as in the single-state menu.
                        commands.Add(new hkCreateTransitionsFromStatesCommand(stateInfoArray, hkDataStore.AutoCreateEvents, hkDataStore.DefaultTransitionDuration));
                        commands.Add(new hkCreateTransitionsToStatesCommand(stateInfoArray, hkDataStore.AutoCreateEvents, hkDataStore.DefaultTransitionDuration));
                        commands.Add(new hkCreateWildcardTransitionsToStatesCommand(stateInfoArray, hkDataStore.AutoCreateEvents, hkDataStore.DefaultTransitionDuration));
                        commands.Add(new hkDummyTextCommand("-"));
                        commands.Add(new hkMoveStatesAndTransitionsIntoParentStateMachineCommand(stateInfoArray, parentStateMachine));
                        commands.Add(new hkDummyTextCommand("-"));
                        commands.Add(new hkWrapStatesInsideBlendCommand(stateInfoArray, parentStateMachine));
                        commands.Add(new hkWrapStatesInsideLayerGeneratorCommand(stateInfoArray, parentStateMachine));
                        commands.Add(new hkWrapStatesAndTransitionsInBehaviorCommand(baseNodes, parentStateMachine));
                        commands.Add(new hkWrapStatesInsideSelectorCommand(baseNodes, parentStateMachine));
                        commands.Add(new hkWrapStatesInsideParametricMotionGeneratorCommand(baseNodes, parentStateMachine));
                        commands.Add(new hkAssignClipsToAnimationBundleCommand(baseNodes));
                        commands.Add(new hkDummyTextCommand("-"));
                        commands.Add(new hkSelectClipsWithinStatesRootOnlyCommand(stateInfoArray));
                        commands.Add(new hkSelectClipsWithinStatesCommand(stateInfoArray));
                        commands.Add(new hkDummyTextCommand("-"));
                        commands.Add(new hkSingleCastDelegateCommand("Cut", hkCutCopyPaste.Cut, hkCutCopyPaste.CanCutAndCopy));
                        commands.Add(new hkSingleCastDelegateCommand("Copy", hkCutCopyPaste.Copy, hkCutCopyPaste.CanCutAndCopy));
                        commands.Add(new hkSingleCastDelegateCommand("Paste", hkCutCopyPaste.Paste, hkCutCopyPaste.CanPaste));
                        commands.Add(new hkSingleCastDelegateCommand("Paste Special...", hkCutCopyPaste.PasteSpecial, hkCutCopyPaste.CanPaste));
                        commands.Add(new hkDummyTextCommand("-"));
                        commands.Add(new hkDeleteNodesCommand(stateInfoArray));
                        commands.Add(new hkDummyTextCommand("-"));
                        commands.Add(new hkAutoRenameNodesCommand(stateInfoArray));
                        break;

                    // Transition selections get only clipboard, delete and auto-rename, with
                    // baseNodes passed directly.
                    case hkClassEnum.hkbStateMachineTransitionInfo:
                        commands.Add(new hkSingleCastDelegateCommand("Cut", hkCutCopyPaste.Cut, hkCutCopyPaste.CanCutAndCopy));
                        commands.Add(new hkSingleCastDelegateCommand("Copy", hkCutCopyPaste.Copy, hkCutCopyPaste.CanCutAndCopy));
                        commands.Add(new hkSingleCastDelegateCommand("Paste", hkCutCopyPaste.Paste, hkCutCopyPaste.CanPaste));
                        commands.Add(new hkSingleCastDelegateCommand("Paste Special...", hkCutCopyPaste.PasteSpecial, hkCutCopyPaste.CanPaste));
                        commands.Add(new hkDummyTextCommand("-"));
                        commands.Add(new hkDeleteNodesCommand(baseNodes));
                        commands.Add(new hkDummyTextCommand("-"));
                        commands.Add(new hkAutoRenameNodesCommand(baseNodes));
                        break;

                    // Same-class selections of state machines, blends or layers share the
                    // animation-bundle command, with no other entries.
                    case hkClassEnum.hkbStateMachine:
                    case hkClassEnum.hkbBlender:
                    case hkClassEnum.hkbLayer:
                        commands.Add(new hkAssignClipsToAnimationBundleCommand(baseNodes));
                        break;
                }
            }
            else if (endStatesOnly) // different classes of nodes selected
            {
                // For a mix of states and transitions, the parent comes from the first selected
                // node, whether it is a state or a transition. If that is not an hkStateMachine,
                // this branch adds nothing.
                hkStateMachine parentStateMachine = baseNodes[0].ParentNodes.QuickDeref(0) as hkStateMachine;
                if (parentStateMachine != null)
                {
                    commands.Add(new hkMoveStatesAndTransitionsIntoParentStateMachineCommand(baseNodes, parentStateMachine));
                    commands.Add(new hkDummyTextCommand("-"));
                    commands.Add(new hkWrapStatesInsideBlendCommand(baseNodes, parentStateMachine));
                    commands.Add(new hkWrapStatesInsideLayerGeneratorCommand(baseNodes, parentStateMachine));
                    commands.Add(new hkWrapStatesAndTransitionsInBehaviorCommand(baseNodes, parentStateMachine));
                    commands.Add(new hkWrapStatesInsideSelectorCommand(baseNodes, parentStateMachine));
                    commands.Add(new hkDummyTextCommand("-"));
                    commands.Add(new hkSingleCastDelegateCommand("Cut", hkCutCopyPaste.Cut, hkCutCopyPaste.CanCutAndCopy));
                    commands.Add(new hkSingleCastDelegateCommand("Copy", hkCutCopyPaste.Copy, hkCutCopyPaste.CanCutAndCopy));
                    commands.Add(new hkSingleCastDelegateCommand("Paste", hkCutCopyPaste.Paste, hkCutCopyPaste.CanPaste));
                    commands.Add(new hkSingleCastDelegateCommand("Paste Special...", hkCutCopyPaste.PasteSpecial, hkCutCopyPaste.CanPaste));
                    commands.Add(new hkDummyTextCommand("-"));
                    commands.Add(new hkDeleteNodesCommand(baseNodes));
                    commands.Add(new hkDummyTextCommand("-"));
                    commands.Add(new hkAutoRenameNodesCommand(baseNodes));
                }
            }
            else if (allStates) // different classes of nodes selected
            {
                // Mixed selections of state machines, states, blends and layers get only the
                // animation-bundle command.
                commands.Add(new hkAssignClipsToAnimationBundleCommand(baseNodes));
            }

            if (allNodesAreFiles)
            {
                // Refresh covers all the selected nodes and is added after whichever group was
                // chosen above.
                commands.Add(new hkRefreshNodesCommand(baseNodes));

                bool versioncontrol = (bool)hkDataStore.Config.GetValue("VersionControl.EnableVersionControl");
                if (versioncontrol)
                {
                    // The same tree rule as in the single-node menu applies: there must be no
                    // tree, or the one named "treeViewAssets".
                    if ((treeView != null && treeView.Name == "treeViewAssets") || treeView == null)
                    {
                        // Only nodes that report IsRefFile contribute, so the list can be shorter
                        // than baseNodes or empty; the block is appended either way.
                        List<hkRefFile> refFiles = new List<hkRefFile>();
                        foreach (hkBaseNode baseNode in baseNodes)
                        {
                            if (baseNode.IsRefFile)
                            {
                                refFiles.Add(baseNode.GetRefFile());
                            }
                        }

                        AddSourceControlCommands(commands, refFiles);
                    }
                }
            }

            // A selection that matches no group and holds a non-file node ends up as an empty
            // strip, not null.
            ContextMenuStrip contextMenuStrip = new CustomControls.hkContextMenuStrip();
            contextMenuStrip.Items.AddRange(hkMenuFactoryUtils.BuildMenuItemsFromObjects(commands.ToArray()));

            return contextMenuStrip;
        }

        /// <summary>
        /// Appends in place to the caller's list: one "-" entry, then eight commands, each
        /// constructed with the same refFiles list object. There is no check for an empty list, so
        /// all eight are added even when refFiles holds nothing.
        /// </summary>
        public static void AddSourceControlCommands(List<object> commands, List<hkRefFile> refFiles)
        {
            commands.Add(new hkDummyTextCommand("-"));
            commands.Add(new hkGetLatestFromServerCommand(refFiles));
            commands.Add(new hkRevertIfUnchangedFromServerCommand(refFiles));
            commands.Add(new hkRefreshStatusFromServerCommand(refFiles));
            commands.Add(new hkCheckOutFromServerCommand(refFiles));
            commands.Add(new hkCheckInToServerCommand(refFiles));
            commands.Add(new hkAddToServerCommand(refFiles));
            commands.Add(new hkRevertFromServerCommand(refFiles));
            commands.Add(new hkUndoAddToServerCommand(refFiles));
        }
    }
}
