/*
 * Links viewport mouse input to the debugger client's pick-and-drag, and keeps one bone selection
 * helper per behavior character. The constructor subscribes to viewport, pick-handler and
 * behavior-client events, and Dispose removes those handlers and disposes every helper. A drag
 * starts on a Shift+mouse-down that hits an object with a non-zero id and records the hit's
 * viewport depth. Each mouse move while the client reports a picked object turns the cursor into a
 * world point at that depth and passes it on. Mouse-up ends the pick.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Havok;
using Havok.Graphics;
using CustomControls;

namespace LanroRen
{
    class hkVdbPickHandler : IDisposable
    {
        hkVdbDisplayHandler m_displayHandler;
        public readonly hkDisplayObjectPickHandler DisplayPickHandler;
        hkViewportControl m_viewportControl;

        /// <summary>
        /// Keyed by the behavior character id, holding at most one helper per character.
        /// </summary>
        public readonly Dictionary<UInt64, hkSelectBonesHelper> BonePickingHelpers;
        hbtVdbClient m_vdbClient;
        hbtBehaviorClient m_behaviorClient;
        /// <summary>
        /// Viewport-space Z of the original hit, reused on every drag so the dragged point keeps
        /// the same depth from the camera.
        /// </summary>
        float m_mousePickDepth;

        public hkVdbPickHandler(hkVdbFrontEnd frontEnd)
        {
            m_vdbClient = frontEnd.VdbClient;

            m_viewportControl = frontEnd.Viewport;
            m_viewportControl.MouseUp += OnMouseUpEndPick;

            m_displayHandler = frontEnd.DisplayHandler;

            DisplayPickHandler = new hkDisplayObjectPickHandler(m_viewportControl, m_displayHandler.DisplayWorld);
            DisplayPickHandler.MouseDown += new hkDisplayObjectPickHandler.PickObjectHandler(OnMouseDownPickObject);
            DisplayPickHandler.MouseMove += new hkDisplayObjectPickHandler.PickObjectHandler(OnMouseMovePickObject);

            BonePickingHelpers = new Dictionary<UInt64, hkSelectBonesHelper>();
            m_behaviorClient = frontEnd.BehaviorClient;
            m_behaviorClient.OnCharacterAdded += new hbtBehaviorClient.CharacterHandler(OnCharacterAdded);
            m_behaviorClient.OnCharacterRemoved += new hbtBehaviorClient.CharacterHandler(OnCharacterRemoved);
        }

        public void Dispose()
        {
            // A freshly constructed delegate still removes the earlier handler, because C#
            // delegates compare equal when they share a target and method.
            DisplayPickHandler.MouseDown -= new hkDisplayObjectPickHandler.PickObjectHandler(OnMouseDownPickObject);
            DisplayPickHandler.MouseMove -= new hkDisplayObjectPickHandler.PickObjectHandler(OnMouseMovePickObject);
            m_viewportControl.MouseUp -= OnMouseUpEndPick;

            m_behaviorClient.OnCharacterAdded -= new hbtBehaviorClient.CharacterHandler(OnCharacterAdded);
            m_behaviorClient.OnCharacterRemoved -= new hbtBehaviorClient.CharacterHandler(OnCharacterRemoved);

            foreach (hkSelectBonesHelper helper in BonePickingHelpers.Values)
            {
                helper.Dispose();
            }
        }

        void OnCharacterAdded(hbtBehaviorClient client, UInt64 characterId, string characterName)
        {
            // A helper is only created when the client can return a state for this id, since its
            // skeleton comes from that state.
            hkbClientCharacterState css = client.getCharacterStateById(characterId);
            if (css != null)
            {
                // A repeated add for a known id is ignored, so the existing helper is kept and no
                // second helper is created.
                if (!BonePickingHelpers.ContainsKey(characterId))
                {
                    hkSelectBonesHelper helper = hkSelectBonesHelper.CreateSelectBonesHelper(DisplayPickHandler, hkBoneSelectionMode.OnClick);
                    helper.Skeleton = css.m_skeleton;

                    BonePickingHelpers.Add(characterId, helper);
                }
            }
        }

        void OnCharacterRemoved(hbtBehaviorClient client, UInt64 characterId, string characterName)
        {
            hkSelectBonesHelper helper;
            if (BonePickingHelpers.TryGetValue(characterId, out helper))
            {
                // The entry is removed before the helper is disposed, so the dictionary never
                // holds a disposed helper.
                BonePickingHelpers.Remove(characterId);
                helper.Dispose();
            }
        }

        void OnMouseDownPickObject(object sender, MouseEventArgs e, hkRayPickResults rayPickResults, hkFrustumPickResults frustumPickResults)
        {
            // A pick starts only while Shift is held and the ray hits something. Plain clicks are
            // left to the bone selection helpers.
            if (rayPickResults != null && (Control.ModifierKeys & Keys.Shift) != 0)
            {
                m_mousePickDepth = rayPickResults.PickPointInViewport.Z;

                // The display object's user pointer is read as the debugger's object id. Zero
                // means the object has no id, so no pick starts.
                UInt64 pickedObjectId = (UInt64) rayPickResults.PickedObject.getUserPointer().ToInt64();
                if (pickedObjectId != 0)
                {
                    m_vdbClient.mousePickStart(pickedObjectId, rayPickResults.PickPointInWorld);
                }
            }
        }

        void OnMouseMovePickObject(object sender, MouseEventArgs e, hkRayPickResults rayPickResults, hkFrustumPickResults frustumPickResults)
        {
            // The client's picked id drives both drag and release, so input is ignored unless a
            // pick is in progress.
            if (m_vdbClient.pickedObjectId != 0)
            {
                hkgVector3CLR screenPoint = new hkgVector3CLR();

                // The using blocks dispose the viewport and camera wrappers as soon as the
                // unprojection is done.
                using (hkgViewportCLR viewport = m_viewportControl.ViewportCLR)
                using (hkgCameraCLR camera = viewport.getCamera())
                {
                    // Window Y grows downward, so it is flipped against the viewport height. For
                    // example, with a height of 600, e.Y of 100 becomes 500.
                    camera.unProject(e.X, viewport.getHeight() - e.Y, m_mousePickDepth, viewport.getWidth(), viewport.getHeight(), ref screenPoint);
                }
                m_vdbClient.mousePickDrag(screenPoint);
            }
        }

        void OnMouseUpEndPick(object sender, MouseEventArgs e)
        {
            if (m_vdbClient.pickedObjectId != 0)
            {
                m_vdbClient.mousePickEnd();
            }
        }
    }
}
