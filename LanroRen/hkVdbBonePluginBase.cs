using System;
using System.Collections.Generic;
using System.Linq;
using CustomControls;
using System.Reflection;

namespace LanroRen
{
    /// <summary>
    /// A base class containing a few common implementation details for plugins drawing
    /// bone-like visual reprsentations.
    /// </summary>
    public abstract class hkVdbBonePluginBase : hkVdbPlugin, IDisposable
    {
        protected hkVdbFrontEnd m_frontEnd;
        protected bool m_disposed = false;
        private bool m_isEnabled = false;
        private PropertyInfo m_enableProperty;

        // To keep track of which ragdolls are visible and which aren't.
        private List<UInt64> m_visibleCharacters = new List<ulong>();

        protected hkVdbBonePluginBase(PropertyInfo enableProperty)
        {
            // The property is set by reflection on each hkSelectBonesHelper with a bool value.
            m_enableProperty = enableProperty;
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!this.m_disposed)
            {
                if (disposing)
                {
                    // Without a front end and behavior client, no handlers were attached, so there
                    // is nothing to detach.
                    if (m_frontEnd != null && m_frontEnd.BehaviorClient != null)
                    {
                        DisposeManaged();
                        // Removing a freshly created delegate works because delegates compare
                        // equal by target and method, so this detaches the handler attached in the
                        // FrontEnd setter.
                        m_frontEnd.BehaviorClient.OnCharacterShown -= new Havok.hbtBehaviorClient.CharacterHandler(this.OnCharacterShown);
                        m_frontEnd.BehaviorClient.OnCharacterHidden -= new Havok.hbtBehaviorClient.CharacterHandler(this.OnCharacterHidden);
                        m_visibleCharacters.Clear();
                    }
                }
                // Set even when nothing was detached, so later Dispose calls do nothing.
                m_disposed = true;
            }
        }

        protected virtual void DisposeManaged() { }

        #region Properties

        /// <summary>
        /// Gets/Sets the front-end object.  This also will cause the Initialize function to be
        /// called.
        /// </summary>
        public hkVdbFrontEnd FrontEnd
        {
            set
            {
                m_frontEnd = value;

                // Handlers are attached and Initialize runs only when a behavior client exists.
                if (m_frontEnd != null && m_frontEnd.BehaviorClient != null)
                {
                    m_frontEnd.BehaviorClient.OnCharacterShown += new Havok.hbtBehaviorClient.CharacterHandler(this.OnCharacterShown);
                    m_frontEnd.BehaviorClient.OnCharacterHidden += new Havok.hbtBehaviorClient.CharacterHandler(this.OnCharacterHidden);

                    Initialize();
                }
            }
        }

        /// <summary>
        /// Gets/Sets whether to show this plug-in data.
        /// </summary>
        public bool Enabled
        {
            get { return m_isEnabled; }
            set 
            {
                // The value is kept even without a front end, and OnCharacterShown applies it
                // later.
                m_isEnabled = value;

                if (m_frontEnd != null && m_frontEnd.PickHandler != null)
                {
                    foreach (KeyValuePair<UInt64, hkSelectBonesHelper> kvPair in m_frontEnd.PickHandler.BonePickingHelpers)
                    {
                        try
                        {
                            hkSelectBonesHelper selectBonesHelper = kvPair.Value;
                            if(m_visibleCharacters.Contains(kvPair.Key))
                            {
                                // Only characters currently shown are switched; hidden ones stay
                                // off until OnCharacterShown.
                                m_enableProperty.SetValue(selectBonesHelper, m_isEnabled, null);
                            }
                        }
                        catch
                        {
                            // Swallow any exceptions as the user hasn't requested this.
                        }
                    }
                }
            }
        }

        public virtual List<string> Dependencies
        {
            get { return new List<string>() { hkVdbDisplaySkeletonPlugin.StaticName }; }
        }

        #endregion // Properties

        #region Abstract methods

        public abstract string Title { get; }
        public abstract string Name { get; }
        #endregion // Abstract methods

        protected virtual void Initialize() { }

        #region Event Handlers

        private void OnCharacterShown(Havok.hbtBehaviorClient client, UInt64 characterId, String characterName)
        {
            try
            {
                // Record the character as visible.
                if (!m_visibleCharacters.Contains(characterId))
                {
                    // The Contains check keeps each id at most once, so the single Remove in
                    // OnCharacterHidden is enough to mark it hidden.
                    m_visibleCharacters.Add(characterId);
                }

                hkSelectBonesHelper selectBonesHelper;

                // If we're able to show this now then do so, otherwise we'll check when the skeleton helper is initialized
                // later.
                if (m_frontEnd != null && m_frontEnd.PickHandler != null && m_frontEnd.PickHandler.BonePickingHelpers.TryGetValue(characterId, out selectBonesHelper))
                {
                    // If no picking helper exists yet for this character, nothing is set here.
                    m_enableProperty.SetValue(selectBonesHelper, m_isEnabled, null);
                }
            }
            catch
            {
                // Swallow any exceptions as the user hasn't requested this.
            }
        }

        private void OnCharacterHidden(Havok.hbtBehaviorClient client, UInt64 characterId, String characterName)
        {
            try
            {
                // Record the character as hidden.
                m_visibleCharacters.Remove(characterId);

                hkSelectBonesHelper selectBonesHelper;
                if (m_frontEnd != null && m_frontEnd.PickHandler != null && m_frontEnd.PickHandler.BonePickingHelpers.TryGetValue(characterId, out selectBonesHelper))
                {
                    // A hidden character is always switched off, whatever Enabled holds.
                    m_enableProperty.SetValue(selectBonesHelper, false, null);
                }
            }
            catch
            {
                // Swallow any exceptions as the user hasn't requested this.
            }
        }

        #endregion // Event Handlers
    }
}
