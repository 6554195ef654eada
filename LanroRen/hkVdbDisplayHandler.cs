/*
 * Keeps a display world in step with geometry events from the vdb client, and draws immediate-mode
 * bones, lines and 3D text around the viewport's display-object pass. Meshes are tracked by id in
 * m_idToMeshMap. Ids announced only by a hash are held in m_idToStateChangeInfoMap, which queues
 * visibility, transform, color, transparency and pickable changes until the finalized geometry
 * arrives and the changes are replayed onto it. During a reconnect for recording, the add, remove,
 * show, hide and hash handlers are swapped for ones that buffer geometry and visibility. On exit
 * the current meshes are hidden and discarded, and the buffered set is added with its visibility.
 * Dispose detaches every handler, including the reconnect ones, and frees all meshes.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Havok;
using Havok.Graphics;
using System.Collections.Generic;

namespace LanroRen
{
    /// <summary>
    /// Holds world objects (ex. ragdolls) and immediate mode objects to be rendered.
    /// </summary>
    public class hkVdbDisplayHandler : IDisposable
    {
        #region Member Variables
        //////////////////////////

        private hkVdbFrontEnd m_vdbFrontEnd;
        /// <summary>
        /// Built on the viewport's display context; a mesh is visible exactly while it is in this
        /// world, so show and hide add and remove it here.
        /// </summary>
        private hkDisplayWorld m_displayWorld;
        public hkDisplayWorld DisplayWorld { get { return m_displayWorld; } }

        // Mesh data and mappings.
        private Dictionary<ulong, hkgDisplayObjectCLR> m_idToMeshMap = new Dictionary<ulong, hkgDisplayObjectCLR>();
        /// <summary>
        /// Holds only ids that have a hash but no mesh yet; DisplayObjectAdded and
        /// DisplayObjectRemoved both drop the entry for their id.
        /// </summary>
        private Dictionary<ulong, StateChangeInfo> m_idToStateChangeInfoMap = new Dictionary<ulong, StateChangeInfo>();

        // 3D Text.
        private hkDebugStringInfo[] m_debugStringsFromVdbConnectionLastFrame = new hkDebugStringInfo[0]; // (passed on properly to the past the frame terminator flag)
        /// <summary>
        /// Filled by Draw3dText since the last ClearImmediateModeData; rendering reads the
        /// last-frame array, so text shows up after the next clear.
        /// </summary>
        private List<hkDebugStringInfo> m_debugStringsFromVdbConnectionThisFrame = new List<hkDebugStringInfo>();

        // Handle postponing added display objects during reconnect for recording.
        private Dictionary<ulong, hkgDisplayObjectCLR> m_dispayObjectsToAddAfterMovieReset = new Dictionary<ulong, hkgDisplayObjectCLR>();
        /// <summary>
        /// One entry per id in the postponed-add map; each starts true when the geometry is
        /// buffered and is updated by show and hide during the reconnect.
        /// </summary>
        private Dictionary<ulong, bool> m_displayObjectVisibleStateAfterMovieReset = new Dictionary<ulong, bool>();

        #endregion
        #region Constructor and Destructor
        ////////////////////////////////////

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="owner"></param>
        public hkVdbDisplayHandler( hkVdbFrontEnd owner )
        {
            m_vdbFrontEnd = owner;

            m_displayWorld = new hkDisplayWorld(owner.Viewport.DisplayContext);
            hkgVector3CLR lightPosition = new hkgVector3CLR();
            lightPosition.set(0, 0, 1.0f);
            hkgVector3CLR cameraUp = new hkgVector3CLR();
            cameraUp.set(0.0f, 1.0f, 0);
            m_displayWorld.SetupDefaultLighting(10.0f, lightPosition, cameraUp, 0.0f);

            // Register to relevant events.
            m_vdbFrontEnd.VdbClient.OnGeometryHashAdded += new hbtVdbClient.GeometryHashAddedHandler(DisplayObjectHashAdded);
            m_vdbFrontEnd.VdbClient.OnGeometryHashFinalized += new hbtVdbClient.GeometryHashFinalizedHandler(DisplayObjectHashFinalized);
            m_vdbFrontEnd.VdbClient.OnGeometryAdded += new hbtVdbClient.GeometryAddedHandler(DisplayObjectAdded);
            m_vdbFrontEnd.VdbClient.OnGeometryRemoved += new hbtVdbClient.GeometryHandler(DisplayObjectRemoved);
            m_vdbFrontEnd.VdbClient.OnGeometryChangedTransform += new hbtVdbClient.GeometryTransformChangedHandler(DisplayObjectChangedTransform);
            m_vdbFrontEnd.VdbClient.OnGeometryChangedColor += new hbtVdbClient.GeometryColorChangedHandler(DisplayObjectChangedColor);
            m_vdbFrontEnd.VdbClient.OnGeometryChangedTransparency += new hbtVdbClient.GeometryTransparencyChangedHandler(DisplayObjectChangedTransparency);
            m_vdbFrontEnd.VdbClient.OnGeometryShown += new hbtVdbClient.GeometryHandler(DisplayObjectShown);
            m_vdbFrontEnd.VdbClient.OnGeometryHidden += new hbtVdbClient.GeometryHandler(DisplayObjectHidden);
            m_vdbFrontEnd.VdbClient.OnGeometryAllHidden += new hbtVdbClient.RemoveAllGeometryHandler(DisplayObjectsAllHidden);
            m_vdbFrontEnd.VdbClient.OnGeometrySetPickable += new hbtVdbClient.GeometrySetPickableHandler(DisplayObjectSetPickable);
            m_vdbFrontEnd.VdbClient.OnDrawText3D += new hbtVdbClient.DrawTextHandler(Draw3dText);
            m_vdbFrontEnd.VdbClient.EnterReconnectForRecordingPhase += new hbtVdbClient.EventHandler(OnEnterReconnectForRecordingPhase);
            m_vdbFrontEnd.VdbClient.ExitReconnectForRecordingPhase += new hbtVdbClient.EventHandler(OnExitReconnectForRecordingPhase);

            // Bones are drawn before the display objects, and lines and text after them.
            m_vdbFrontEnd.Viewport.PreDisplayObjectsRender += new hkViewportControl.RenderHandler(OnPreDisplayObjectsRender);
            m_vdbFrontEnd.Viewport.PostDisplayObjectsRender += new hkViewportControl.RenderHandler(OnPostDisplayObjectsRender);
        }

        /// <summary>
        /// Destructor
        /// </summary>
        public void Dispose()
        {
            // Each removal uses a new delegate for the same method on this instance, which matches
            // the one added in the constructor or by the reconnect switch.
            m_vdbFrontEnd.VdbClient.OnGeometryHashAdded -= new hbtVdbClient.GeometryHashAddedHandler(DisplayObjectHashAdded);
            m_vdbFrontEnd.VdbClient.OnGeometryHashFinalized -= new hbtVdbClient.GeometryHashFinalizedHandler(DisplayObjectHashFinalized);
            m_vdbFrontEnd.VdbClient.OnGeometryAdded -= new hbtVdbClient.GeometryAddedHandler(DisplayObjectAdded);
            m_vdbFrontEnd.VdbClient.OnGeometryRemoved -= new hbtVdbClient.GeometryHandler(DisplayObjectRemoved);
            m_vdbFrontEnd.VdbClient.OnGeometryChangedTransform -= new hbtVdbClient.GeometryTransformChangedHandler(DisplayObjectChangedTransform);
            m_vdbFrontEnd.VdbClient.OnGeometryChangedColor -= new hbtVdbClient.GeometryColorChangedHandler(DisplayObjectChangedColor);
            m_vdbFrontEnd.VdbClient.OnGeometryChangedTransparency -= new hbtVdbClient.GeometryTransparencyChangedHandler(DisplayObjectChangedTransparency);
            m_vdbFrontEnd.VdbClient.OnGeometryShown -= new hbtVdbClient.GeometryHandler(DisplayObjectShown);
            m_vdbFrontEnd.VdbClient.OnGeometryHidden -= new hbtVdbClient.GeometryHandler(DisplayObjectHidden);
            m_vdbFrontEnd.VdbClient.OnGeometryAllHidden -= new hbtVdbClient.RemoveAllGeometryHandler(DisplayObjectsAllHidden);
            m_vdbFrontEnd.VdbClient.OnGeometrySetPickable -= new hbtVdbClient.GeometrySetPickableHandler(DisplayObjectSetPickable);
            m_vdbFrontEnd.VdbClient.OnDrawText3D -= new hbtVdbClient.DrawTextHandler(Draw3dText);
            m_vdbFrontEnd.VdbClient.EnterReconnectForRecordingPhase -= new hbtVdbClient.EventHandler(OnEnterReconnectForRecordingPhase);
            m_vdbFrontEnd.VdbClient.ExitReconnectForRecordingPhase -= new hbtVdbClient.EventHandler(OnExitReconnectForRecordingPhase);
            // Disposed in the middle of a reconnect, the handlers of its phase are still attached.
            m_vdbFrontEnd.VdbClient.OnGeometryHashFinalized -= new hbtVdbClient.GeometryHashFinalizedHandler(DisplayObjectHashFinalizedDuringMovieReset);
            m_vdbFrontEnd.VdbClient.OnGeometryAdded -= new hbtVdbClient.GeometryAddedHandler(DisplayObjectAddedDuringMovieReset);
            m_vdbFrontEnd.VdbClient.OnGeometryRemoved -= new hbtVdbClient.GeometryHandler(DisplayObjectRemovedDuringMovieReset);
            m_vdbFrontEnd.VdbClient.OnGeometryShown -= new hbtVdbClient.GeometryHandler(OnDisplayObjectShownDuringMovieReset);
            m_vdbFrontEnd.VdbClient.OnGeometryHidden -= new hbtVdbClient.GeometryHandler(OnDisplayObjectHiddenDuringMovieReset);

            m_vdbFrontEnd.Viewport.PreDisplayObjectsRender -= new hkViewportControl.RenderHandler(OnPreDisplayObjectsRender);
            m_vdbFrontEnd.Viewport.PostDisplayObjectsRender -= new hkViewportControl.RenderHandler(OnPostDisplayObjectsRender);

            // DiscardMeshes queries and edits m_displayWorld, so it must run before the world is
            // disposed and nulled.
            DiscardMeshes();
            m_displayWorld.Dispose();
            m_displayWorld = null;
        }

        /// <summary>
        /// Discard all meshes.
        /// </summary>
        public void DiscardMeshes()
        {
            // Hidden meshes are out of the world but still in this map, so each mesh is disposed
            // whether or not it had to be removed from the world first.
            foreach (KeyValuePair<UInt64, hkgDisplayObjectCLR> idToMeshPair in m_idToMeshMap)
            {
                if (m_displayWorld.IsInWorld(idToMeshPair.Value))
                {
                    m_displayWorld.RemoveDisplayObject(idToMeshPair.Value);
                }

                idToMeshPair.Value.Dispose();
            }

            m_idToMeshMap.Clear();
            // Pending hash entries are dropped too, so changes queued for geometry that has not
            // arrived are lost.
            m_idToStateChangeInfoMap.Clear();
        }

        #endregion
        #region DisplayObject-related events from vdb client
        //////////////////////////////////////////////////////

        void DisplayObjectHashAdded(object sender, UInt64 hash, UInt64 id)
        {
            // Cache the hash.
            if (m_idToStateChangeInfoMap.ContainsKey(id))
            {
                // A repeated hash for an id keeps the first entry and any changes already queued
                // on it.
                return;
            }
            // Starts with an empty change dictionary; later change events for this id fill it
            // until the geometry is finalized.
            m_idToStateChangeInfoMap.Add(id, new StateChangeInfo(hash));
        }

        void DisplayObjectHashFinalized(object sender, UInt64 hash, hkgDisplayObjectCLR geometry, UInt64 id)
        {
            // Only a default; TryGetValue overwrites it, and it is read only when an entry was
            // found.
            StateChangeInfo storedInfo = new StateChangeInfo();
            bool hadOutstandingEvents = false;

            // Retrieve any state changes that were queued for this id.
            if (m_idToStateChangeInfoMap.TryGetValue(id, out storedInfo))
            {
                // Taken out before the add so the replayed calls below find the mesh rather than
                // queueing onto the old entry.
                m_idToStateChangeInfoMap.Remove(id);
                hadOutstandingEvents = true;
            }

            // If the id already has a mesh, this only logs a warning and does not add the new
            // geometry, so the replay below acts on the existing mesh.
            DisplayObjectAdded(sender, geometry, id);

            if (hadOutstandingEvents)
            {
                // Deal with queued events. Might not handle all possible events that are supported.

                object value;
                // Replay order is visibility, transform, color, transparency, then pickable; only
                // the latest value of each type is kept. A hidden flag removes the geometry that
                // the add just placed in the world.
                if (storedInfo.m_stateChangeValues.TryGetValue(StateChangeInfo.Type.Visibility, out value))
                {
                    bool visible = (bool)value;
                    if (visible)
                    {
                        DisplayObjectShown(sender, id);
                    }
                    else
                    {
                        DisplayObjectHidden(sender, id);
                    }
                }
                
                if (storedInfo.m_stateChangeValues.TryGetValue(StateChangeInfo.Type.Transform, out value))
                {
                    hkgMatrix4CLR matrix = (hkgMatrix4CLR)value;
                    DisplayObjectChangedTransform(sender, id, matrix);
                }

                if (storedInfo.m_stateChangeValues.TryGetValue(StateChangeInfo.Type.Color, out value))
                {
                    Color color = (Color)value;
                    DisplayObjectChangedColor(sender, id, color);
                }

                if (storedInfo.m_stateChangeValues.TryGetValue(StateChangeInfo.Type.Transparency, out value))
                {
                    float transparency = (float)value;
                    DisplayObjectChangedTransparency(sender, id, transparency);
                }

                if (storedInfo.m_stateChangeValues.TryGetValue(StateChangeInfo.Type.Pickable, out value))
                {
                    bool pickable = (bool)value;
                    DisplayObjectSetPickable(sender, id, pickable);
                }
            }
        }

        void DisplayObjectAdded(object sender, hkgDisplayObjectCLR geometry, UInt64 id)
        {
            
            // A duplicate id is rejected with a warning, and the incoming geometry is neither
            // added nor stored.
            if (m_idToMeshMap.ContainsKey(id))
            {

                hkDataStore.Log.AddWarning("An object with id == " + id.ToString() + " already exists in the display world. \n\tEnsure that custom viewers provide unique geometry ids.");
                return;
            }

            // In the default unchecked context the cast keeps only the low 32 bits of id, so id
            // 0x100000005 would be stored as 5.
            geometry.setUserPointer(0, new IntPtr((int)id));  // Note: C# doesn't support uint64 userobjs.

            m_idToMeshMap.Add(id, geometry);
            // New geometry goes straight into the world, so it starts visible until a hide event
            // arrives.
            m_displayWorld.AddDisplayObject(geometry);
            // From here on, changes for this id reach the mesh directly, so any pending entry is
            // no longer needed.
            m_idToStateChangeInfoMap.Remove(id);
        }

        void DisplayObjectRemoved(object sender, UInt64 id)
        {
            hkgDisplayObjectCLR geometry = null;
            if (m_idToMeshMap.TryGetValue(id, out geometry))
            {
                // The mesh is taken out of the world and the map before it is disposed, so nothing
                // refers to it afterwards.
                m_displayWorld.RemoveDisplayObject(geometry);
                m_idToMeshMap.Remove(id);

                geometry.Dispose();
            }

            // Also drops a pending entry, so the queued changes of an id that only had a hash are
            // thrown away.
            m_idToStateChangeInfoMap.Remove(id);
        }

        void DisplayObjectChangedTransform(object sender, UInt64 id, hkgMatrix4CLR transform)
        {

            hkgDisplayObjectCLR geometry = null;
            if (m_idToMeshMap.TryGetValue(id, out geometry))
            {

                // The transform goes straight onto the geometry, while color and transparency go
                // through the display world.
                geometry.setTransform(transform);
            }
            else
            { 
                StateChangeInfo value;
                
                if (m_idToStateChangeInfoMap.TryGetValue(id, out value))
                {
                    // Remove then Add replaces an earlier queued transform; an id with neither a
                    // mesh nor a pending entry is ignored.
                    value.m_stateChangeValues.Remove(StateChangeInfo.Type.Transform);
                    value.m_stateChangeValues.Add(StateChangeInfo.Type.Transform, transform);
                }
            }
        }

        void DisplayObjectChangedColor(object sender, UInt64 id, Color color)
        {
            hkgDisplayObjectCLR geometry = null;
            if (m_idToMeshMap.TryGetValue(id, out geometry))
            {

                m_displayWorld.SetDisplayObjectColor(geometry, color);
            }
            else
            {
                StateChangeInfo value;
                if (m_idToStateChangeInfoMap.TryGetValue(id, out value))
                {
                    // Replaces any earlier queued color, so only the latest color is replayed when
                    // the geometry arrives.
                    value.m_stateChangeValues.Remove(StateChangeInfo.Type.Color);
                    value.m_stateChangeValues.Add(StateChangeInfo.Type.Color, color);
                }
            }
        }

        /// <summary>
        /// Same pattern as color: applied through the display world when the mesh exists, otherwise
        /// queued, and ignored for unknown ids.
        /// </summary>
        internal void DisplayObjectChangedTransparency(object sender, UInt64 id, float transparency)
        {
            hkgDisplayObjectCLR geometry = null;
            if (m_idToMeshMap.TryGetValue(id, out geometry))
            {

                m_displayWorld.SetDisplayObjectTransparency(geometry, transparency);
            }
            else
            {
                StateChangeInfo value;
                if (m_idToStateChangeInfoMap.TryGetValue(id, out value))
                {
                    value.m_stateChangeValues.Remove(StateChangeInfo.Type.Transparency);
                    value.m_stateChangeValues.Add(StateChangeInfo.Type.Transparency, transparency);
                }
            }
        }

        void DisplayObjectShown(object sender, UInt64 id)
        {
            hkgDisplayObjectCLR geometry = null;
            if (m_idToMeshMap.TryGetValue(id, out geometry))
            {
                // The IsInWorld check keeps a repeated show from adding the same mesh twice.
                if (!m_displayWorld.IsInWorld(geometry))
                {
                    m_displayWorld.AddDisplayObject(geometry);
                }
            }
            else
            {
                StateChangeInfo value;
                if (m_idToStateChangeInfoMap.TryGetValue(id, out value))
                {

                    // Queued visibility is replayed as a show or hide after the geometry is added.
                    value.m_stateChangeValues.Remove(StateChangeInfo.Type.Visibility);
                    value.m_stateChangeValues.Add(StateChangeInfo.Type.Visibility, true);
                }
            }
        }

        void DisplayObjectHidden(object sender, UInt64 id)
        {
            hkgDisplayObjectCLR geometry = null;
            if (m_idToMeshMap.TryGetValue(id, out geometry))
            {
                // The IsInWorld check keeps a repeated hide harmless.
                if (m_displayWorld.IsInWorld(geometry))
                {
                    m_displayWorld.RemoveDisplayObject(geometry);
                }
            }
            else
            {
                StateChangeInfo value;
                if (m_idToStateChangeInfoMap.TryGetValue(id, out value))
                {

                    value.m_stateChangeValues.Remove(StateChangeInfo.Type.Visibility);
                    value.m_stateChangeValues.Add(StateChangeInfo.Type.Visibility, false);
                }
            }
        }

        /// <summary>
        /// Takes every mesh out of the world without disposing it and marks every pending id
        /// hidden. With removeReferences, DiscardMeshes then disposes the meshes and clears both
        /// maps.
        /// </summary>
        void DisplayObjectsAllHidden(object sender, bool removeReferences)
        {
            foreach (KeyValuePair<UInt64, hkgDisplayObjectCLR> idToMeshPair in m_idToMeshMap)
            {
                if (m_displayWorld.IsInWorld(idToMeshPair.Value))
                {
                    m_displayWorld.RemoveDisplayObject(idToMeshPair.Value);
                }                
            }
            foreach (KeyValuePair<UInt64, StateChangeInfo> idToStateChangeInfoPair in m_idToStateChangeInfoMap)
            {
                idToStateChangeInfoPair.Value.m_stateChangeValues.Remove(StateChangeInfo.Type.Visibility);
                // Hidden ids stay queued, so a later finalize replays the hide and the geometry
                // disappears right after it is added.
                idToStateChangeInfoPair.Value.m_stateChangeValues.Add(StateChangeInfo.Type.Visibility, false);
            }

            if (removeReferences)
            {
                DiscardMeshes();
            }
        }

        void DisplayObjectSetPickable(object sender, UInt64 id, bool pickable)
        {
            hkgDisplayObjectCLR geometry = null;
            StateChangeInfo value;

            if (m_idToMeshMap.TryGetValue(id, out geometry))
            {

                hkgDisplayObjectCLR.ObjectStatus statusFlags = geometry.getStatusFlags();

                //pickable flag is the same as hkgDisplayObjectCLR.  Just honk it here, because it is easier to shutdown
                // hkvDisplayGeometry::PICKABLE in the vdb client than bury the reference to the Havok.Render.All.dll in that whole dll solution.
                const hkgDisplayObjectCLR.ObjectStatus PICKABLE = (hkgDisplayObjectCLR.ObjectStatus)(0x100);

                // Making an object pickable clears bit 0x100 of its status flags, and making it
                // unpickable sets that bit; the other flags are kept as read.
                if (pickable)
                {
                    statusFlags &= ~PICKABLE;
                }
                else
                {
                    statusFlags |= PICKABLE;
                }


                // The edited flags are written back, because statusFlags is a local copy of the
                // value returned by getStatusFlags.
                geometry.setStatusFlags(statusFlags);
            }
            else if (m_idToStateChangeInfoMap.TryGetValue(id, out value))
            {
                value.m_stateChangeValues.Remove(StateChangeInfo.Type.Pickable);
                // Queued like the other changes and applied through this method once the geometry
                // is finalized.
                value.m_stateChangeValues.Add(StateChangeInfo.Type.Pickable, pickable);
            }
        }

        void Draw3dText(object sender, String text, hkgVector3CLR position, Color color)
        {
            hkDebugStringInfo entry = new hkDebugStringInfo();
            entry.Text = text;
            entry.Position = position;
            // The entry's color is filled from the System.Drawing color instead of being assigned
            // directly.
            entry.Color.fromColor(color);
            m_debugStringsFromVdbConnectionThisFrame.Add(entry);
        }

        #endregion
        #region Per-frame
        ///////////////////

        public void ClearImmediateModeData()
        {
            // ToArray takes a snapshot, so clearing the list next does not empty what the render
            // pass draws.
            m_debugStringsFromVdbConnectionLastFrame = m_debugStringsFromVdbConnectionThisFrame.ToArray();

            m_debugStringsFromVdbConnectionThisFrame.Clear();
        }

        #endregion
        #region ReconnectForRecording delay logic
        /////////////////////////////////////////

        void OnEnterReconnectForRecordingPhase(hbtVdbClient sender)
        {
            // Only add, remove, show, hide and the hash events are redirected; finished hashed
            // geometry is held with the added geometry, and a hash added alone is dropped.
            // Transform, color, transparency and pickability keep reaching the live handlers
            // throughout the reconnect.
            m_vdbFrontEnd.VdbClient.OnGeometryHashAdded -= new hbtVdbClient.GeometryHashAddedHandler(DisplayObjectHashAdded);
            m_vdbFrontEnd.VdbClient.OnGeometryHashFinalized -= new hbtVdbClient.GeometryHashFinalizedHandler(DisplayObjectHashFinalized);
            m_vdbFrontEnd.VdbClient.OnGeometryAdded -= new hbtVdbClient.GeometryAddedHandler(DisplayObjectAdded);
            m_vdbFrontEnd.VdbClient.OnGeometryRemoved -= new hbtVdbClient.GeometryHandler(DisplayObjectRemoved);
            m_vdbFrontEnd.VdbClient.OnGeometryShown -= new hbtVdbClient.GeometryHandler(DisplayObjectShown);
            m_vdbFrontEnd.VdbClient.OnGeometryHidden -= new hbtVdbClient.GeometryHandler(DisplayObjectHidden);
            m_vdbFrontEnd.VdbClient.OnGeometryHashFinalized += new hbtVdbClient.GeometryHashFinalizedHandler(DisplayObjectHashFinalizedDuringMovieReset);
            m_vdbFrontEnd.VdbClient.OnGeometryAdded += new hbtVdbClient.GeometryAddedHandler(DisplayObjectAddedDuringMovieReset);
            m_vdbFrontEnd.VdbClient.OnGeometryRemoved += new hbtVdbClient.GeometryHandler(DisplayObjectRemovedDuringMovieReset);
            m_vdbFrontEnd.VdbClient.OnGeometryShown += new hbtVdbClient.GeometryHandler(OnDisplayObjectShownDuringMovieReset);
            m_vdbFrontEnd.VdbClient.OnGeometryHidden += new hbtVdbClient.GeometryHandler(OnDisplayObjectHiddenDuringMovieReset);

            // Both buffers start empty on each reconnect, so nothing from an earlier reconnect
            // gets replayed.
            m_dispayObjectsToAddAfterMovieReset.Clear();
            m_displayObjectVisibleStateAfterMovieReset.Clear();
        }

        void DisplayObjectAddedDuringMovieReset(object sender, hkgDisplayObjectCLR geometry, UInt64 id)
        {
            // The first geometry buffered for an id wins; a later add with the same id during the
            // reconnect is ignored.
            if (!m_dispayObjectsToAddAfterMovieReset.ContainsKey(id))
            {
                m_dispayObjectsToAddAfterMovieReset.Add(id, geometry);
                m_displayObjectVisibleStateAfterMovieReset.Add(id, true);
            }
        }

        void DisplayObjectHashFinalizedDuringMovieReset(object sender, UInt64 hash, hkgDisplayObjectCLR geometry, UInt64 id)
        {
            // During the reconnect, a finalized hash is buffered like a plain add; no queued state
            // is kept for it.
            DisplayObjectAddedDuringMovieReset(sender, geometry, id);
        }

        void DisplayObjectRemovedDuringMovieReset(object sender, UInt64 id)
        {
            hkgDisplayObjectCLR geometry = null;
            if (m_dispayObjectsToAddAfterMovieReset.TryGetValue(id, out geometry))
            {
                // Buffered geometry never reached the world, so it is disposed here; removing an
                // id that is not buffered changes nothing.
                geometry.Dispose();
            }
            m_dispayObjectsToAddAfterMovieReset.Remove(id);
            m_displayObjectVisibleStateAfterMovieReset.Remove(id);
        }

        void OnDisplayObjectShownDuringMovieReset(object sender, UInt64 id)
        {
            // Only buffered ids are tracked, so show or hide for geometry not added during the
            // reconnect is dropped.
            if (m_dispayObjectsToAddAfterMovieReset.ContainsKey(id))
            {
                m_displayObjectVisibleStateAfterMovieReset[id] = true;
            }
        }

        void OnDisplayObjectHiddenDuringMovieReset(object sender, UInt64 id)
        {
            if (m_dispayObjectsToAddAfterMovieReset.ContainsKey(id))
            {
                m_displayObjectVisibleStateAfterMovieReset[id] = false;
            }
        }

        void OnExitReconnectForRecordingPhase(hbtVdbClient sender)
        {
            // Live handlers are restored before the replay, so events raised afterwards find the
            // rebuilt meshes.
            m_vdbFrontEnd.VdbClient.OnGeometryHashAdded += new hbtVdbClient.GeometryHashAddedHandler(DisplayObjectHashAdded);
            m_vdbFrontEnd.VdbClient.OnGeometryHashFinalized += new hbtVdbClient.GeometryHashFinalizedHandler(DisplayObjectHashFinalized);
            m_vdbFrontEnd.VdbClient.OnGeometryAdded += new hbtVdbClient.GeometryAddedHandler(DisplayObjectAdded);
            m_vdbFrontEnd.VdbClient.OnGeometryRemoved += new hbtVdbClient.GeometryHandler(DisplayObjectRemoved);
            m_vdbFrontEnd.VdbClient.OnGeometryHidden += new hbtVdbClient.GeometryHandler(DisplayObjectHidden);
            m_vdbFrontEnd.VdbClient.OnGeometryShown += new hbtVdbClient.GeometryHandler(DisplayObjectShown);
            m_vdbFrontEnd.VdbClient.OnGeometryHashFinalized -= new hbtVdbClient.GeometryHashFinalizedHandler(DisplayObjectHashFinalizedDuringMovieReset);
            m_vdbFrontEnd.VdbClient.OnGeometryAdded -= new hbtVdbClient.GeometryAddedHandler(DisplayObjectAddedDuringMovieReset);
            m_vdbFrontEnd.VdbClient.OnGeometryRemoved -= new hbtVdbClient.GeometryHandler(DisplayObjectRemovedDuringMovieReset);
            m_vdbFrontEnd.VdbClient.OnGeometryShown -= new hbtVdbClient.GeometryHandler(OnDisplayObjectShownDuringMovieReset);
            m_vdbFrontEnd.VdbClient.OnGeometryHidden -= new hbtVdbClient.GeometryHandler(OnDisplayObjectHiddenDuringMovieReset);

            DisplayObjectsAllHidden(this, true); // Returns in a known state: no display objects and hidden by default.
            foreach (KeyValuePair<UInt64, hkgDisplayObjectCLR> displayObjectEntry in m_dispayObjectsToAddAfterMovieReset)
            {
                // Each buffered object goes through the normal add, which puts it in the world as
                // visible; duplicate ids are warned about and skipped there.
                DisplayObjectAdded(this, displayObjectEntry.Value, displayObjectEntry.Key);
            }
            foreach (KeyValuePair<UInt64, bool> displayObjectVisibilityEntry in m_displayObjectVisibleStateAfterMovieReset)
            {
                // The add already made each object visible, so only entries set to false change
                // anything here, by removing that object from the world.
                if (displayObjectVisibilityEntry.Value) // geometry should be set to visible
                {
                    DisplayObjectShown(this, displayObjectVisibilityEntry.Key);
                }
                else // geometry should be set to invisible
                {
                    DisplayObjectHidden(this, displayObjectVisibilityEntry.Key);
                }
            }
        }

        #endregion
        #region Rendering
        /// <summary>
        /// Render the basic states.
        /// </summary>
        /// <param name="displayContext"></param>
        void OnPreDisplayObjectsRender(object sender, hkgDisplayContextCLR displayContext, hkgFontCLR font)
        {
            if (m_vdbFrontEnd.VdbClient != null) // This condition gets hit in some error conditions.
            {
                m_vdbFrontEnd.VdbClient.drawImmediateModeBones(displayContext);
            }
        }

        void OnPostDisplayObjectsRender(object sender, hkgDisplayContextCLR displayContext, hkgFontCLR font)
        {
            // Push and pop bracket the lighting and depth-read changes so they do not carry over
            // into rendering done after this pass.
            hkDisplayContextUtil.PushState(displayContext);

            // Disable lighting.
            displayContext.setLightingState(false);

            // Program state.
            displayContext.setDepthReadState(false);
            
            // Draw immediate mode lines.
            if (m_vdbFrontEnd.VdbClient != null) // This condition gets hit in some error conditions.
            {
                m_vdbFrontEnd.VdbClient.drawImmediateModeDisplayLines(displayContext);
            }

            // Draw the text.
            foreach (hkDebugStringInfo entry in m_debugStringsFromVdbConnectionLastFrame)
            {
                // Draws last frame's snapshot, not the list that Draw3dText is filling now.
                hkRenderPrimitiveUtils.RenderString(displayContext, font, entry.Position, entry.Color, entry.Text);
            }

            hkDisplayContextUtil.PopState(displayContext);
        }

        #endregion

        /// <summary>
        /// Copies of this struct share the same dictionary reference, so changes made through a
        /// copy from TryGetValue reach the stored entry.
        /// </summary>
        struct StateChangeInfo
        {
            public readonly ulong m_hash;

            public enum Type
            {
                Visibility = 0,
                Transform,
                Color,
                Transparency,
                Pickable
            }

            /// <summary>
            /// Each type keys at most one boxed value: bool for Visibility and Pickable,
            /// hkgMatrix4CLR for Transform, Color for Color and float for Transparency.
            /// </summary>
            public Dictionary<Type, object> m_stateChangeValues;

            public StateChangeInfo(ulong hash)
            {
                m_hash = hash;

                m_stateChangeValues = new Dictionary<Type, object>();
            }
        }
    }
}
