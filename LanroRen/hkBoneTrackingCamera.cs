/*
 * Keeps a camera following one bone of a tracked character. OnPostRender stores the bone's world
 * position in m_lastTargetPosition. The next OnPreRender shifts both the eye and target points by
 * how far the bone has moved since then. The character and bone are chosen through Options, and
 * ResetTrackingOffset takes the baseline from the bone, so choosing a character starts without a
 * jump.
 */
using System;

using Havok.Graphics;
using Havok;

namespace LanroRen
{
    public class hkBoneTrackingCamera : hkTrackingCamera
    {
        protected override string DisplayName { get { return "Bone Tracking"; } }

        public ushort BoneIndex { get; set; }

        public override bool CanBeEnabled
        {
            // Requires a client with at least one character, since Options and every bone lookup
            // go through m_behaviorClient.
            get { return m_behaviorClient != null && m_behaviorClient.getNumCharacters() > 0; }
        }

        public override string Options
        {
            get
            {
                hkbClientCharacterState characterState = m_behaviorClient.getCharacterStateById(m_characterID);
                if (characterState != null)
                    return characterState.m_templateName + ":" + BoneIndex;
                else
                    return string.Empty;
            }
            set
            {
                // Only text with exactly one colon and both parts nonempty, such as "hero:12",
                // gets past this check; anything else returns and leaves the selection unchanged.
                // Convert.ToUInt16 throws on a non-numeric or out-of-range index, such as
                // "hero:70000".
                string[] values = value.Split(':');
                if (values.Length != 2 || string.IsNullOrEmpty(values[0]) || string.IsNullOrEmpty(values[1]))
                {
                    return;
                }

                // The field is cleared directly, so when no template matches the camera tracks
                // nothing. If several characters share the template, the last one matched wins.
                m_characterID = ulong.MaxValue;

                for (int i = 0; i < m_behaviorClient.getNumCharacters(); i++)
                {
                    hkbClientCharacterState characterState = m_behaviorClient.getCharacterStateByIndex(i);
                    if (characterState != null)
                    {
                        if (characterState.m_templateName == values[0])
                        {
                            CharacterID = characterState.m_characterId;
                            BoneIndex = Convert.ToUInt16(values[1]);
                        }
                    }
                }
            }
        }

        public hkBoneTrackingCamera( hkgVector3CLR upWorldSpace, hbtBehaviorClient behaviorClient ) : base ( upWorldSpace, behaviorClient )
        {
        }

        public override void OnPreRender()
        {
            hkgVector3CLR to = getTo();
            hkgVector3CLR from = getFrom();

            base.OnPreRender();

            if (CharacterID != ulong.MaxValue)
            {
                hkgMatrix4CLR boneTransformWorld = m_behaviorClient.getBoneTransformWorld(CharacterID, BoneIndex);
                hkgVector3CLR bonePositionWorld = new hkgVector3CLR();
                bonePositionWorld = boneTransformWorld.getTranslation();
                hkgVector3CLR posOffsetWorld = new hkgVector3CLR();
                // For example, a bone last stored at (1,0,0) and now at (3,0,0) gives an offset of
                // (2,0,0), which is added to both points.
                posOffsetWorld.setSub(bonePositionWorld, m_lastTargetPosition);

                to.add(posOffsetWorld);
                from.add(posOffsetWorld);
            }

            setTo(to);
            setFrom(from);

            setUp(UpWorldSpace);
            computeModelView(false);
        }

        public override void OnPostRender()
        {
            if (CharacterID == ulong.MaxValue || BoneIndex < 0)
            {
                return;
            }

            hkgMatrix4CLR boneTransformWorld = m_behaviorClient.getBoneTransformWorld(CharacterID, BoneIndex);
            m_lastTargetPosition = boneTransformWorld.getTranslation();
        }

        /// <summary>
        /// The baseline is the tracked bone of the given character.
        /// </summary>
        protected override void ResetTrackingOffset(ulong relativeCharacterId)
        {
            hkgMatrix4CLR boneTransformWorld = m_behaviorClient.getBoneTransformWorld(relativeCharacterId, BoneIndex);
            m_lastTargetPosition = boneTransformWorld.getTranslation();
        }
    }
}
