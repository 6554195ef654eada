using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using hkManagedDataModel;

namespace LanroRen
{
    /// <summary>
    /// An animation: the root item of an animation file, listed by its name. Clips use it as a child.
    /// </summary>
    public class hkAnimation : hkFileBaseNode
    {
    }

    /// <summary>
    /// A character: the root item of a character file, playing a behavior file from its root state machine.
    /// </summary>
    public class hkCharacter : hkFileBaseNode
    {
        private readonly hkRefMakerList<hkRefFile> m_behaviorFile;
        private readonly hkRefMakerList<hkStateMachine> m_stateMachine;
        private bool m_active;

        public hkCharacter()
        {
            m_behaviorFile = new hkRefMakerList<hkRefFile>(this);
            m_stateMachine = new hkRefMakerList<hkStateMachine>(this);
            CharacterCLI = new hkCharacterCLI(this);
        }

        /// <summary>
        /// The behavior file, referenced through its RefEntryPoint.
        /// </summary>
        public hkRefMakerList<hkRefFile> BehaviorFile
        {
            get { return m_behaviorFile; }
        }

        /// <summary>
        /// The behavior's root state machine, referenced through its RefEntryPoint.
        /// </summary>
        public hkRefMakerList<hkStateMachine> StateMachine
        {
            get { return m_stateMachine; }
        }

        /// <summary>
        /// The id of the character in a connected game; not part of the file.
        /// </summary>
        [XmlIgnore]
        public ulong DebugId { get; set; }

        public hkCharacterCLI CharacterCLI { get; private set; }

        /// <summary>
        /// Makes a behavior file (see hkDataStore.CreateBehaviorFile) and has the character play it.
        /// </summary>
        public void AddNewBehaviorToCharacter(bool select)
        {
            hkRefFile file = hkDataStore.CreateBehaviorFile(select);
            m_behaviorFile.ClearAndAddRef(file.RefEntryPoint);
            m_stateMachine.ClearAndAddRef(((hkStateMachine)file.EnumItems(typeof(hkStateMachine))[0]).RefEntryPoint);
            hkDataStore.DataChanged(this, "BehaviorFile");
        }

        public bool IsActive()
        {
            return m_active;
        }

        public void Activate()
        {
            m_active = true;
        }

        public void Deactivate()
        {
            m_active = false;
        }

        /// <summary>
        /// Moving the character back to where it started is the simulation's; there is none here,
        /// so there is nothing to move.
        /// </summary>
        public void ResetPositionAndRotation()
        {
        }
    }

    /// <summary>
    /// Stands for the native handle of a character in the runtime, which only the engine has; it
    /// answers from the model.
    /// </summary>
    public class hkCharacterCLI
    {
        private readonly hkCharacter m_character;

        public hkCharacterCLI(hkCharacter character)
        {
            m_character = character;
        }

        /// <summary>
        /// The runtime numbers the character's graph; here the root state machine's number in its
        /// behavior file stands for it (0 without one).
        /// </summary>
        public UInt16 getRootGeneratorNodeId()
        {
            hkStateMachine root = m_character.StateMachine.QuickDeref(0);
            return root == null ? (UInt16)0 : (UInt16)root.Id;
        }
    }

    /// <summary>
    /// A terrain: the root item of a terrain file, shown in the viewport while active.
    /// </summary>
    public class hkTerrainHKX : hkFileBaseNode
    {
        public string HKXFilename { get; set; }

        public bool IsActiveInViewport()
        {
            return hkDataStore.ToolEnvironment.m_terrains.Contains(this);
        }
    }

    /// <summary>
    /// What the viewport shows besides characters: the active terrains.
    /// </summary>
    public class hkToolEnvironment
    {
        internal readonly List<hkTerrainHKX> m_terrains = new List<hkTerrainHKX>();

        public IEnumerable<hkTerrainHKX> ActiveTerrains
        {
            get { return m_terrains.ToArray(); }
        }

        public void AddTerrain(hkTerrainHKX terrain)
        {
            if (!m_terrains.Contains(terrain))
            {
                m_terrains.Add(terrain);
            }
        }

        public void RemoveTerrain(hkTerrainHKX terrain)
        {
            m_terrains.Remove(terrain);
        }

        public void RemoveAllTerrains()
        {
            m_terrains.Clear();
        }
    }
}
