/*
 * Moves an orbit camera along with a chosen character so the character stays framed as it travels.
 * OnPostRender records the character's world translation. The next OnPreRender adds the difference
 * between the current translation and that record to both the eye and target points. An
 * m_characterID of ulong.MaxValue means nothing is tracked, and every change of character rebases
 * the record so that no jump follows.
 */
using Havok;
using Havok.Graphics;

namespace LanroRen
{
    public class hkTrackingCamera : hkOrbitCamera
    {
        protected override string DisplayName { get { return "Tracking"; } }
        protected ulong m_characterID = ulong.MaxValue;
        protected hbtBehaviorClient m_behaviorClient = null;
        /// <summary>
        /// This is the target's world position at the last rebase or post-render, and each frame's
        /// offset is measured from it.
        /// </summary>
        protected hkgVector3CLR m_lastTargetPosition = new hkgVector3CLR();

        public ulong CharacterID
        {
            get
            {
                return m_characterID;
            }

            set
            {
                if (m_characterID == value)
                {
                    return;
                }

                // Rebasing on the new character makes the next offset zero rather than the
                // distance between the two characters. When tracking is turned off, the baseline
                // is taken from the character being dropped.
                if (value != ulong.MaxValue)
                {
                    ResetTrackingOffset(value);
                }
                else if (value == ulong.MaxValue && m_characterID != ulong.MaxValue)
                {
                    ResetTrackingOffset(m_characterID);
                }

                m_characterID = value;
            }
        }

        public override string Options
        {
            get
            {
                hkbClientCharacterState characterState = m_behaviorClient.getCharacterStateById(m_characterID);
                if (characterState != null)
                    return characterState.m_templateName;
                else
                    return string.Empty;
            }
            set
            {
                // Assigning the field rather than the property skips a rebase here. The property
                // assignment below rebases on the matched character, the last match wins if names
                // repeat, and no match leaves tracking off.
                m_characterID = ulong.MaxValue;

                for (int i = 0; i < m_behaviorClient.getNumCharacters(); i++)
                {
                    hkbClientCharacterState characterState = m_behaviorClient.getCharacterStateByIndex(i);
                    if (characterState != null)
                    {
                        if (characterState.m_templateName == value)
                        {
                            CharacterID = characterState.m_characterId;
                        }
                    }
                }
            }
        }

        public hkTrackingCamera( hkgVector3CLR upWorldSpace, hbtBehaviorClient behaviorClient ) : base ( upWorldSpace )
        {
            m_behaviorClient = behaviorClient;
        }

        public override void OnPreRender()
        {
            base.OnPreRender();
            if (m_characterID != ulong.MaxValue)
            {
                hkgVector3CLR currTo = getTo();
                hkgVector3CLR currFrom = getFrom();

                hkgVector3CLR posOffsetWorld = new hkgVector3CLR();
                {
                    hkgMatrix4CLR WfA = m_behaviorClient.getWorldFromModel(m_characterID);
                    // For example, a stored position of (1,0,0) with the character now at (3,0,0)
                    // gives an offset of (2,0,0). Both points move by that amount, so the orbit
                    // keeps its angle and distance.
                    posOffsetWorld.setSub(WfA.getTranslation(), m_lastTargetPosition);
                }

                currTo.add(posOffsetWorld);
                currFrom.add(posOffsetWorld);

                setTo(currTo);
                setFrom(currFrom);

                setUp(UpWorldSpace);
            }
            else
            {
                // If we are not tracking anything just reset this to origin
                m_lastTargetPosition.setZero();
            }
        }

        public override void OnPostRender()
        {
            if (m_characterID == ulong.MaxValue)
            {
                return;
            }

            // This is stored after rendering so the next OnPreRender measures one frame of
            // movement.
            m_lastTargetPosition = m_behaviorClient.getWorldFromModel(m_characterID).getTranslation();
        }

        protected virtual void ResetTrackingOffset(ulong relativeCharacterId)
        {
            m_lastTargetPosition = m_behaviorClient.getWorldFromModel(relativeCharacterId).getTranslation();
        }

        public override void CopyCamera(hkViewportCamera camera)
        {
            base.CopyCamera(camera);

            hkTrackingCamera trackingCamera = camera as hkTrackingCamera;
            if (trackingCamera != null)
            {
                // The assignment goes through the property, so this camera rebases on the copied
                // character whenever it differs from the current one.
                this.CharacterID = trackingCamera.CharacterID;
            }
        }

        public override void ZoomToAabb(hkgAabbCLR aabb)
        {
            // With no box given, the tracked character's box is taken from the behavior client.
            if (aabb == null && CharacterID != ulong.MaxValue)
            {
                aabb = new hkgAabbCLR();
                m_behaviorClient.getAabb(CharacterID, aabb);
            }
            base.ZoomToAabb(aabb);
        }
    }
}
