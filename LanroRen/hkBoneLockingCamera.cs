/*
 * Locks the camera to a tracked bone. Before each render it reads the bone's world transform from
 * the behavior client, puts the eye at the bone's origin, and aims at CameraVector carried into
 * world space by the same transform. Mouse movement does not steer it.
 */
using System;
using System.Windows.Forms;

using Havok;
using Havok.Graphics;

namespace LanroRen
{
    public class hkBoneLockingCamera : hkBoneTrackingCamera
    {
        public bool LockCameraToBone { get; set; }
        /// <summary>
        /// Target point in bone space. The constructor sets it to (0, 1, 0), so by default the
        /// camera looks along the bone's local Y axis.
        /// </summary>
        public hkgVector3CLR CameraVector { get; set; }

        protected override string DisplayName { get { return "Bone Locking"; } }

        public hkBoneLockingCamera(hkgVector3CLR upWorldSpace, hbtBehaviorClient behaviorClient)
            : base(upWorldSpace, behaviorClient)
        {
            hkgVector3CLR v = new hkgVector3CLR();
            v.set(0, 1, 0);
            CameraVector = v;
        }

        public override void OnPreRender()
        {
            // While CharacterID equals ulong.MaxValue nothing moves, and the camera keeps its last
            // pose.
            if (CharacterID != ulong.MaxValue)
            {
                hkgMatrix4CLR worldTransform = m_behaviorClient.getBoneTransformWorld(CharacterID, BoneIndex);
                MoveCamera(worldTransform, 1.0f);
            }
        }

        public override void OnPostRender()
        {
        }

        public override void OnMouseMove(System.Object sender, MouseEventArgs e)
        {
            // Do nothing
        }

        public void MoveCamera(hkgMatrix4CLR transform, float extentScale)
        {
            // The camera sits at the bone and looks along the bone-space camera vector.
            hkgVector3CLR cameraCenter = new hkgVector3CLR();
            cameraCenter.setZero();
            cameraCenter.transform(transform);

            hkgVector3CLR cameraTarget = CameraVector;
            cameraTarget.transform(transform);
            setFrom(cameraCenter);
            setTo(cameraTarget);
            setUp(UpWorldSpace);
            // Runs after from, to and up are set, so the view is built from the new pose.
            computeModelView(false);
        }
    }
}
