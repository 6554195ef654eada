/*
 * Implements editor commands that change a behavior graph: attaching a modifier to a state or
 * modifier generator, creating a character property, moving a state into the enclosing state
 * machine, and assigning a state machine to a character. Each Execute resolves its target node and
 * the file that owns it, then rewires references through the ref containers (AddRef, RemoveRef,
 * ClearRefs) rather than copying objects. Afterwards it resets the editor selection through
 * hkDataStore.Selection so the changed node is shown. Some commands open modal WinForms dialogs,
 * such as hkSelectObjectsForm or a message box, partway through Execute and read the user's choice
 * before they edit anything.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace LanroRen
{
    // Commands relating to adding modifiers to state machines.

    // Add a Modifier command.
    [hkToolTip("Adds a modifier to the selected object.")]
    public class hkAddModifierCommand : hkBaseNodeCommand
    {
        public hkAddModifierCommand(hkBaseNode baseNode) : base(baseNode) { }
        public override string Name { get { return "Add Modifier..."; } }
        public override bool Enabled
        {
            // Enabled for a modifier generator, for a state, and for a custom modifier whose first
            // parent is a modifier generator or a "Modifier List" custom modifier. These are the
            // same three starting points that Execute can resolve to a generator.
            get
            {
                if (m_baseNode is hkModifierGenerator) return true;
                if (m_baseNode is hkCustomModifier)
                {
                    // Only the first parent is inspected, so a modifier shared by several parents
                    // is judged by parent 0 alone.
                    hkBaseNode parent = m_baseNode.ParentNodes.QuickDeref(0);
                    return parent is hkModifierGenerator || (parent is hkCustomModifier && (parent as hkCustomModifier).CustomNodeType == "Modifier List");
                }
                if (m_baseNode is hkState) return true;
                return false;
            }
        }
        public override bool RequiresRebuild { get { return false; } }
        public override void Execute()
        {
            if (m_baseNode == null) return;
            hkRefFile refFile = m_baseNode.ParentFile.QuickDeref(0);
            if (refFile == null) return;

            hkModifierGenerator modGen = null;
            // Resolves the modifier generator that will receive the new modifier. For a custom
            // modifier this is its parent, or, when that parent is a Modifier List, the list's own
            // first parent.
            if (m_baseNode is hkCustomModifier)
            {
                hkBaseNode parent = m_baseNode.ParentNodes.QuickDeref(0);
                if (parent is hkModifierGenerator) modGen = parent as hkModifierGenerator;
                else if (parent is hkCustomModifier && (parent as hkCustomModifier).CustomNodeType == "Modifier List") modGen = parent.ParentNodes.QuickDeref(0) as hkModifierGenerator;
            }
            else if (m_baseNode is hkModifierGenerator) modGen = m_baseNode as hkModifierGenerator;
            else if (m_baseNode is hkState)
            {
                hkState state = m_baseNode as hkState;
                hkBaseNode child = state.Child;
                // A state with no child skips the dialog entirely, because the delegated command
                // builds the generator and the modifier itself.
                if (child == null)
                {
                    // Convert state into a modifier generator
                    hkAddModifierGeneratorToStateCommand addCommand = new hkAddModifierGeneratorToStateCommand(state);
                    addCommand.Execute();
                    return; // No need to look for a new modifier because we appended a new one.
                }
                else if (child.ClassType == hkClassEnum.ModifierGenerator) modGen = child as hkModifierGenerator;
                else if (child is hkIGeneratorCLI)
                {
                    // Wrap state with a new modifier generator
                    hkWrapInsideNodeCommand wrapCommand = new hkWrapInsideNodeCommand(child, state, hkClassEnum.ModifierGenerator);
                    // Wrapping inserts a new ModifierGenerator between the state and its existing
                    // generator child. State.Child is therefore read again on the next line to
                    // pick up the wrapper.
                    wrapCommand.Execute();
                    modGen = state.Child as hkModifierGenerator;
                }
                else return; // Abort!
            }
            // Every unresolved route ends here, for example a custom modifier whose parent is
            // neither a generator nor a Modifier List.
            if (modGen == null) return;

            // chainHead is the generator's current first modifier, or null when it has none. It
            // selects which of the three attach branches runs below.
            hkCustomModifier chainHead = modGen.ChildModifier.QuickDeref(0) as hkCustomModifier;
            // Find a modifier
            hkBaseNode outNode = null;

            hkSelectObjectsForm hkf = new hkSelectObjectsForm("Select Modifier", true, false, true, hkClassEnum.Modifier, refFile);
            // Candidates are every item matching the modifier interface, sorted with
            // hkIRefFileItemComparer before they are shown.
            List<hkIRefFileItem> possible = refFile.LooselyEnumItems(typeof(hkIModifierCLI), "", 1, -1);
            possible.Sort(new hkIRefFileItemComparer());
            hkSelectObjectsForm.AppendList(hkf.TargetList, possible);
            // An ignore list is set only when the generator already has a modifier, and it is
            // computed from that existing modifier against the candidate list.
            if (chainHead != null) hkf.IgnoreList = hkDataStore.GetCircularDependencies(chainHead, hkf.TargetList);
            if (hkf.ShowDialog() == DialogResult.OK)
            {
                // Only the first chosen target is used, and only if its owner is an
                // hkCustomModifier; anything else leaves outNode null, so cancelling or a wrong
                // pick changes nothing.
                if (hkf.NewSelectionTargets.Count > 0 && hkf.NewSelectionTargets[0] != null && hkf.NewSelectionTargets[0].OwnerObj is hkCustomModifier) outNode = hkf.NewSelectionTargets[0].OwnerObj as hkCustomModifier;
            }
            if (outNode != null)
            {
                // Check if we are already wrapping a modifier.
                hkCustomModifier headModifier = null;
                // There are three cases. An existing Modifier List is appended to; an existing
                // single modifier is replaced by a new list that holds it; an empty generator gets
                // the modifier assigned directly.
                if (chainHead != null && chainHead.CustomNodeType == "Modifier List")
                {
                    headModifier = chainHead;
                    hkList<object> modifierList = hkCustomNodeUtils.GetArray(headModifier, "m_modifiers");
                    if (modifierList != null)
                    {
                        hkRefMaker<hkBaseNode> newRef = new hkRefMaker<hkBaseNode>();
                        // The path index equals the current count, so the new slot goes after the
                        // last entry. With two modifiers the key is "m_modifiers:2", and AddRef
                        // then points that slot at outNode.
                        hkCustomNodeUtils.SetLeafValue(headModifier, "m_modifiers:" + modifierList.Count, newRef);
                        newRef.AddRef(outNode.ParentNodes);
                    }
                }
                else if (chainHead != null)
                {
                    // Example: a generator holding modifier A, with B chosen, ends up pointing at
                    // a new list whose m_modifiers are [A, B].
                    headModifier = hkDataStore.CreateObject(typeof(hkCustomModifier), refFile, (int)hkPositionedBaseNode.Size.MEDIUM) as hkCustomModifier;
                    headModifier.Name = hkDataStore.ForceUniqueObjectName(headModifier, refFile, typeof(hkCustomModifier), "ModifierList", true);
                    // This exact string is what Enabled and the generator-resolution code compare
                    // against, so the list is recognised on later runs.
                    headModifier.CustomNodeType = "Modifier List";
                    // Clearing first leaves the generator referencing only the new list and no
                    // longer referencing the old head directly.
                    modGen.ChildModifier.ClearRefs();
                    modGen.ChildModifier.AddRef(headModifier.ParentNodes);

                    hkList<object> modifierList = new hkList<object>();
                    // The list and both refs are owned by headModifier before they are filled. The
                    // old head is added first, so it keeps index 0 and the new modifier takes
                    // index 1.
                    modifierList.SetParent(headModifier);
                    headModifier.CustomNodeParmList.Add("m_modifiers", modifierList);
                    hkRefMaker<hkBaseNode> refToChainHead = new hkRefMaker<hkBaseNode>();
                    refToChainHead.SetOwner(headModifier);
                    modifierList.Add(refToChainHead);
                    refToChainHead.AddRef(chainHead.ParentNodes);
                    hkRefMaker<hkBaseNode> refToNewModifier = new hkRefMaker<hkBaseNode>();
                    refToNewModifier.SetOwner(headModifier);
                    modifierList.Add(refToNewModifier);
                    refToNewModifier.AddRef(outNode.ParentNodes);
                }
                else
                {
                    modGen.AssignModifier(outNode);
                }
                // The selection is rebuilt top-down: the generator, then the list if one exists,
                // then the new modifier.
                hkDataStore.Selection.SelectExistingObjectOrParent(modGen, true);
                if (headModifier != null) hkDataStore.Selection.SelectChild(headModifier);
                hkDataStore.Selection.SelectChild(outNode);

                // Transform
                hkBaseNode child = modGen.ChildNode.QuickDeref(0);
                // replay is true only when the generator has a child node and that child has fewer
                // than two parents, meaning it is not shared. The flag is passed on to
                // FixGraphOnNewNodesAdded.
                bool replay = child != null && child.ParentNodes.RefCount < 2; // Only modify first modifier!
                hkDataStore.FixGraphOnNewNodesAdded(replay, refFile);
            }
        }
    }

    // Commands relating to creating and modifying character property in a behavior.

    // Add a Character Property command.
    [hkToolTip("Create a character property of the displayed type." + "\r\n" +
               "This is disabled if there is not a behavior in the selection trace.")]
    [hkUndoDescription("Add Character Property")]
    public class hkAddCharacterPropertyCommand : hkStateMachineCommand
    {
        /// <summary>
        /// Set once at construction. It also supplies the menu Name through the enum description
        /// and picks the default object name below.
        /// </summary>
        private hkCharacterPropertyTypeEnum m_characterPropertyType;
        public hkCharacterPropertyTypeEnum CharacterPropertyType { get { return m_characterPropertyType; } }
        public hkAddCharacterPropertyCommand(hkCharacterPropertyTypeEnum characterPropertyType, hkStateMachine parentStateMachine) : base(parentStateMachine) { m_characterPropertyType = characterPropertyType; }
        public override string Name { get { return hkCharacterProperty.GetCharacterPropertyEnumDescription(m_characterPropertyType); } }
        public override void Execute()
        {
            if (StateMachine == null) return;
            hkRefFile refFile = StateMachine.ParentFile.QuickDeref(0);
            if (refFile == null) return;
            // The property is created in the same file as the target state machine, using the TINY
            // size.
            hkCharacterProperty ncp = hkDataStore.CreateObject(typeof(hkCharacterProperty), refFile, (int)hkPositionedBaseNode.Size.TINY) as hkCharacterProperty;
            ncp.TheProp.PropType = m_characterPropertyType;
            // Each enum value maps to a base name of the form "<Type>CharacterProperty", which
            // ForceUniqueObjectName makes unique within the file. A value missing from this switch
            // keeps whatever name CreateObject gave it.
            switch (m_characterPropertyType)
            {
                case hkCharacterPropertyTypeEnum.Int32:
                    ncp.Name = hkDataStore.ForceUniqueObjectName(ncp, refFile, typeof(hkCharacterProperty), "Int32CharacterProperty", false);
                    break;
                case hkCharacterPropertyTypeEnum.Int16:
                   ncp.Name = hkDataStore.ForceUniqueObjectName(ncp, refFile, typeof(hkCharacterProperty), "Int16CharacterProperty", false);
                    break;

                case hkCharacterPropertyTypeEnum.Int8:
                     ncp.Name = hkDataStore.ForceUniqueObjectName(ncp, refFile, typeof(hkCharacterProperty), "Int8CharacterProperty", false);
                    break;

                case hkCharacterPropertyTypeEnum.Float:
                    ncp.Name = hkDataStore.ForceUniqueObjectName(ncp, refFile, typeof(hkCharacterProperty), "FloatCharacterProperty", false);
                    break;

                case hkCharacterPropertyTypeEnum.Bool:
                    ncp.Name = hkDataStore.ForceUniqueObjectName(ncp, refFile, typeof(hkCharacterProperty), "BoolCharacterProperty", false);
                    break;

                case hkCharacterPropertyTypeEnum.ObjectPointer:
                    ncp.Name = hkDataStore.ForceUniqueObjectName(ncp, refFile, typeof(hkCharacterProperty), "ObjectPointerCharacterProperty", false);
                    break;

                case hkCharacterPropertyTypeEnum.Quaternion:
                    ncp.Name = hkDataStore.ForceUniqueObjectName(ncp, refFile, typeof(hkCharacterProperty), "QuaternionCharacterProperty", false);
                    break;

                case hkCharacterPropertyTypeEnum.Vector4:
                    ncp.Name = hkDataStore.ForceUniqueObjectName(ncp, refFile, typeof(hkCharacterProperty), "Vector4CharacterProperty", false);
                    break;

                case hkCharacterPropertyTypeEnum.BoneIndex:
                    ncp.Name = hkDataStore.ForceUniqueObjectName(ncp, refFile, typeof(hkCharacterProperty), "BoneIndexCharacterProperty", false);
                    break;

                case hkCharacterPropertyTypeEnum.RagdollBoneIndex:
                    ncp.Name = hkDataStore.ForceUniqueObjectName(ncp, refFile, typeof(hkCharacterProperty), "RagdollBoneIndexCharacterProperty", false);
                    break;

                case hkCharacterPropertyTypeEnum.BoneIndexArray:
                    ncp.Name = hkDataStore.ForceUniqueObjectName(ncp, refFile, typeof(hkCharacterProperty), "BoneIndexArrayCharacterProperty", false);
                    break;

                case hkCharacterPropertyTypeEnum.RagdollBoneIndexArray:
                    ncp.Name = hkDataStore.ForceUniqueObjectName(ncp, refFile, typeof(hkCharacterProperty), "RagdollBoneIndexArrayCharacterProperty", false);
                    break;

                case hkCharacterPropertyTypeEnum.BoneWeightArray:
                    ncp.Name = hkDataStore.ForceUniqueObjectName(ncp, refFile, typeof(hkCharacterProperty), "BoneWeightArrayCharacterProperty", false);
                    break;

                case hkCharacterPropertyTypeEnum.RagdollBoneWeightArray:
                    ncp.Name = hkDataStore.ForceUniqueObjectName(ncp, refFile, typeof(hkCharacterProperty), "RagdollBoneWeightArrayCharacterProperty", false);
                    break;

                case hkCharacterPropertyTypeEnum.BehaviorFileReference:
                    ncp.Name = hkDataStore.ForceUniqueObjectName(ncp, refFile, typeof(hkCharacterProperty), "BehaviorFileReferenceCharacterProperty", false);
                    break;

                case hkCharacterPropertyTypeEnum.Animation:
                    ncp.Name = hkDataStore.ForceUniqueObjectName(ncp, refFile, typeof(hkCharacterProperty), "AnimationCharacterProperty", false);
                    break;
            }
            // The state machine is selected first and then the new property as its child, so the
            // property appears selected inside its machine.
            hkDataStore.Selection.SelectExistingObjectOrParent(StateMachine, true);
            hkDataStore.Selection.SelectChild(ncp);
        }
    }

    // Commands relating to moving states and transitions.

    // Move State into Parent State Machine
    public class hkMoveStateIntoParentStateMachineCommand : hkStateCommand
    {
        /// <summary>
        /// This is the machine that currently holds the state; its parent state machine is the
        /// destination.
        /// </summary>
        private hkStateMachine m_donorStateMachine;
        public hkMoveStateIntoParentStateMachineCommand(hkState state, hkStateMachine donorStateMachine) : base(state) { m_donorStateMachine = donorStateMachine; }
        public override string Name { get { return "Move Into Parent State Machine"; } }
        /// <summary>
        /// Enabled only when the donor exists and has a parent state machine to move into.
        /// </summary>
        public override bool Enabled { get { return m_donorStateMachine != null && m_donorStateMachine.GetParentStateMachine() != null; } }
        public override void Execute()
        {
            if (State == null) return;
            hkStateMachine destinationStateMachine = m_donorStateMachine.GetParentStateMachine();
            if (destinationStateMachine != null)
            {
                bool defaultStartStateWasMoved = false;
                bool makeNewStartState = false;
                // The move is a reference swap: the state's parent link is removed from the
                // donor's States and added to the destination's.
                m_donorStateMachine.States.RemoveRef(State.ParentNodes);
                destinationStateMachine.States.AddRef(State.ParentNodes);

                // Check if we wish to move the default start state as well.
                if (m_donorStateMachine.StartState.QuickDeref(0) == State)
                {
                    // When the moved state was the donor's start state, the donor's start is
                    // cleared. The destination adopts the state as its start only if it had no
                    // start state before.
                    defaultStartStateWasMoved = true;
                    makeNewStartState = true;
                    m_donorStateMachine.StartState.ClearRefs();
                    if (destinationStateMachine.StartState.RefCount == 0)
                    {
                        destinationStateMachine.StartState.ClearRefs();
                        destinationStateMachine.StartState.AddRef(State.RefEntryPoint);
                    }
                }
                // Identify all the potentially stale transitions refering to the moved state or its children
                List<hkBaseNode> staleTransitions = new List<hkBaseNode>();
                // Incoming and outgoing transitions are gathered into one list; a transition that
                // appears in both is added only once.
                if (State.TransitionsIn != null && State.TransitionsIn.RefCount > 0)
                {
                    for (int i = 0; i < State.TransitionsIn.RefCount; i++)
                    {
                        hkTransition trans = State.TransitionsIn.QuickDeref(i);
                        if (!staleTransitions.Contains(trans)) staleTransitions.Add(trans);
                    }
                }
                if (State.TransitionsOut != null && State.TransitionsOut.RefCount > 0)
                {
                    for (int i = 0; i < State.TransitionsOut.RefCount; i++)
                    {
                        hkTransition trans = State.TransitionsOut.QuickDeref(i);
                        if (!staleTransitions.Contains(trans)) staleTransitions.Add(trans);
                    }
                }

                // A count of 1 means the destination was empty before the move. Example: moving
                // the only state into an empty parent machine makes that state its start.
                if (!defaultStartStateWasMoved && destinationStateMachine.States.RefCount == 1)
                {
                    // We added the first state to the destination state machine.
                    destinationStateMachine.StartState.ClearRefs();
                    destinationStateMachine.StartState.AddRef(State.RefEntryPoint);
                }
                // If the donor still has states, the user is warned and the donor's first
                // remaining state (index 0) becomes its start. If the donor is now empty, its
                // start stays cleared.
                if (makeNewStartState && m_donorStateMachine.States.RefCount > 0) // Wasn't the last state in the state machine.
                {
                    // Inform the user that the start state has been moved, and tell them what the new default start state is.
                    System.Windows.Forms.MessageBox.Show("The default start state has been moved to another state machine.\nThe start state will be reassigned to another state.", "Warning", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                    m_donorStateMachine.StartState.AddRef(m_donorStateMachine.States.QuickDeref(0).RefEntryPoint);
                }
                // Remove the stale transitions.
                if (staleTransitions.Count > 0)
                {
                    // Every transition into or out of the moved state is deleted rather than
                    // retargeted. ObjectsDeleted is then broadcast so that listeners refresh.
                    hkRefUtils.DeleteObjects(staleTransitions);
                    hkMessagePump.Send(null, "ObjectsDeleted", null, null, null);
                }
                // The destination machine is selected afterwards, since the moved state now sits
                // under it.
                hkDataStore.Selection.SelectExistingObjectOrParent(destinationStateMachine, false);
            }
        }
    }

    // Commands for dealing with character assignments

    // Assign to Character.
    [hkToolTip("Assigns the selected state machine to a character.")]
    public class hkAssignToCharacterCommand : hkStateMachineCommand
    {
        public hkAssignToCharacterCommand(hkStateMachine stateMachine) : base(stateMachine) { }
        public override string Name { get { return "Assign to Character"; } }
        public override void Execute()
        {
            if (StateMachine == null) return;
            hkRefFile behaviorFile = StateMachine.ParentFile.QuickDeref(0);
            if (behaviorFile == null) return;
            List<hkRefFile> files = new List<hkRefFile>();
            // Collects every character file known to hkDataStore.Characters, in all directions.
            hkDataStore.Characters.EnumerateFiles(files, hkRefEnumerateDirection.All, null, null);
            hkCharacter dest = null;
            // Exactly one character file is used without asking. With zero files dest stays null
            // and nothing changes.
            if (files.Count == 1)
            {
                // The first hkCharacter item in the chosen file is taken as the destination.
                dest = files[0].EnumItems(typeof(hkCharacter))[0] as hkCharacter;
            }
            else if (files.Count > 1)
            {
                // The dialog lists character files by their entry points, sorted with
                // hkRefFileComparer, with unique-copy and usage display turned off.
                hkSelectObjectsForm hkf = new hkSelectObjectsForm("Select Character ", false, false, false, hkClassEnum.Unknown, null);
                hkf.DisableUniqueCopy = true;
                hkf.DisplayUsage = false;
                files.Sort(new hkRefFileComparer());
                hkf.TargetList.Clear();
                foreach (hkRefFile file in files)
                {
                    hkf.TargetList.Add(file.RefEntryPoint);
                }
                if (hkf.ShowDialog() == DialogResult.OK)
                {
                    if (hkf.NewSelectionTargets.Count > 0 && hkf.NewSelectionTargets[0] != null)
                    {
                        // The owner of the picked entry is expected to be an hkRefFile; anything
                        // else leaves dest null.
                        hkRefFile selectedFile = hkf.NewSelectionTargets[0].OwnerObj as hkRefFile;
                        if (selectedFile != null) dest = selectedFile.EnumItems(typeof(hkCharacter))[0] as hkCharacter;
                    }
                }
            }
            if ( dest != null )
            {
                // ClearAndAddRef replaces rather than appends, so the character ends up bound only
                // to this behavior file and state machine.
                dest.BehaviorFile.ClearAndAddRef(behaviorFile.RefEntryPoint);
                dest.StateMachine.ClearAndAddRef(StateMachine.RefEntryPoint);
                // The order matters for the UI. The character is selected fresh and made current,
                // then the state machine is selected under it, and finally CurrentCharacterChange
                // is broadcast.
                hkDataStore.Selection.SelectFromScratch(dest);
                hkDataStore.CurrentCharacter = dest;
                hkDataStore.Selection.SelectChild(StateMachine);
                hkMessagePump.Send(this, "CurrentCharacterChange");
            }
        }
    }
}
