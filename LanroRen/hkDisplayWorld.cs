/*
 * Wraps a Havok display world bound to one display context, adding size-based shadow filtering, a
 * default light setup, user-rendered objects and queued debug drawing. AddDisplayObject strips
 * shadow casting from objects whose bounding-box diagonal falls outside the configured size range.
 * User render objects get callbacks when added or removed and hooks before and after each world
 * draw. Render saves context state, runs the pre-render hooks, restores the state, aims the lights
 * along the camera view, fits a shadow camera around the camera target, draws the world, then runs
 * the post-render hooks. Debug lines and text queue up until RenderDebugData draws and clears
 * them, and DoPick turns screen coordinates into ray or frustum pick results.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Linq;
using Havok.Graphics;

namespace LanroRen
{
    public class hkDisplayWorld : IDisposable
    {
        protected hkgDisplayWorldCLR m_displayWorld;
        private hkgDisplayContextCLR m_displayContext;
        /// <summary>
        /// SetupDefaultLighting creates both lights, but only m_flashlight is added to the light
        /// manager. m_shadowLight serves as the source of the shadow frustum camera in Render.
        /// </summary>
        protected hkgLightCLR m_flashlight;
        protected hkgLightCLR m_shadowLight;

        public hkgDisplayContextCLR Context { get { return m_displayContext; } }
        public float ShadowBounds { get { return m_shadowBounds; } set { m_shadowBounds = value; } }
        public float MinObjectSizeForShadows { get { return m_minObjectSizeForShadows; } set { m_minObjectSizeForShadows = value; } }
        public float MaxObjectSizeForShadows { get { return m_maxObjectSizeForShadows; } set { m_maxObjectSizeForShadows = value; } }
        public bool EnableShadows { get { return m_enableShadows; } set { m_enableShadows = value; } }
        public bool EnableFlashLight { get { return m_enableFlashLight; } set { m_enableFlashLight = value; } }
        public bool EnableShadowLight { get { return m_enableShadowLight; } set { m_enableShadowLight = value; } }
        /// <summary>
        /// The getter returns only the X component of the scene ambient. The setter writes one
        /// value into all three components, so a value set here reads back unchanged. The light
        /// manager handle is disposed after each access.
        /// </summary>
        public float AmbientLevel 
        {
            get
            {
                hkgLightManagerCLR lightManager = m_displayWorld.getLightManager();
                hkgVector3CLR amb = lightManager.getSceneAmbient();
                lightManager.Dispose();
                return amb.X;
            }
            set
            {
                hkgLightManagerCLR lightManager = m_displayWorld.getLightManager();
                hkgVector3CLR amb = new hkgVector3CLR();
                amb.set(value, value, value);
                lightManager.setSceneAmbient(amb);
                lightManager.Dispose();
            }
        }
        
        /// <summary>
        /// Half the edge length of the cube that Render fits the shadow camera around.
        /// </summary>
        protected float m_shadowBounds = 30;
        /// <summary>
        /// Compared against the length of an object's bounding-box diagonal in AddDisplayObject,
        /// not against any single axis.
        /// </summary>
        protected float m_minObjectSizeForShadows = 0.25f;
        protected float m_maxObjectSizeForShadows = 20.0f;
        protected bool m_enableShadows = true;
        protected bool m_enableFlashLight = true;
        protected bool m_enableShadowLight = true;

        /// <summary>
        /// The list order is the order in which the pre-render and post-render hooks run each
        /// frame.
        /// </summary>
        protected List<hkUserRenderDisplayObject> m_userRenderDisplayObjects = new List<hkUserRenderDisplayObject>();

        /// <summary>
        /// Both queues are emptied by every RenderDebugData call, so a line or string shows for one
        /// frame only and must be queued again each frame.
        /// </summary>
        protected List<hkDebugLineInfo> m_debugDisplayLines = new List<hkDebugLineInfo>();
        protected List<hkDebugStringInfo> m_debugDisplayStrings = new List<hkDebugStringInfo>();

        //
        // Public Functions
        //

        public hkDisplayWorld(hkgDisplayContextCLR context)
        {
            m_displayWorld = new hkgDisplayWorldCLR(context, true);
            m_displayContext = context;

            m_displayWorld.sortByMaterial(true);
            m_displayWorld.setAlphaDepthSortEnabled(false);

            // The window handle is needed only to set the shadow map size and is disposed right
            // away.
            hkgWindowCLR window = context.getOwner();
            window.setShadowMapSize(1024);
            window.Dispose();
        }
        public void Dispose()
        {
            // Removes and disposes every display object in the world, including ones added by
            // callers, so none of them may be used after Dispose.
            RemoveAllDisplayObjects();
            if (m_flashlight != null)
            {
                m_flashlight.Dispose();
                m_flashlight = null;
            }
            if (m_shadowLight != null)
            {
                m_shadowLight.Dispose();
                m_shadowLight = null;
            }


            m_displayWorld.Dispose();
        }

        public void DisableLighting()
        {
            using (var lightManager = m_displayWorld.getLightManager())
            {
                // Always removes index 0 until no light is left.
                while (lightManager.getNumLights() > 0)
                {
                    hkgLightCLR light = lightManager.removeLight(0);
                    if (light != null) light.Dispose();
                }
            }

            // Nulling the fields makes Render's null checks skip the light-direction updates until
            // SetupDefaultLighting runs again.
            if (m_flashlight != null)
            {
                m_flashlight.Dispose();
                m_flashlight = null;
            }

            if (m_shadowLight != null)
            {
                m_shadowLight.Dispose();
                m_shadowLight = null;
            }
        }

        public void SetupDefaultLighting(float distanceFromOrigin, hkgVector3CLR up, hkgVector3CLR front, float ambientLevel)
        {
            // Clears all existing lights first, so repeated calls replace the setup instead of
            // stacking lights.
            DisableLighting();

            hkgLightManagerCLR lightManager = m_displayWorld.getLightManager();

            m_flashlight = new hkgLightCLR();
            m_shadowLight = new hkgLightCLR();

            m_flashlight.setType(hkgLightCLR.LightType.HKG_LIGHT_TYPE_DIRECTIONAL);
            m_shadowLight.setType(hkgLightCLR.LightType.HKG_LIGHT_TYPE_DIRECTIONAL);

            hkgVector3CLR pos = new hkgVector3CLR();
            pos.set(0, 3, 10);
            m_flashlight.setPosition(pos);
            m_shadowLight.setPosition(pos);

            hkgVector3CLR dir = new hkgVector3CLR();
            // After normalizing, this is about (0, -0.707, -0.707). Render overwrites it each
            // frame while either light flag is on.
            dir.set(0, -1, -1);
            dir.normalize();
            m_flashlight.setDirection(dir);
            m_shadowLight.setDirection(dir);

            hkgVector3CLR clr = new hkgVector3CLR();
            clr.set(1, 1, 1);
            m_flashlight.setDiffuse(clr);
            m_shadowLight.setDiffuse(clr);
            m_flashlight.setSpecular(clr);
            m_shadowLight.setSpecular(clr);

            m_flashlight.setDesiredEnabledState(true);
            // The shadow light stays disabled and is never added below. It only supplies the
            // direction for the shadow camera.
            m_shadowLight.setDesiredEnabledState(false);

            lightManager.addLight(m_flashlight);

            hkgVector3CLR amb = new hkgVector3CLR();
            amb.set(ambientLevel, ambientLevel, ambientLevel);
            lightManager.setSceneAmbient(amb);

            hkgVector3CLR pt = new hkgVector3CLR();
            pt.setZero();

            // Computes the active light set for the origin. Render builds the shadow camera only
            // when this set is non-empty.
            lightManager.computeActiveSet(pt);

            lightManager.Dispose();
        }


        public void AddDisplayObject(hkgDisplayObjectCLR obj)
        {
            hkgVector3CLR minAABB = new hkgVector3CLR();
            hkgVector3CLR maxAABB = new hkgVector3CLR();

            obj.computeAABB();
            obj.getAABB(ref minAABB, ref maxAABB);

            hkgVector3CLR size = new hkgVector3CLR();
            size.setSub(maxAABB, minAABB);

            // Squared lengths are compared against squared limits, which avoids a square root.
            // With the defaults, a 0.1 by 0.1 by 0.1 box gives 0.03 < 0.0625 and loses shadows,
            // while a 20-unit box gives 400, which is not above 400, so it keeps them.
            float sizeSq = size.lenSqrd();

            // if object is too big or too small, just disable shadows on it - it probably wont look good
            if (sizeSq < m_minObjectSizeForShadows * m_minObjectSizeForShadows || sizeSq > m_maxObjectSizeForShadows * m_maxObjectSizeForShadows)
            {
                // Clears only the cast-shadows bit and keeps every other status flag.
                obj.setStatusFlags(obj.getStatusFlags() & ~hkgDisplayObjectCLR.ObjectStatus.HKG_DISPLAY_CAST_SHADOWS);
            }

            m_displayWorld.addDisplayObject(obj);
        }
        public void AddUserRenderDisplayObject(hkUserRenderDisplayObject obj)
        {
            // There is no duplicate check, so adding the same object twice makes its hooks run
            // twice per frame.
            m_userRenderDisplayObjects.Add(obj);
            obj.OnAddedToDisplayWorld(this);
        }
        public hkgDisplayObjectCLR GetDisplayObject(int i)
        {
            return m_displayWorld.getDisplayObject(i);
        }

        public void RemoveDisplayObject(hkgDisplayObjectCLR obj)
        {
            // Disposes the handle returned by the world, not the caller's reference. hkGrid still
            // disposes its own mesh after calling this.
            m_displayWorld.removeDisplayObject(obj).Dispose();
        }
        public void RemoveUserRenderDisplayObject(hkUserRenderDisplayObject obj)
        {
            m_userRenderDisplayObjects.Remove(obj);
            // The removal callback runs even when the object was not in the list.
            obj.OnRemovedFromDisplayWorld(this);
        }
        public void RemoveAllDisplayObjects()
        {
            // Iterates a copy because RemoveUserRenderDisplayObject changes the list, and changing
            // a List during foreach throws. Objects such as hkGrid take their own meshes out of
            // the world in that callback, before the loop below.
            var arr = m_userRenderDisplayObjects.ToArray();
            foreach (var robj in arr)
                RemoveUserRenderDisplayObject(robj);
            m_userRenderDisplayObjects.Clear();

            // Removes from the highest index down, so each removal leaves the indices still to be
            // visited unchanged.
            for (int i = m_displayWorld.getNumDisplayObjects() - 1; i >= 0; i--)
            {
                m_displayWorld.removeDisplayObject(i).Dispose();
            }
        }

        public bool IsInWorld(hkgDisplayObjectCLR obj)
        {
            if (m_displayWorld.findDisplayObject(obj) != -1) return true;
            return false;
        }

        public int GetNumDisplayObjects()
        {
            return m_displayWorld.getNumDisplayObjects();
        }

        public T[] FindUserRenderDisplayObjects<T>() where T : hkUserRenderDisplayObject
        {
            List<T> array = new List<T>();
            foreach (var obj in m_userRenderDisplayObjects)
            {
                // Requires an exact runtime type match, so subclasses of T are not returned.
                if (obj.GetType() == typeof(T))
                    array.Add(obj as T);
            }

            return array.ToArray();
        }

        public void SetDisplayObjectTransparency(hkgDisplayObjectCLR obj, float alpha)
        {
            // One vector is reused for every material. getDiffuseColor overwrites it each time, so
            // only the alpha is replaced and each material keeps its own RGB.
            hkgVector4CLR diffuseColor = new hkgVector4CLR();
            for (int i = 0; i < obj.getNumGeometry(); i++)
            {
                hkgGeometryCLR geom = obj.getGeometry(i);
                for (int k = 0; k < geom.getNumMaterialFaceSets(); k++)
                {
                    hkgMaterialFaceSetCLR materialFaceSet = geom.getMaterialFaceSet(k);
                    hkgMaterialCLR material = materialFaceSet.getMaterial();
                    if (material != null)
                    {
                        material.getDiffuseColor(ref diffuseColor);
                        diffuseColor.W = alpha;
                        material.setDiffuseColor(diffuseColor);
                        material.Dispose();
                    }
                    materialFaceSet.Dispose();
                }
                // The alpha sets are recomputed per geometry after all of its materials change,
                // and transparency is recomputed once for the whole object.
                geom.recomputeAlphaSets();
                geom.Dispose();
            }
            obj.computeTransparency();

            // if this object is already a part of the world, remove it and put it back in so that it is properly sorted
            if (m_displayWorld.findDisplayObject(obj) != -1)
            {
                hkgDisplayObjectCLR displayObject = m_displayWorld.removeDisplayObject(obj);
                if (displayObject != null)
                {
                    displayObject.Dispose();
                }
                m_displayWorld.addDisplayObject(obj);
            }
        }
        public void SetDisplayObjectColor(hkgDisplayObjectCLR obj, Color color)
        {
            hkgVector4CLR tempColor = new hkgVector4CLR();
            tempColor.fromColor(color);
            // The world is passed along with the color, so the change is applied in this world's
            // context.
            obj.setColor(m_displayWorld, tempColor);
        }

        public void Render(hkgDisplayContextCLR context, hkgFontCLR font)
        {
            if (m_displayWorld != null)
            {
                // The state is captured before the pre-render hooks, so whatever they change can
                // be undone before the world is drawn.
                hkgDisplayContextCLR.EnabledState enabledState = context.getEnabledState();
                hkgDisplayContextCLR.CullFaceMode cullFaceMode = context.getCullfaceMode();
                hkgDisplayContextCLR.BlendMode blendMode = context.getBlendMode();

                hkgVector4CLR color = new hkgVector4CLR();
                color.setOne();
                // Hooks start with a plain white material current. The same material is made
                // current again after the world render, then disposed.
                hkgMaterialCLR material = new hkgMaterialCLR();
                material.setDiffuseColor(color);
                context.setCurrentMaterial(material, null);

                foreach (var obj in m_userRenderDisplayObjects)
                {
                    obj.PreWorldRender(context);
                }

                context.matchState(enabledState, cullFaceMode, blendMode);

                if (m_enableFlashLight || m_enableShadowLight)
                {
                    using (hkgViewportCLR displayViewport = context.getCurrentViewport())
                    {
                        using (hkgCameraCLR camera = displayViewport.getCamera())
                        {
                            hkgVector3CLR temp = new hkgVector3CLR();
                            camera.getUp(ref temp);
                            hkgVector3CLR up = new hkgVector3CLR();
                            // The light direction is the view direction plus -0.1 times up and
                            // -0.1 times right. For dir (0,0,-1), up (0,1,0) and right (1,0,0) it
                            // becomes (-0.1,-0.1,-1). The result is not normalized, and only the
                            // directions change, never the positions.
                            up.setMult(temp, -0.1f);
                            camera.getRight(ref temp);
                            hkgVector3CLR right = new hkgVector3CLR();
                            right.setMult(temp, -0.1f);
                            camera.getDir(ref temp);

                            hkgVector3CLR direction = new hkgVector3CLR();
                            direction.setAdd(temp, up);
                            direction.setAdd(direction, right);

                            if (m_enableShadowLight && m_shadowLight != null)
                            {
                                m_shadowLight.setDirection(direction);
                            }
                            if (m_enableFlashLight && m_flashlight != null)
                            {
                                m_flashlight.setDirection(direction);
                            }
                        }
                    }
                }

                if (m_enableShadows)
                {
                    using (hkgViewportCLR viewport = context.getCurrentViewport())
                    {
                        using (hkgCameraCLR camera = viewport.getCamera())
                        {
                            using (var lightManager = m_displayWorld.getLightManager())
                            {
                                using (hkgWindowCLR wnd = context.getOwner())
                                {
                                    using (hkgAabbCLR bounds = new hkgAabbCLR())
                                    {
                                        hkgVector3CLR max = new hkgVector3CLR();
                                        // Builds a cube of half-size m_shadowBounds around the
                                        // camera target. With the default 30 it is 60 units on
                                        // each side.
                                        max.set(m_shadowBounds, m_shadowBounds, m_shadowBounds);
                                        max.add(camera.getTo());
                                        hkgVector3CLR min = new hkgVector3CLR();
                                        min.set(-m_shadowBounds, -m_shadowBounds, -m_shadowBounds);
                                        min.add(camera.getTo());

                                        bounds.addPoint(max);
                                        bounds.addPoint(min);

                                        // The shadow map mode is set only when the light manager
                                        // has an active light and both box corners pass isOk.
                                        // Otherwise the window keeps its earlier shadow setup.
                                        if (lightManager.getActiveSetSize() > 0)
                                        {
                                            hkgVector3CLR minBounds = bounds.getMin();
                                            hkgVector3CLR maxBounds = bounds.getMax();

                                            if (minBounds.isOk() && maxBounds.isOk())
                                            {
                                                // The camera is built from m_shadowLight, which gets
                                                // the same direction as the flashlight whenever both
                                                // flags are on. It is disposed once the window has
                                                // been given it.
                                                using (hkgCameraCLR shadowCamera = hkgCameraCLR.createFixedShadowFrustumCamera(m_shadowLight, bounds, true, 0.0f, 0.0f))
                                                {
                                                    wnd.setShadowMapMode(hkgWindowCLR.ShadowMapMode.HKG_SHADOWMAP_GLOBAL, shadowCamera);
                                                }
                                            }
                                        }

                                    }
                                }
                            }
                        }
                    }
                }

                // The shadow flag passed here decides whether the world draw uses the shadow map
                // set up above.
                m_displayWorld.render(context, false, m_enableShadows, false);

                context.setCurrentMaterial(material, null);
                material.Dispose();

                foreach (var obj in m_userRenderDisplayObjects)
                {
                    // Post-render hooks run after the white material is restored, so they start
                    // from the same material as the pre-render hooks.
                    obj.PostWorldRender(context);
                }
            }
        }

        public void RenderDebugData(hkgDisplayContextCLR context, hkgFontCLR font)
        {
            // The context stays locked for the whole pass. All lines go in one immediate lines
            // group, and strings are drawn only after that group ends.
            context.lockContext();
            context.beginGroup(hkgDisplayContextCLR.ImmGroup.HKG_IMM_LINES);

            foreach (var line in m_debugDisplayLines)
            {
                hkRenderPrimitiveUtils.RenderLine(context, line.Start, line.End, line.Color);
            }
            // Queues are cleared right after drawing, so each queued item is drawn exactly once.
            m_debugDisplayLines.Clear();
            context.endGroup(false);

            foreach (var str in m_debugDisplayStrings)
            {
                hkRenderPrimitiveUtils.RenderString(context, font, str.Position, str.Color, str.Text);
            }
            m_debugDisplayStrings.Clear();

            context.unlockContext();
        }

        public void RenderDebugLine(hkgVector3CLR start, hkgVector3CLR end, Color color)
        {
            // Only queues the line; nothing is drawn until the next RenderDebugData.
            hkDebugLineInfo line = new hkDebugLineInfo();
            line.Start = start;
            line.End = end;
            line.Color.fromColor(color);
            m_debugDisplayLines.Add(line);
        }

        public void RenderDebugText(string text, hkgVector3CLR position, Color color)
        {
            hkDebugStringInfo str = new hkDebugStringInfo();
            str.Text = text;
            str.Position = position;
            str.Color.fromColor(color);
            m_debugDisplayStrings.Add(str);
        }

        public hkRayPickResults DoPick(hkgViewportCLR viewport, int mouseX, int mouseY)
        {
            var pickData = new hkgViewportPickDataCLR();
            try
            {
                // The Y coordinate is flipped from window space, where Y grows downward. With a
                // height of 600, mouseY 100 becomes 500. On a hit, pickData passes to the result
                // object and is not disposed here.
                if (viewport.pick(mouseX, viewport.getHeight() - mouseY, m_displayWorld, pickData) &&
                    pickData.getNumTrianglesHit() > 0)
                {
                    return new hkRayPickResults(pickData, m_displayWorld, viewport);
                }
            }
            catch { }

            // Reached on a miss, on a pick with no triangles, or when the pick throws, which is
            // caught. In each case pickData is released and null is returned.
            pickData.Dispose();
            return null;
        }

        public hkFrustumPickResults DoPick(hkgViewportCLR viewport, int mouseX, int mouseY, int dx, int dy)
        {
            var pickData = new hkgViewportPickDataCLR();
            try
            {
                // dy is negated to match the flipped Y axis applied to mouseY.
                if (viewport.pick(mouseX, viewport.getHeight() - mouseY, dx, -dy, m_displayWorld, pickData) &&
                    pickData.getNumTrianglesHit() > 0)
                {
                    return new hkFrustumPickResults(pickData, m_displayWorld);
                }
            }
            catch { }

            pickData.Dispose();
            return null;
        }
    }
}
