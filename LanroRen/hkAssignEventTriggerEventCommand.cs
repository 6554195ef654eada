/*
 * Lets the user pick a single event and assign it to an event trigger. After a successful
 * assignment, the owning clip's event-trigger data is flagged as changed.
 */
namespace LanroRen
{
	[hkToolTip("Assigns the event contained in a selected Event Trigger.")]
	public class hkAssignEventTriggerEventCommand : hkBaseNodeCommand
	{
		//
		// Constructors
		//
		public hkAssignEventTriggerEventCommand(hkEventTrigger eventTrigger)
			: base(eventTrigger)
		{
		}

		//
		// Properties
		//
		public override bool Enabled
		{
			get
			{
				// Enabled only when the wrapped node exists and has the event-trigger class.
				return ((m_baseNode != null) && (m_baseNode.ClassType == hkClassEnum.EventTrigger));
			}
		}
		public override string Name { get { return "Assign Event..."; } }

		//
		// Public Methods
		//
		public override void Execute()
		{
			hkEventTrigger eventTrigger = m_baseNode as hkEventTrigger;
			if (eventTrigger == null)
			{
				return;
			}

			if (hkSelectObjectsForm.PickAndAssignSingleChild("EventTrigger", eventTrigger,
				"Event", eventTrigger.Event, 0, hkClassEnum.Event, typeof(hkEvent), false))
			{
				// The trigger's first parent is taken as its clip; a parent of any other type
				// gives null.
				hkClip clip = eventTrigger.ParentNodes.QuickDeref(0) as hkClip;
				hkDataStore.DataChanged(clip, "ClipEventTriggers");
			}
		}
	}
}
