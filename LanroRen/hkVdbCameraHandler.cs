/*
 * Owns the cameras a visual debugger front end can switch between, and keeps the viewport, the
 * camera menu and the tracked character in step. Client cameras are created once in the
 * constructor. Server cameras are added or refreshed by name as OnCameraChanged events arrive, and
 * Dispose disposes both kinds. Every camera switch goes through the ActiveCamera setter, which
 * copies the old pose into the new camera, remembers the last tracking camera and refreshes the
 * camera options. The camera menu is rebuilt each time it opens, and each item's Tag holds either
 * a camera or a delegate that OnCameraMenuItemClicked dispatches on.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Havok.Graphics;

namespace LanroRen
{
    /// <summary>
    /// Manages the camera's for hkVdbFrontEnd
    /// </summary>
    public class hkVdbCameraHandler : IDisposable
    {
        
        /// <summary>
        /// ulong.MaxValue means no character is tracked; TrackCharacter treats that value as the
        /// request to fall back to the orbit camera.
        /// </summary>
        public ulong CharacterIdToTrack
        {
            get
            {
                return m_characterIdToTrack;
            }
        }

        public hkViewportCamera ActiveCamera
        {
            get
            {
                // Null while the front end has no viewport.
                if (m_vdbFrontEnd.Viewport == null)
                {
                    return null;
                }
                return m_vdbFrontEnd.Viewport.Camera;
            }

            // Order matters. The pose is copied before the swap so the new camera opens where the
            // old one was. updateOptions is taken before the swap because afterwards ActiveCamera
            // already returns the new value.
            set
            {
                // Skipped when either side is null, as in the first step of SetCameraWithOptions,
                // which assigns null and then the camera.
                if (ActiveCamera != null && value != null)
                {
                    value.CopyCamera( ActiveCamera );
                }
    
                // The tracking camera is stored as m_lastTrackingCamera. TrackCharacter switches
                // back to that camera, and the bone dialog takes its starting character and bone
                // from it.
                if (value is hkTrackingCamera)
                { 

                    m_lastTrackingCamera = value as hkTrackingCamera; 
                    // IsTrackingCharacter still reflects the outgoing camera here. So only a
                    // switch from a non-tracking camera picks up the data store's current
                    // character; a move between tracking cameras keeps the existing target.
                    if (!IsTrackingCharacter)
                    {
                        // With no current character nothing is assigned, and the camera keeps
                        // whatever id it had.
                        if (hkDataStore.CurrentCharacter != null )
                        {
                            ulong id = hkDataStore.CurrentCharacter.DebugId;
                            m_characterIdToTrack = id;
                            m_lastTrackingCamera.CharacterID = id;
                        }
                    }
                }

                bool updateOptions = ActiveCamera != null;
                // Unlike the getter, this assumes the front end has a viewport.
                m_vdbFrontEnd.Viewport.Camera = value;
                // Options are refreshed only when a camera was active before the swap, so
                // assigning the first camera does not call GetCameraOptions.
                if (updateOptions)
                {
                    hkVdbSetOptionsUtil.GetCameraOptions(m_vdbFrontEnd);
                }
            }
        }

        /// <summary>
        /// The setter uses is, so it reaches every client camera of type hkOrbitCamera or a type
        /// derived from it. The getter reads only the first camera whose exact type is
        /// hkOrbitCamera.
        /// </summary>
        public hkgVector3CLR Up
        {
            set
            {
                foreach (hkViewportCamera camera in m_clientCameras)
                {
                    if (camera is hkOrbitCamera)
                    {
                        (camera as hkOrbitCamera).UpWorldSpace = value;
                    }
                }
            }
            get
            {
                return this.GetClientCamera<hkOrbitCamera>().UpWorldSpace;
            }
        }

        /// <summary>
        /// Same split as Up: the setter writes to every orbit-type client camera, and the getter
        /// reads from the camera of exact type hkOrbitCamera.
        /// </summary>
        public float ZoomScale
        {
            set
            {
                foreach (hkViewportCamera camera in m_clientCameras)
                {
                    if (camera is hkOrbitCamera)
                    {
                        (camera as hkOrbitCamera).ZoomScale = value;
                    }
                }
            }
            get
            {
                return this.GetClientCamera<hkOrbitCamera>().ZoomScale;
            }
        }

        /// <summary>
        /// True for hkTrackingCamera and for any type derived from it, because is also matches
        /// subclasses.
        /// </summary>
        public bool IsTrackingCharacter { get { return ActiveCamera is hkTrackingCamera; } }

        //Keep a dictionary so we do not have as much GC collection here in the main loop
        List<hkViewportCamera> m_clientCameras = new List<hkViewportCamera>();
        /// <summary>
        /// Keyed by the name the server sends, so a repeated name updates the existing entry
        /// instead of adding another.
        /// </summary>
        Dictionary<string, hkViewportCamera> m_serverCameras = new Dictionary<string, hkViewportCamera>();
        hkVdbFrontEnd m_vdbFrontEnd;
        /// <summary>
        /// The tracking camera most recently made active, starting as the plain hkTrackingCamera
        /// created in the constructor.
        /// </summary>
        hkTrackingCamera m_lastTrackingCamera;
        /// <summary>
        /// Starts with no character tracked.
        /// </summary>
        ulong m_characterIdToTrack = ulong.MaxValue;
        
        /// <summary>
        /// Construct a camera manager and initialzie all camera handlers
        /// used with hkVdbFrontEnd.
        /// </summary>
        public hkVdbCameraHandler(hkVdbFrontEnd vdbFrontEnd, hkgVector3CLR up)
        {
            m_vdbFrontEnd = vdbFrontEnd;

            //Add all of our custom camera types to the viewport
            m_clientCameras.Add(new hkOrbitCamera(up));
            m_clientCameras.Add(new hkTrackingCamera(up, vdbFrontEnd.BehaviorClient));
            m_clientCameras.Add(new hkBoneTrackingCamera(up, vdbFrontEnd.BehaviorClient));
            m_clientCameras.Add(new hkBoneLockingCamera(up, vdbFrontEnd.BehaviorClient));
            m_clientCameras.Add(new hkInputControlledCamera(vdbFrontEnd));
            // The tracking camera is put on the viewport directly, bypassing the ActiveCamera
            // setter. So at startup no pose is copied, no character is taken from the data store
            // and no options are refreshed.
            vdbFrontEnd.Viewport.Camera = GetClientCamera<hkTrackingCamera>();
            m_lastTrackingCamera = GetClientCamera<hkTrackingCamera>();
            // Goes through the Up setter so every orbit-type client camera receives the initial up
            // vector.
            Up = up;

            //setup our handlers
            m_vdbFrontEnd.VdbClient.OnCameraChanged += OnCameraChanged;
            m_vdbFrontEnd.m_cameraMenuItem.DropDownOpening += OnCameraMenuItemDropDownOpening;
            // The constructor needs VdbClient, BehaviorClient, Viewport and the camera menu item
            // to exist already.
            m_vdbFrontEnd.BehaviorClient.OnCharacterSkinChanged += OnCharacterSkinsChanged;
        }

        /// <summary>
        /// Dispose all native resources
        /// </summary>
        public void Dispose()
        {
            //ensure that no camera handlers are responding to events
            m_vdbFrontEnd.Viewport.Camera = m_vdbFrontEnd.Viewport.DefaultCamera;
            m_vdbFrontEnd.VdbClient.OnCameraChanged -= OnCameraChanged;

            //clean up native obejcts
            foreach (hkViewportCamera camera in m_clientCameras)
            {
                // Every client camera is disposed, whichever one was active, because the viewport
                // already holds its default camera at this point.
                camera.Dispose();
            }
            m_clientCameras.Clear();

            // Server cameras created in OnCameraChanged are owned here too and are disposed along
            // with the client cameras.
            foreach (KeyValuePair<string, hkViewportCamera> camera in m_serverCameras)
            {
                camera.Value.Dispose();
            }
            m_serverCameras.Clear();
        }

        /// <summary>
        /// Use the visual debugger to get an AABB for a character and zoom to it
        /// </summary>
        /// <param name="characterId">Debug id of the character to zoom to</param>
        public void ZoomCharacter(ulong characterId)
        {
            // Does nothing when the behavior client has no state for the id.
            if (m_vdbFrontEnd.BehaviorClient.getCharacterStateById(characterId) != null)
            {
                hkgAabbCLR aabb = new hkgAabbCLR();
                m_vdbFrontEnd.BehaviorClient.getAabb(characterId, aabb);
                ActiveCamera.ZoomToAabb(aabb);
                // The box is disposed explicitly as soon as the zoom has used it.
                aabb.Dispose();
            }
        }

        /// <summary>
        /// Attach a character to a camera tracking object
        /// </summary>
        /// <param name="characterId">Debug id of the character to track</param>
        public void TrackCharacter(ulong characterId)
        {
            m_characterIdToTrack = characterId;
            // ulong.MaxValue stops tracking: the orbit camera becomes active and the stored id
            // stays MaxValue.
            if (m_characterIdToTrack == ulong.MaxValue)
            {
                ActiveCamera = GetClientCamera<hkOrbitCamera>();
                return;
            }

            ActiveCamera = m_lastTrackingCamera; 
            // Set after the switch, which takes the data store's current character when it comes
            // from a camera that tracks nothing.
            m_characterIdToTrack = characterId;
            // Example: TrackCharacter(5) called while the orbit camera is active ends with id 5 on
            // both the handler and the tracking camera, not the data store's current character.
            m_lastTrackingCamera.CharacterID = characterId;
        }


        /// <summary>
        /// Sets the camera options and then sets that camera to active
        /// </summary>
        /// <param name="typeName">Type name of the camera to set active</param>
        /// <param name="options">String holding options for the camera</param>
        public void SetCameraWithOptions(string typeName, string options)
        {
            // Matches the short type name without namespace, for example "hkOrbitCamera". An
            // unknown name changes nothing.
            hkViewportCamera camera = GetClientCamera(typeName);

            if (camera != null)
            {
                camera.Options = options;
                // Clearing first means the viewport camera is null at the second assignment. So
                // CopyCamera is skipped and does not overwrite the camera whose options were just
                // set, and GetCameraOptions is not called for it.
                ActiveCamera = null;
                ActiveCamera = camera;
            } 
        }

        /// <summary>
        /// Exact type match, returning the first one found or null.
        /// GetClientCamera&lt;hkTrackingCamera&gt;() therefore returns only the plain tracking
        /// camera, never a bone camera.
        /// </summary>
        private T GetClientCamera<T>() where T : class
        {
            foreach (hkViewportCamera camera in m_clientCameras)
            {
                if (camera.GetType() == typeof(T))
                {
                    return camera as T;
                }
            }
            return null;
        }

        /// <summary>
        /// Compares Type.Name, so the namespace is ignored; the first match wins, and null is
        /// returned when there is none.
        /// </summary>
        private hkViewportCamera GetClientCamera(string typeName)
        {
            foreach (hkViewportCamera camera in m_clientCameras)
            {
                if (camera.GetType().Name == typeName)
                {
                    return camera;
                }
            }
            return null;
        }

        /// <summary>
        /// Resets the camera to look at the center of the world
        /// </summary>
        private void ResetCamera()
        {
            // If the selected id has no character state, only the reset takes effect.
            ActiveCamera.Reset();
            ZoomCharacter(m_vdbFrontEnd.SelectedCharacterId);
        }

        /// <summary>
        /// Zooms the camera into the characters selected in the On Screen Character Tree
        /// </summary>
        private void ZoomToCharacter()
        {
            ZoomCharacter(m_vdbFrontEnd.SelectedCharacterId);    
        }

        /// <summary>
        /// Sets the Up axis of the camera to a axis.  Accepted values a +/-X, +/-Y. +/-Z.
        /// </summary>
        /// <param name="axis">An axis represented by a single character enclosed in double quotes</param>
        private void SetUpAxis(string axis)
        {   
            // The letter comes from the clicked menu item's text: X, -X, Y, -Y, Z or -Z.
            hkgVector3CLR upAxis = hkStringToMathTypeUtils.GetUnitVector3FromAxisLetter(axis); 
            // Up updates the orbit-type cameras in the client list. setUp also applies the axis to
            // the active camera, which may be of another type.
            Up = upAxis;
            ActiveCamera.setUp(upAxis);
            hkMessagePump.Send(null, "ConfigEditing");
            
            //Align the grid so that the character is not oriented in 3 dimensions
            if (System.Math.Abs(upAxis[0]) == 1)  
            {
                // A unit X component, for X or -X, puts the grid in the YZ plane.
                m_vdbFrontEnd.Grid.Orientation = hkGrid.GridOrientation.YZ;
            }
            else if (System.Math.Abs(upAxis[1]) == 1)
            {
                // For Y up, for example (0,1,0), this check matches and the grid lies in XZ. A
                // vector with no unit component leaves the orientation unchanged.
                m_vdbFrontEnd.Grid.Orientation = hkGrid.GridOrientation.XZ;
            }
            else if (System.Math.Abs(upAxis[2]) == 1)
            {
                m_vdbFrontEnd.Grid.Orientation = hkGrid.GridOrientation.XY; 
            }
            
        }

        /// <summary>
        /// Tag types for menu items that are not cameras; OnCameraMenuItemClicked tells them apart
        /// by type.
        /// </summary>
        public delegate void MenuDelegateHandler();
        /// <summary>
        /// Receives the clicked item's text as its axis argument.
        /// </summary>
        public delegate void UpAxisDelegateHandler(string axis);

        //Used by OnCameraMenuItemDropDownOpening to create the Edit Up Axis options
        private System.Windows.Forms.ToolStripMenuItem SetupUpAxisMenuItem(string menuAxisLetter, string currentAxisLetter)
        {
            // The item text is also the axis passed to SetUpAxis on click, so it must be a letter
            // that GetUnitVector3FromAxisLetter accepts.
            System.Windows.Forms.ToolStripMenuItem newMenuItem = new System.Windows.Forms.ToolStripMenuItem(menuAxisLetter);
            newMenuItem.Tag = new UpAxisDelegateHandler(SetUpAxis);
            newMenuItem.Click += OnCameraMenuItemClicked;

            // Example: with a current axis of "-Z", only the -Z item is checked.
            if (currentAxisLetter == menuAxisLetter)
            {
                newMenuItem.Checked = true;
            }

            return newMenuItem;
        }

        //Create a menu of cameras based upon registered cameras
        private void OnCameraMenuItemDropDownOpening(object sender, System.EventArgs e)
        {
            System.Windows.Forms.ToolStripMenuItem parent = m_vdbFrontEnd.m_cameraMenuItem;
            // The menu is cleared and rebuilt on every opening, so enabled states and check marks
            // reflect the moment it opens.
            parent.DropDownItems.Clear();
            List<System.Windows.Forms.ToolStripItem> menuItems = new List<System.Windows.Forms.ToolStripItem>();

            //Add local client cameras
            System.Windows.Forms.ToolStripMenuItem newMenuItem;
            foreach (hkViewportCamera camera in m_clientCameras)
            {
                newMenuItem = new System.Windows.Forms.ToolStripMenuItem(camera.getCameraName());
                newMenuItem.Tag = camera;
                newMenuItem.Click += OnCameraMenuItemClicked;
                // CanBeEnabled is evaluated fresh here. For example, the input-controlled camera
                // is greyed out unless the selected character has its variables.
                newMenuItem.Enabled = camera.CanBeEnabled;
                menuItems.Add(newMenuItem);
            }

            //Add exposed cameras
            if (m_serverCameras.Count > 0)
             {
                System.Windows.Forms.ToolStripMenuItem serverMenuItem;
                bool separatorAdded = false;

                foreach (string cameraName in m_serverCameras.Keys)
                {
                    // These two names stay stored and are disposed, but they never get a menu
                    // entry.
                    if (cameraName != "HAT Viewport Camera" && cameraName != "HBT Viewport Camera")
                    {
                        // One separator goes before the first listed server camera, and none when
                        // every name is filtered out.
                        if (!separatorAdded)
                        {
                            menuItems.Add(new System.Windows.Forms.ToolStripSeparator());
                            separatorAdded = true;
                        }
                        serverMenuItem = new System.Windows.Forms.ToolStripMenuItem(cameraName);
                        serverMenuItem.Tag = m_serverCameras[cameraName];
                        serverMenuItem.Click += OnCameraMenuItemClicked;
                        menuItems.Add(serverMenuItem);
                    }
                }
            }
            menuItems.Add(new System.Windows.Forms.ToolStripSeparator());

            // Add the up axis selection
            {
                // The current axis is read from the camera of exact type hkOrbitCamera.
                String axis = hkStringToMathTypeUtils.GetAxisLetterFromUnitVector3(Up);
                System.Windows.Forms.ToolStripMenuItem axisMenuPosX= SetupUpAxisMenuItem("X", axis);
                System.Windows.Forms.ToolStripMenuItem axisMenuNegX = SetupUpAxisMenuItem("-X", axis);
                System.Windows.Forms.ToolStripMenuItem axisMenuPosY = SetupUpAxisMenuItem("Y", axis);
                System.Windows.Forms.ToolStripMenuItem axisMenuNegY = SetupUpAxisMenuItem("-Y", axis);
                System.Windows.Forms.ToolStripMenuItem axisMenuPosZ = SetupUpAxisMenuItem("Z", axis);
                System.Windows.Forms.ToolStripMenuItem axisMenuNegZ = SetupUpAxisMenuItem("-Z", axis);
                System.Windows.Forms.ToolStripMenuItem axisMenu = new System.Windows.Forms.ToolStripMenuItem("Edit Current Up Axis", null, new System.Windows.Forms.ToolStripItem[] { axisMenuPosX, axisMenuNegX, axisMenuPosY, axisMenuNegY, axisMenuPosZ, axisMenuNegZ });
                menuItems.Add(axisMenu);
            }

            //Establish Camera Utility Handlers
            newMenuItem = new System.Windows.Forms.ToolStripMenuItem("Zoom to Active Character");
            newMenuItem.Tag = new MenuDelegateHandler(ZoomToCharacter);
            newMenuItem.Click += OnCameraMenuItemClicked;
            menuItems.Add(newMenuItem);

            newMenuItem = new System.Windows.Forms.ToolStripMenuItem("Reset Camera");
            newMenuItem.Tag = new MenuDelegateHandler(ResetCamera);
            newMenuItem.Click += OnCameraMenuItemClicked;
            menuItems.Add(newMenuItem);

            //Set the current clieck
            foreach (System.Windows.Forms.ToolStripItem menuItem in menuItems)
            {
                // Tag is compared to the viewport camera by reference, which checks the active
                // camera's entry.
                if (menuItem.Tag == m_vdbFrontEnd.Viewport.Camera)
                {
                    (menuItem as System.Windows.Forms.ToolStripMenuItem).Checked = true;
                }    
                   
                parent.DropDownItems.Add(menuItem);
            }
        }

        private void OnCameraMenuItemClicked(object sender, System.EventArgs args)
        {
            // Tag holds a camera for camera items and a delegate otherwise, so for delegate items
            // camera is null.
            hkViewportCamera camera = (sender as System.Windows.Forms.ToolStripMenuItem).Tag as hkViewportCamera;
            // Starts at 0 so cameras that are not bone cameras pass the -1 check at the end; only
            // the bone dialog can set it to -1.
            int foundBoneIndex = 0;

            if (camera != null)
            {

                // Bone cameras open a selection dialog first. Other camera types go straight to
                // the switch at the end.
                if (camera is hkBoneTrackingCamera)
                {
                    hkBoneTrackingCamera tracker = camera as hkBoneTrackingCamera;
                    // Non-null only for bone locking cameras; for every other bone camera the
                    // vector editor is hidden.
                    hkBoneLockingCamera locker = camera as hkBoneLockingCamera;
                    hkSelectCharacterBoneDialogBox dialogBox = new hkSelectCharacterBoneDialogBox(m_vdbFrontEnd.BehaviorClient, m_vdbFrontEnd.DisplayHandler);

                    // The dialog opens on the last tracking camera's target. It uses that camera's
                    // bone when it was a bone camera, and bone 0 otherwise.
                    if (m_lastTrackingCamera is hkBoneTrackingCamera)
                    { 
                        dialogBox.SelectedCharacterId = ((m_lastTrackingCamera as hkBoneTrackingCamera)).CharacterID;
                        dialogBox.SelectedBoneIndex = (m_lastTrackingCamera as hkBoneTrackingCamera).BoneIndex;
                    }
                    else
                    {
                        dialogBox.SelectedCharacterId = m_lastTrackingCamera.CharacterID; ;
                        dialogBox.SelectedBoneIndex = 0;
                    }

                    if (locker == null)
                    {
                        dialogBox.ShowVectorEditor(false);
                    }
                    else
                    {
                        dialogBox.SelectedCameraVector = locker.CameraVector;
                    }

                    // A cancelled dialog or a bone index of -1 sets camera to null, so no switch
                    // happens.
                    if (System.Windows.Forms.DialogResult.OK ==  dialogBox.ShowDialog() 
                        &&  dialogBox.SelectedBoneIndex != -1)
                    {
                        tracker.BoneIndex = (ushort)dialogBox.SelectedBoneIndex;
                        tracker.CharacterID = dialogBox.SelectedCharacterId;
                        if (locker != null)
                        {
                            locker.CameraVector = dialogBox.SelectedCameraVector;
                        }

                        //Setting the character id to an invalid id ensures that switching to this camera will detect a character change
                        tracker.CharacterID = ulong.MaxValue;  
                        // Zoom and track run before the switch at the end. TrackCharacter
                        // therefore first activates the previously remembered tracking camera, and
                        // the clicked camera becomes active afterwards only if it differs.
                        ZoomCharacter(dialogBox.SelectedCharacterId);
                        TrackCharacter(dialogBox.SelectedCharacterId);
                    }
                    else
                    {
                        camera = null;
                    }
                    foundBoneIndex = dialogBox.SelectedBoneIndex;
                    dialogBox.Dispose();
                }
            }
            else
            {
                // Non-camera items run their stored delegate, and up-axis items pass their own
                // text as the axis.
                object delegateHandler = (sender as System.Windows.Forms.ToolStripMenuItem).Tag;
                if (delegateHandler is MenuDelegateHandler)
                {
                    (delegateHandler as MenuDelegateHandler)();
                }
                else if (delegateHandler is UpAxisDelegateHandler)
                {
                    string axis = (sender as System.Windows.Forms.ToolStripMenuItem).Text;
                    (delegateHandler as UpAxisDelegateHandler)(axis);
                }
                
            }

            // Reselecting the camera that is already active is skipped, so it is not copied onto
            // itself.
            if (foundBoneIndex != -1 && camera != null && camera != m_vdbFrontEnd.Viewport.Camera)
            {
                ActiveCamera = camera;
            }
        }

        //This is a callback from the server to sync up exposed cameras with the visual debugger.
        private void OnCameraChanged(object sender, Havok.hbtVdbClient.Camera camera)
        {       
            //If we do not have this camera, create a new hook for
            if (! m_serverCameras.ContainsKey(camera.Name))
            {
                // A new name gets a server camera filled from the event; a known name only has its
                // settings refreshed. Each name therefore maps to one camera object.
                hkServerCamera newCamera = new hkServerCamera();
                newCamera.SetCameraSettings( camera );
                m_serverCameras.Add(camera.Name, newCamera);
            }
            else
            {
                (m_serverCameras[camera.Name] as hkServerCamera).SetCameraSettings(camera);
            }
        }

        //This is a callback from the server to find out when character's skins change
        private void OnCharacterSkinsChanged(Havok.hbtBehaviorClient client, ulong characterId, ulong[] skinId)
        {
            // Acts only when the skin change belongs to the tracked character while a tracking
            // camera is active; the camera is then handed the same id again.
            if (characterId == m_characterIdToTrack && IsTrackingCharacter)
            {
                m_lastTrackingCamera.CharacterID = characterId;
            }        
        }
    }
}
