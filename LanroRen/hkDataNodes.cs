namespace LanroRen
{
    /// <summary>
    /// An event of a behavior.
    /// </summary>
    public class hkEvent : hkBaseNode
    {
    }

    /// <summary>
    /// An event raised by a clip at a time, with an optional payload.
    /// </summary>
    public class hkEventTrigger : hkBaseNode
    {
        private readonly hkRefMakerList<hkEvent> m_event;
        private readonly hkRefMakerList<hkCustomEventPayload> m_eventPayload;

        public hkEventTrigger()
        {
            m_event = new hkRefMakerList<hkEvent>(this);
            m_eventPayload = new hkRefMakerList<hkCustomEventPayload>(this);
        }

        public hkRefMakerList<hkEvent> Event
        {
            get { return m_event; }
        }

        public hkRefMakerList<hkCustomEventPayload> EventPayload
        {
            get { return m_eventPayload; }
        }

        /// <summary>
        /// Seconds from the start of the clip.
        /// </summary>
        public float Time { get; set; }
    }

    /// <summary>
    /// A variable of a behavior, of any of the variable types.
    /// </summary>
    public class hkFloatVariable : hkBaseNode
    {
        public hkVariableTypeEnum VariableType { get; set; }

        /// <summary>
        /// The variable as built for the runtime is the engine's; the model holds nothing more to
        /// rebuild.
        /// </summary>
        public void RebuildNew()
        {
        }

        /// <summary>
        /// The menu text for a variable type.
        /// </summary>
        public static string GetVariableEnumDescription(hkVariableTypeEnum variableType)
        {
            return variableType.ToString();
        }
    }

    /// <summary>
    /// A property that every character using the behavior sets.
    /// </summary>
    public class hkCharacterProperty : hkBaseNode
    {
        /// <summary>
        /// The property's description; a character property holds it itself.
        /// </summary>
        public hkCharacterProperty TheProp
        {
            get { return this; }
        }

        public hkCharacterPropertyTypeEnum PropType { get; set; }

        /// <summary>
        /// The menu text for a property type.
        /// </summary>
        public static string GetCharacterPropertyEnumDescription(hkCharacterPropertyTypeEnum propertyType)
        {
            return propertyType.ToString();
        }
    }

    /// <summary>
    /// An attribute of a behavior.
    /// </summary>
    public class hkAttribute : hkBaseNode
    {
    }

    /// <summary>
    /// A gamepad configuration of a behavior.
    /// </summary>
    public class hkGamepadConfig : hkBaseNode
    {
        /// <summary>
        /// Takes every persisted value of other except its name.
        /// </summary>
        public void CopyFrom(hkGamepadConfig other)
        {
            string name = Name;
            hkRefFile.CopyValues(other, this);
            Name = name;
        }
    }

    /// <summary>
    /// A sequence of events of a behavior.
    /// </summary>
    public class hkSequence : hkBaseNode
    {
    }
}
