using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace LanroRen
{
    /// <summary>
    /// A state machine: states, the transitions between them, the start state, and the events and
    /// attributes of the behavior it heads.
    /// </summary>
    public class hkStateMachine : hkPositionedBaseNode, hkIGeneratorCLI
    {
        private readonly hkRefMakerList<hkState> m_states;
        private readonly hkRefMakerList<hkState> m_startState;
        private readonly hkRefMakerList<hkTransition> m_transitions;
        private readonly hkRefMakerList<hkEvent> m_events;
        private readonly hkRefMakerList<hkAttribute> m_attributes;

        public hkStateMachine()
        {
            m_states = new hkRefMakerList<hkState>(this);
            m_startState = new hkRefMakerList<hkState>(this);
            m_transitions = new hkRefMakerList<hkTransition>(this);
            m_events = new hkRefMakerList<hkEvent>(this);
            m_attributes = new hkRefMakerList<hkAttribute>(this);
        }

        public hkRefMakerList<hkState> States
        {
            get { return m_states; }
        }

        /// <summary>
        /// The default start state, referenced through its RefEntryPoint.
        /// </summary>
        public hkRefMakerList<hkState> StartState
        {
            get { return m_startState; }
        }

        public hkRefMakerList<hkTransition> Transitions
        {
            get { return m_transitions; }
        }

        public hkRefMakerList<hkEvent> Events
        {
            get { return m_events; }
        }

        public hkRefMakerList<hkAttribute> Attributes
        {
            get { return m_attributes; }
        }

        /// <summary>
        /// Adds a new state at the given position, holding child (none when null) and named after
        /// it. The first state of an empty state machine becomes its start state. With no position
        /// (Point.Empty) a state goes right of all the others, level with the last one.
        /// </summary>
        public hkState AddState(hkBaseNode child, Point position)
        {
            hkRefFile file = ParentFile.QuickDeref(0);
            hkState state = (hkState)hkDataStore.CreateObject(typeof(hkState), file, (int)Size.MEDIUM);
            if (child != null)
            {
                if (child.Name != null)
                {
                    state.Name = hkDataStore.ForceUniqueObjectName(state, file, typeof(hkState), child.Name, false);
                }
                state.AddNewChildGenerator(child);
            }
            if (position == Point.Empty && m_states.RefCount > 0)
            {
                position = new Point((int)m_states.DerefAll().Max(other => other.X) + 150, (int)m_states[m_states.RefCount - 1].Y);
            }
            state.X = position.X;
            state.Y = position.Y;
            m_states.AddRef(state.ParentNodes);
            if (m_startState.RefCount == 0)
            {
                m_startState.AddRef(state.RefEntryPoint);
            }
            return state;
        }

        /// <summary>
        /// Adds a transition from fromState (a wild-card transition, from any state, when null) to
        /// toState on the event. The setup's event triggers are added by the callers; the last
        /// argument (whether the event was picked new) changes nothing in the model.
        /// </summary>
        public hkTransition AddTransition(hkState fromState, hkState toState, hkEvent transitionEvent, hkTransitionSetupInfo setup, bool pickedNewEvent)
        {
            hkTransition transition = (hkTransition)hkDataStore.CreateObject(typeof(hkTransition), ParentFile.QuickDeref(0), (int)Size.TINY);
            if (fromState != null)
            {
                transition.StateFrom.AddRef(fromState.RefEntryPoint);
            }
            transition.StateTo.AddRef(toState.RefEntryPoint);
            if (transitionEvent != null)
            {
                transition.Event.AddRef(transitionEvent.ParentNodes);
            }
            m_transitions.AddRef(transition.ParentNodes);
            return transition;
        }

        public void AddEvent(hkEvent newEvent)
        {
            m_events.AddRef(newEvent.ParentNodes);
        }

        public void AddAttribute(hkAttribute attribute)
        {
            m_attributes.AddRef(attribute.ParentNodes);
        }

        /// <summary>
        /// The nearest state machine above this one along first parents, or null.
        /// </summary>
        public hkStateMachine GetParentStateMachine()
        {
            HashSet<hkBaseNode> seen = new HashSet<hkBaseNode>();
            for (hkBaseNode node = ParentNodes.QuickDeref(0); node != null && seen.Add(node); node = node.ParentNodes.QuickDeref(0))
            {
                if (node is hkStateMachine)
                {
                    return (hkStateMachine)node;
                }
            }
            return null;
        }
    }

    /// <summary>
    /// A state of a state machine, holding one generator.
    /// </summary>
    public class hkState : hkPositionedBaseNode, hkIHasGeneratorChildren
    {
        private readonly hkRefMakerList<hkBaseNode> m_childNode;

        public hkState()
        {
            m_childNode = new hkRefMakerList<hkBaseNode>(this);
        }

        public hkRefMakerList<hkBaseNode> ChildNode
        {
            get { return m_childNode; }
        }

        public hkBaseNode Child
        {
            get { return m_childNode.QuickDeref(0); }
        }

        public void AddNewChildGenerator(hkBaseNode child)
        {
            m_childNode.AddRef(child.ParentNodes);
        }

        /// <summary>
        /// The clips at or below the state's child.
        /// </summary>
        public List<hkClip> GetChildClips()
        {
            List<hkBaseNode> clips = new List<hkBaseNode>();
            if (Child != null)
            {
                hkDataStore.GetAllChildrenOfType(Child, typeof(hkClip), clips, false);
            }
            return clips.ConvertAll(clip => (hkClip)clip);
        }

        public hkClip GetFirstChildClip()
        {
            List<hkClip> clips = GetChildClips();
            return clips.Count > 0 ? clips[0] : null;
        }

        /// <summary>
        /// The transitions to this state.
        /// </summary>
        public hkRefMakerList<hkTransition> TransitionsIn
        {
            get { return TransitionsThrough(true); }
        }

        /// <summary>
        /// The transitions from this state.
        /// </summary>
        public hkRefMakerList<hkTransition> TransitionsOut
        {
            get { return TransitionsThrough(false); }
        }

        private hkRefMakerList<hkTransition> TransitionsThrough(bool into)
        {
            hkRefMakerList<hkTransition> result = new hkRefMakerList<hkTransition>(this, false);
            foreach (hkRefList referrer in RefEntryPoint.m_referrers)
            {
                hkTransition transition = referrer.OwnerObj as hkTransition;
                if (transition != null && referrer == (into ? transition.StateTo : transition.StateFrom))
                {
                    result.m_refs.Add(transition.RefEntryPoint);
                }
            }
            return result;
        }
    }

    /// <summary>
    /// A transition between two states (from any state when StateFrom is empty), on an event, with
    /// an optional condition and effect.
    /// </summary>
    public class hkTransition : hkBaseNode
    {
        private readonly hkRefMakerList<hkState> m_stateFrom;
        private readonly hkRefMakerList<hkState> m_stateTo;
        private readonly hkRefMakerList<hkEvent> m_event;
        private readonly hkRefMakerList<hkCustomCondition> m_condition;
        private readonly hkRefMakerList<hkCustomTransitionEffect> m_transitionEffect;

        public hkTransition()
        {
            m_stateFrom = new hkRefMakerList<hkState>(this);
            m_stateTo = new hkRefMakerList<hkState>(this);
            m_event = new hkRefMakerList<hkEvent>(this);
            m_condition = new hkRefMakerList<hkCustomCondition>(this);
            m_transitionEffect = new hkRefMakerList<hkCustomTransitionEffect>(this);
        }

        public hkRefMakerList<hkState> StateFrom
        {
            get { return m_stateFrom; }
        }

        public hkRefMakerList<hkState> StateTo
        {
            get { return m_stateTo; }
        }

        public hkRefMakerList<hkEvent> Event
        {
            get { return m_event; }
        }

        public hkRefMakerList<hkCustomCondition> Condition
        {
            get { return m_condition; }
        }

        public hkRefMakerList<hkCustomTransitionEffect> TransitionEffect
        {
            get { return m_transitionEffect; }
        }
    }

    /// <summary>
    /// How a new transition is set up: whether event triggers go onto the source clips, and at
    /// which fractions of their durations.
    /// </summary>
    public class hkTransitionSetupInfo
    {
        public bool m_addEventTriggerToFromGenerator;
        public List<float> m_eventTriggerTimeFractions = new List<float>();
    }

    /// <summary>
    /// A blend of generators.
    /// </summary>
    public class hkBlend : hkPositionedBaseNode, hkIHasGeneratorChildren, hkIGeneratorCLI
    {
        private readonly hkRefMakerList<hkBaseNode> m_generators;

        public hkBlend()
        {
            m_generators = new hkRefMakerList<hkBaseNode>(this);
        }

        public hkRefMakerList<hkBaseNode> Generators
        {
            get { return m_generators; }
        }

        public void AddNodeToBlend(hkBaseNode node)
        {
            m_generators.AddRef(node.ParentNodes);
        }

        public void AddNewChildGenerator(hkBaseNode child)
        {
            AddNodeToBlend(child);
        }
    }

    /// <summary>
    /// Generators played in layers.
    /// </summary>
    public class hkLayerGenerator : hkPositionedBaseNode, hkIHasGeneratorChildren, hkIGeneratorCLI
    {
        private readonly hkRefMakerList<hkBaseNode> m_layers;

        public hkLayerGenerator()
        {
            m_layers = new hkRefMakerList<hkBaseNode>(this);
        }

        public void AddNodeToLayer(hkBaseNode node)
        {
            m_layers.AddRef(node.ParentNodes);
        }

        public void AddNewChildGenerator(hkBaseNode child)
        {
            AddNodeToLayer(child);
        }
    }

    /// <summary>
    /// A clip playing an animation, with event triggers along its duration.
    /// </summary>
    public class hkClip : hkPositionedBaseNode, hkIGeneratorCLI
    {
        private readonly hkRefMakerList<hkAnimation> m_animation;
        private readonly hkRefMakerList<hkEventTrigger> m_clipEventTriggers;

        public hkClip()
        {
            m_animation = new hkRefMakerList<hkAnimation>(this);
            m_clipEventTriggers = new hkRefMakerList<hkEventTrigger>(this);
        }

        public hkRefMakerList<hkAnimation> Animation
        {
            get { return m_animation; }
        }

        public hkRefMakerList<hkEventTrigger> ClipEventTriggers
        {
            get { return m_clipEventTriggers; }
        }

        /// <summary>
        /// The clip's length in seconds.
        /// </summary>
        public float Duration { get; set; }

        /// <summary>
        /// The animation bundle the clip's animation is loaded with.
        /// </summary>
        public string AnimationBundle { get; set; }

        public void AssignAnimation(hkAnimation animation)
        {
            m_animation.ClearAndAddRef(animation.ParentNodes);
        }
    }

    /// <summary>
    /// A generator whose output passes through a modifier.
    /// </summary>
    public class hkModifierGenerator : hkPositionedBaseNode, hkIGeneratorCLI
    {
        private readonly hkRefMakerList<hkBaseNode> m_childModifier;
        private readonly hkRefMakerList<hkBaseNode> m_childNode;

        public hkModifierGenerator()
        {
            m_childModifier = new hkRefMakerList<hkBaseNode>(this);
            m_childNode = new hkRefMakerList<hkBaseNode>(this);
        }

        public hkRefMakerList<hkBaseNode> ChildModifier
        {
            get { return m_childModifier; }
        }

        /// <summary>
        /// The generator whose output is modified.
        /// </summary>
        public hkRefMakerList<hkBaseNode> ChildNode
        {
            get { return m_childNode; }
        }

        public void AssignModifier(hkBaseNode modifier)
        {
            m_childModifier.ClearAndAddRef(modifier.ParentNodes);
        }
    }

    /// <summary>
    /// A generator that runs another behavior file.
    /// </summary>
    public class hkBehaviorFileReference : hkPositionedBaseNode, hkIGeneratorCLI
    {
        private readonly hkRefMakerList<hkRefFile> m_behaviorFile;

        public hkBehaviorFileReference()
        {
            m_behaviorFile = new hkRefMakerList<hkRefFile>(this);
        }

        public hkRefMakerList<hkRefFile> BehaviorFile
        {
            get { return m_behaviorFile; }
        }
    }
}
