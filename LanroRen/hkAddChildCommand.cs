using System;
using System.Windows.Forms;

namespace LanroRen
{
    /// <summary>
    /// This is a command encapsulating the process of adding a child attribute.
    /// </summary>
    public class hkAddChildCommand : hkStateMachineCommand
    {
        /// <summary>
        /// The member variable recording which kind of class to create.
        /// </summary>
        private hkClassEnum m_classType;

        /// <summary>
        /// The constructor. Stores the data for this command.
        /// </summary>
        public hkAddChildCommand(hkClassEnum classType, hkStateMachine parentStateMachine)
            : base(parentStateMachine)
        {
            // The class type selects the menu name, the Enabled rule and the path taken in
            // Execute.
            m_classType = classType;
        }

        /// <summary>
        /// Is this command enabled at a certain time?
        /// </summary>
        public override bool Enabled
        {
            get
            {
                if (StateMachine == null)
                {
                    return false;
                }
                // Only these four child types are supported. Any other type leaves the command
                // disabled and its name empty.
                switch (m_classType)
                {
                    case hkClassEnum.hkEvent:
                    case hkClassEnum.hkGamepadConfig:
                    case hkClassEnum.hkSequence:
                    case hkClassEnum.hkAttribute:
                        return true;
                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// The tooltip for this command.
        /// </summary>
        public string ToolTip
        {
            // Builds on Name. For example, hkEvent gives "Add Event to a State Machine.", and an
            // unsupported type gives " to a State Machine.".
            get { return string.Format("{0} to a State Machine.", Name); } 
        }

        /// <summary>
        /// The name of this command.
        /// </summary>
        public override string Name
        {
            get 
            { 
                switch (m_classType)
                {
                    case hkClassEnum.hkEvent:
                        return "Add Event";
                    case hkClassEnum.hkGamepadConfig:
                        return "Add Gamepad Config";
                    case hkClassEnum.hkSequence:
                        return "Add Sequence";
                    case hkClassEnum.hkAttribute:
                        return "Add Attribute";
                    default:
                        return string.Empty;
                }
            }
        }

        /// <summary>
        /// Get or set whether the command requires a rebuild. This will be false when more work is required in order to complete the editing.
        /// </summary>
        public override bool RequiresRebuild
        {
            // Returns false because Execute handles its own rebuild bracketing for events and
            // attributes.
            get { return false; }
        }
        
        /// <summary>
        /// Do the work encapsulated in this command.
        /// </summary>
        public override void Execute()
        {
            hkStateMachine stateMachine = StateMachine;
            if (stateMachine == null)
            {
                return;
            }
            hkRefFile refFile = stateMachine.ParentFile.QuickDeref(0);
            if (refFile == null)
            {
                return;
            }
            // Events and attributes are wrapped in RebuildStarted and RebuildEnded. Each Started
            // here is paired with the RebuildEnded call in the matching branch below, so the two
            // branches must stay in step.
            if (m_classType == hkClassEnum.hkEvent || m_classType == hkClassEnum.hkAttribute)
            {
                hkDataStore.RebuildStarted();
            }
            hkBaseNode newNode = hkDataStore.CreateObject(m_classType, refFile, (int)hkPositionedBaseNode.Size.TINY);
            // Gamepad configs and sequences are selected through the parent. Events and attributes
            // reselect the state machine itself, so the new node is selected beneath it.
            if (m_classType == hkClassEnum.hkGamepadConfig || m_classType == hkClassEnum.hkSequence)
            {
                hkDataStore.Selection.SelectParent();
            }
            else
            {
                hkDataStore.Selection.SelectExistingObjectOrParent(StateMachine, true);
            }
            hkDataStore.Selection.SelectChild(newNode);
            // Marking the node as completed stops a later rebuild from treating it as a new node.
            hkDataStore.CompletedNodes[newNode] = newNode; // Cleanup so its not considered new nodes in rebuild command.    
            if (m_classType == hkClassEnum.hkEvent)
            {
                // This command is so common that we optimize it.
                StateMachine.AddEvent(newNode as hkEvent);
                hkDataStore.RebuildEnded();
            }
            else if (m_classType == hkClassEnum.hkAttribute)
            {
                // This command is so common that we optimize it.
                StateMachine.AddAttribute(newNode as hkAttribute);
                hkDataStore.RebuildEnded();
            }            
        }
    }
    
}
