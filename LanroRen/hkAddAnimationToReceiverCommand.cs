/*
 * Adds one animation to a selected receiver node and picks the route by the receiver's class. A
 * state gets the animation through hkAssignNodeToStateCommand. A blend, layer generator or state
 * machine first has the animation turned into clips in the receiver's first parent file, and those
 * clips go to a command made for that receiver type. Enabled checks the receiver against
 * AcceptsReceiversOfType, and Execute checks Enabled again before it reads Receiver, so the switch
 * never runs on a null receiver. All the actual work is done by other commands, which are built
 * and executed inline.
 */
namespace LanroRen
{
    //this command adds a specified animation to any receiver type it accepts
    public class hkAddAnimationToReceiverCommand : hkReceiverCommand
    {
        //The animation passed into the constructor, added to the receiver by this command
        private hkAnimation m_animation;

        /// <summary>
        /// The animation is stored as given, with no null check, and Execute passes it on to
        /// whichever inner command it builds.
        /// </summary>
        public hkAddAnimationToReceiverCommand(hkAnimation animation)
        {
            m_animation = animation;
        }

        #region hkIMenuCommand implementation
        public override bool Enabled
        {
            get
            {
                // The receiver must exist and must be one of the four exact types listed in
                // AcceptsReceiversOfType. Any other receiver leaves the command disabled.
                return (Receiver != null) && AcceptsReceiversOfType(Receiver.GetType());
            }
        }

        public override string Name
        {
            get
            {
                // With no receiver the name is "Add Animation to " followed by an empty string.
                return "Add Animation to " + ((Receiver != null) ? Receiver.Name : string.Empty);
            }
        }
        #endregion hkIMenuCommand implementation

        #region hkReceiverCommand implementation
        /// <summary>
        /// The check compares exact runtime types with ==, so a subclass of one of these four types
        /// is not accepted.
        /// </summary>
        public override bool AcceptsReceiversOfType(System.Type type)
        {
            //Blends, layer generators, states and state machines are allowed receivers
            if (type == typeof(hkBlend) || type == typeof(hkLayerGenerator) || type == typeof(hkState) || type == typeof(hkStateMachine))
            {
                return true;
            }
            else
                return false;
        }

        public override void Execute()
        {
            //if there's no valid target, stop trying
            if (!Enabled)
            {
                return;
            }

            //Add the animation to the selected receiver
            switch (Receiver.ClassType)
            {
                // This case needs no parent file, because the animation is assigned to the state
                // directly and is not turned into a clip.
                case hkClassEnum.State: //add to an empty state
                    {
                        hkAssignNodeToStateCommand cmd = new hkAssignNodeToStateCommand(Receiver as hkState, m_animation);
                        cmd.Execute();
                        break;
                    }
                case hkClassEnum.Blend:
                    {
                        // QuickDeref(0) takes the receiver's first parent file. If there is none,
                        // no clips can be created and the command ends with nothing changed.
                        hkRefFile file = Receiver.ParentFile.QuickDeref(0);
                        if (file == null)
                        {
                            return;
                        }

                        // The single animation is wrapped in a one-element array because
                        // CreateClips takes a batch. The whole resulting clip array is handed to
                        // the blend command.
                        hkClip[] gens = hkDataStore.CreateClips(file, new hkAnimation[] { m_animation });
                        hkAddClipsToBlendCommand cmd = new hkAddClipsToBlendCommand(Receiver as hkBlend, gens);
                        cmd.Execute();
                        break;
                    }
                case hkClassEnum.LayerGenerator:
                    {
                        hkRefFile file = Receiver.ParentFile.QuickDeref(0);
                        if (file == null)
                        {
                            return;
                        }

                        hkClip[] gens = hkDataStore.CreateClips(file, new hkAnimation[] { m_animation });
                        // Same steps as the blend case; only the command that receives the clips
                        // differs.
                        hkAddClipsToLayerCommand cmd = new hkAddClipsToLayerCommand(Receiver as hkLayerGenerator, gens);
                        cmd.Execute();
                        break;
                    }
                case hkClassEnum.StateMachine:
                    {
                        hkRefFile file = Receiver.ParentFile.QuickDeref(0);
                        if (file == null)
                        {
                            return;
                        }

                        hkClip[] gens = hkDataStore.CreateClips(file, new hkAnimation[] { m_animation });
                        // For a state machine the clips go to hkAddStatesWithClipsCommand instead
                        // of being added as direct children.
                        hkAddStatesWithClipsCommand cmd = new hkAddStatesWithClipsCommand(Receiver as hkStateMachine, gens);
                        cmd.Execute();
                        break;
                    }
                // Reached when the receiver's ClassType matches none of the cases. Admitting a new
                // type in AcceptsReceiversOfType without adding a case here therefore throws when
                // the command executes.
                default:
                    throw new System.NotImplementedException("A Receiver Type accepted by AcceptsReceiversOfType has not been properly implemented in Execute()");
            }
        }
        #endregion hkReceiverCommand implementation
    }
}
