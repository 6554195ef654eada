using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Havok;
using Havok.Graphics;
using LanroRen;

namespace CustomControls
{
    /// <summary>
    /// How a bone helper's selection changes.
    /// </summary>
    public enum hkBoneSelectionMode
    {
        /// <summary>
        /// A plain click near a drawn bone selects it, or deselects it if it was selected.
        /// </summary>
        OnClick
    }

    /// <summary>
    /// Draws a character's skeleton in the pick handler's viewport from CurrentPose (the bones'
    /// world transforms by bone index), as the Display switches ask: the bones (selected ones in
    /// orange), the root bone's frame, every bone's frame, and all bone names or the selected ones.
    /// While the skeleton is drawn, a click picks the bone nearest to it.
    /// </summary>
    public class hkSelectBonesHelper : IDisposable
    {
        private const float k_pickRadiusInPixels = 8.0f;
        private const float k_frameSize = 0.1f;
        private const float k_rootFrameSize = 0.3f;

        private hkDisplayObjectPickHandler m_pickHandler;
        private List<int> m_selectedBones = new List<int>();

        public hkaSkeleton Skeleton { get; set; }
        public hkgMatrix4CLR[] CurrentPose { get; set; }
        public bool DisplaySkeleton { get; set; }
        public bool DisplayRootBone { get; set; }
        public bool DisplayBoneNames { get; set; }
        public bool DisplaySelectedBoneNames { get; set; }
        public bool DisplayBoneReferenceFrames { get; set; }

        public static hkSelectBonesHelper CreateSelectBonesHelper(hkDisplayObjectPickHandler pickHandler, hkBoneSelectionMode selectionMode)
        {
            return new hkSelectBonesHelper(pickHandler);
        }

        private hkSelectBonesHelper(hkDisplayObjectPickHandler pickHandler)
        {
            m_pickHandler = pickHandler;
            m_pickHandler.Viewport.PostDisplayObjectsRender += OnPostDisplayObjectsRender;
            m_pickHandler.ObjectClicked += OnObjectClicked;
        }

        public void Dispose()
        {
            m_pickHandler.Viewport.PostDisplayObjectsRender -= OnPostDisplayObjectsRender;
            m_pickHandler.ObjectClicked -= OnObjectClicked;
        }

        /// <summary>
        /// The bones that both the skeleton and the pose have.
        /// </summary>
        private int NumBones
        {
            get { return (Skeleton == null || CurrentPose == null) ? 0 : Math.Min(Skeleton.m_bones.Count, CurrentPose.Length); }
        }

        private void OnPostDisplayObjectsRender(object sender, hkgDisplayContextCLR context, hkgFontCLR font)
        {
            short[] parents = NumBones > 0 ? Skeleton.m_parentIndices.GetArray() : null;
            hkDisplayContextUtil.PushState(context);
            context.setLightingState(false);
            context.setDepthReadState(false);

            context.beginGroup(hkgDisplayContextCLR.ImmGroup.TRIANGLE_LIST);
            for (int bone = 0; DisplaySkeleton && bone < NumBones; bone++)
            {
                if (parents[bone] >= 0)
                {
                    hkRenderPrimitiveUtils.RenderBone(context, CurrentPose[parents[bone]].getTranslation(), CurrentPose[bone].getTranslation(),
                        ToVector4(m_selectedBones.Contains(bone) ? Color.Orange : Color.White));
                }
            }
            context.endGroup(false);

            context.beginGroup(hkgDisplayContextCLR.ImmGroup.HKG_IMM_LINES);
            for (int bone = 0; bone < NumBones; bone++)
            {
                if (DisplayRootBone && parents[bone] < 0)
                {
                    hkRenderPrimitiveUtils.RenderFrame(context, CurrentPose[bone], k_rootFrameSize);
                }
                else if (DisplayBoneReferenceFrames)
                {
                    hkRenderPrimitiveUtils.RenderFrame(context, CurrentPose[bone], k_frameSize);
                }
            }
            context.endGroup(false);

            for (int bone = 0; bone < NumBones; bone++)
            {
                if (DisplayBoneNames || (DisplaySelectedBoneNames && m_selectedBones.Contains(bone)))
                {
                    hkRenderPrimitiveUtils.RenderString(context, font, CurrentPose[bone].getTranslation(), ToVector4(Color.White), Skeleton.m_bones[bone].m_name);
                }
            }
            hkDisplayContextUtil.PopState(context);
        }

        /// <summary>
        /// Clicks with Shift or Ctrl belong to the other pick handlers (dragging objects, AI goals).
        /// </summary>
        private void OnObjectClicked(object sender, MouseEventArgs e, hkRayPickResults rayPickResults, hkFrustumPickResults frustumPickResults)
        {
            if (!DisplaySkeleton || (Control.ModifierKeys & (Keys.Shift | Keys.Control)) != 0)
            {
                return;
            }

            int pickedBone = -1;
            float pickedDistance = k_pickRadiusInPixels;
            using (hkgViewportCLR viewport = m_pickHandler.Viewport.ViewportCLR)
            using (hkgCameraCLR camera = viewport.getCamera())
            {
                for (int bone = 0; bone < NumBones; bone++)
                {
                    hkgVector3CLR position = CurrentPose[bone].getTranslation();
                    hkgVector3CLR screen = new hkgVector3CLR();
                    camera.project(position.X, position.Y, position.Z, viewport.getWidth(), viewport.getHeight(), ref screen);
                    // The projection counts y from the bottom, the mouse from the top; a Z above 1
                    // is behind the camera or past the far plane.
                    float distance = (float)Math.Sqrt(Math.Pow(screen.X - e.X, 2) + Math.Pow(screen.Y - (viewport.getHeight() - e.Y), 2));
                    if (screen.Z <= 1.0f && distance <= pickedDistance)
                    {
                        pickedBone = bone;
                        pickedDistance = distance;
                    }
                }
            }

            if (pickedBone != -1 && !m_selectedBones.Remove(pickedBone))
            {
                m_selectedBones.Add(pickedBone);
            }
        }

        private static hkgVector4CLR ToVector4(Color color)
        {
            hkgVector4CLR vector = new hkgVector4CLR();
            vector.fromColor(color);
            return vector;
        }
    }
}
