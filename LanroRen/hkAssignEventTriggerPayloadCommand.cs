/*
 * Lets the user pick one custom event payload for an event trigger through a selection form. When
 * the form reports an assignment, the change is raised on the trigger's clip.
 */
using System.Windows.Forms; // Message Box

namespace LanroRen
{
    /*
        Assigns the payload contained in an EventTrigger.
    */
    [hkToolTip("Assigns the payload contained in a selected Event Trigger.")]
    public class hkAssignEventTriggerPayloadCommand : hkBaseNodeCommand
    {
        public hkAssignEventTriggerPayloadCommand(hkEventTrigger eventTrigger)
            : base(eventTrigger)
        {
        }

        public override bool Enabled
        {
            get
            {
                return m_baseNode != null && m_baseNode.ClassType == hkClassEnum.EventTrigger;
            }
        }

        public override string Name
        {
            get { return "Assign Event Payload..."; }
        }

        public override void Execute()
        {
            hkEventTrigger eventTrigger = m_baseNode as hkEventTrigger;
            if (eventTrigger == null) { return; }

            // Select and assign child payload
            if (hkSelectObjectsForm.PickAndAssignSingleChild("EventTrigger", eventTrigger, "EventPayload", eventTrigger.EventPayload, 
                0, hkClassEnum.CustomEventPayload, typeof(hkCustomEventPayload), false))
            {
                // The trigger's first parent node is taken as its clip, and the change is reported
                // on that clip under ClipEventTriggers rather than on the trigger.
                hkClip parentClip = eventTrigger.ParentNodes.QuickDeref(0) as hkClip;
                hkDataStore.DataChanged(parentClip, "ClipEventTriggers");
            }
        }
    }
}
