/*
 * Keeps a per-joint world transform array for each visible character in that character's
 * bone-picking helper, so that the skeleton can be drawn. The base class is bound to the helper's
 * DisplaySkeleton property. Initialize subscribes to the behavior client's character-stepped event
 * and DisposeManaged removes that subscription, so the two calls must be paired. On each step the
 * handler copies one transform per joint. Any exception turns DisplaySkeleton off for that
 * character.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Havok;
using Utilities;
using CustomControls;

namespace LanroRen
{
    /// <summary>
    /// This plugin allows the display of the rig skeleton of the selected character
    /// </summary>
    public class hkVdbDisplaySkeletonPlugin : hkVdbBonePluginBase
    {
        public static string StaticTitle { get { return "Show Skeleton"; } }
        public static string StaticName { get { return "Managed Show Skeleton"; } }

        public override string Title { get { return StaticTitle; } }
        public override string Name { get { return StaticName; } }

        /// <summary>
        /// A null list makes the handler's menu builder skip the dependency check, so this item is
        /// enabled whenever the plugin is registered.
        /// </summary>
        public override List<string> Dependencies { get { return null; } }

        public hkVdbDisplaySkeletonPlugin()
            : base(typeof(hkSelectBonesHelper).GetProperty("DisplaySkeleton"))
        {
        }

        protected override void Initialize()
        {
            m_frontEnd.BehaviorClient.OnCharacterStepped += OnCharacterStepped;
        }

        protected override void DisposeManaged()
        {
            m_frontEnd.BehaviorClient.OnCharacterStepped -= OnCharacterStepped;
        }

        private void OnCharacterStepped(global::Havok.hbtBehaviorClient client, ulong characterId, float deltaTime)
        {
            hkSelectBonesHelper helper;
            // Characters without a bone-picking helper are ignored, and so are steps that arrive
            // after the front end or its pick handler is gone.
            if (m_frontEnd != null &&
                m_frontEnd.PickHandler != null &&
                m_frontEnd.PickHandler.BonePickingHelpers.TryGetValue(characterId, out helper))
            {
                try
                {
                    hkbClientCharacterState cs = client.getCharacterStateById(characterId);
                    if (cs.m_visible && this.Enabled)
                    {
                        // The array is reallocated only when the joint count changes, for example
                        // from 52 joints to 60. On every other step the same array is overwritten
                        // in place.
                        if (helper.CurrentPose == null || helper.CurrentPose.Length != cs.m_poseModelSpace.Count)
                        {
                            helper.CurrentPose = new Havok.Graphics.hkgMatrix4CLR[cs.m_poseModelSpace.Count];
                        }

                        // get current transforms
                        for (UInt16 iJoint = 0; iJoint < cs.m_poseModelSpace.Count; ++iJoint)
                        {
                            helper.CurrentPose[iJoint] = client.getBoneTransformWorld(characterId, iJoint);
                        }
                    }
                }
                catch (Exception)
                {
                    // A failure while reading the state or the transforms switches the skeleton
                    // off for this character. The loop does not retry on the next step.
                    helper.DisplaySkeleton = false;
                }
            }
        }
    }
}
