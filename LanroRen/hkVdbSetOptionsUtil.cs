/*
 * Defines configuration keys in the shared static hkDataStore.Config store and copies their values
 * to and from a visual debugger front end, its viewport camera and an optional physics
 * environment. InitializeVdbFrontEndOptions attaches defaults, ranges, enum choices and
 * descriptions to each key. The Set methods then read keys and push them into the front end,
 * camera and viewport, casting each value to a fixed type. The Get methods read the current
 * front-end and camera state back into the same keys. The value types written back must match the
 * casts the Set methods use, so a round trip does not throw.
 */
using System;
using System.Linq;

namespace LanroRen
{
    /// <summary>
    /// Convenience class for setting the default options of hkDataStoreConfig in the Visual Debugger Client.
    /// </summary>
    public static class hkVdbSetOptionsUtil
    {
        /// <summary>
        /// Sets front-end viewport options.
        /// </summary>
        public static void InitializeVdbFrontEndOptions(hkVdbFrontEnd frontEnd)
        {
            // Each call attaches an attribute array to one key. The type of the hkDefaultAttrib
            // value matters: float keys such as this one get 10.0f, not 10, because
            // SetVdbFrontEndOptions unboxes with (float), and unboxing a boxed int as float throws
            // InvalidCastException.
            hkDataStore.Config.SetAttributes("Viewport.GridSize",
                new Attribute[] { 
                new hkExposeToUserAttrib(), 
                new hkDescriptionAttrib("The overall side length of the entire ground plane grid."),
                new hkDefaultAttrib(10.0f), 
                new hkFloatRangeAttrib(0.1f, 10000.0f) });
            // The default is an int because SetVdbFrontEndOptions unboxes this key with (int) into
            // Grid.NumCellsPerSide.
            hkDataStore.Config.SetAttributes("Viewport.GridSubdivisionsPerSide",
                new Attribute[] { 
                new hkExposeToUserAttrib(), 
                new hkDescriptionAttrib("The number of subdivisions (checkerboard squares) along each side of the grid."),
                new hkDefaultAttrib(10), 
                new hkIntRangeAttrib(1, 1000) });
            // These exact strings are compared in SetViewportOptions and written back by
            // GetViewportOptions. Any other value leaves the camera's handedness unchanged.
            hkDataStore.Config.SetAttributes("Viewport.CoordinateSystem",
                new Attribute[] {
                new hkExposeToUserAttrib(),
                new hkDescriptionAttrib("Specifies the handedness of the viewport's coordinate system."),
                new hkDefaultAttrib("Right-handed"),
                new hkEnumAttrib(new string[] { "Right-handed", "Left-handed" })});
            // These three strings are matched literally in SetViewportOptions and produced by
            // GetViewportOptions, which writes "Counter-clockwise" for any enabled cull mode that
            // is not clockwise.
            hkDataStore.Config.SetAttributes("Viewport.BackfaceCullingMode",
                new Attribute[] {
                new hkExposeToUserAttrib(),
                new hkDescriptionAttrib("Specifies the vertex winding order of triangle faces to be culled."),
                new hkDefaultAttrib("None"),
                new hkEnumAttrib(new string[] { "Clockwise", "Counter-clockwise", "None" })});
            // The selected string is passed to GetUnitVector3FromAxisLetter to build a unit
            // vector. With the defaults of Z up and X forward, the camera and lighting axes are
            // derived from these two keys in SetViewportOptions.
            hkDataStore.Config.SetAttributes("Viewport.UpAxis",
                new Attribute[] {
                new hkExposeToUserAttrib(),
                new hkDescriptionAttrib("Specifies the axis that is considered to be pointing 'up' in the viewport (running perpendicular to the ground plane)."),
                new hkDefaultAttrib("Z"),
                new hkEnumAttrib(new string[] { "X", "Y", "Z", "-X", "-Y", "-Z" })});
            hkDataStore.Config.SetAttributes("Viewport.ForwardAxis",
                new Attribute[] {
                new hkExposeToUserAttrib(),
                new hkDescriptionAttrib("Specifies the axis that is considered to be pointing 'forward' in the viewport."),
                new hkDefaultAttrib("X"),
                new hkEnumAttrib(new string[] { "X", "Y", "Z", "-X", "-Y", "-Z" })});
            // SetViewportOptions reads this key with Convert.ToSingle and truncates it to an int
            // for ShadowBounds. A stored 5.9 therefore takes effect as 5 and is written back as
            // 5.0 by GetViewportOptions.
            hkDataStore.Config.SetAttributes("Viewport.MinimumShadowDistance",
                new Attribute[] {
                new hkExposeToUserAttrib(),
                new hkDescriptionAttrib("The minimum distance in world space that will be shadowed."),
                new hkDefaultAttrib(5.0f),
                new hkFloatRangeAttrib(0.0f, 1000000000000.0f)});
            hkDataStore.Config.SetAttributes("Viewport.AmbientLevel",
                new Attribute[] {
                new hkExposeToUserAttrib(),
                new hkDescriptionAttrib("Intensity of ambient light in the viewport."),
                new hkDefaultAttrib(0.3f),
                new hkFloatRangeAttrib(0.0f, 1.0f)});
            hkDataStore.Config.SetAttributes("Viewport.PhysicsFloor",
                new Attribute[] {
                new hkExposeToUserAttrib(),
                new hkDescriptionAttrib("Add an infinitely large floor to the simulation environment."),
                new hkDefaultAttrib(true)});
            // SetVdbFrontEndOptions applies this size only while playback is stopped, and only
            // when it differs from the environment's current world size.
            hkDataStore.Config.SetAttributes("Viewport.PhysicsWorldSize",
                new Attribute[] {
                new hkExposeToUserAttrib(),
                new hkDescriptionAttrib("The size of the physics world."),
                new hkDefaultAttrib(1000.0f),
                new hkFloatRangeAttrib(0.1f, 1e12f)});
            // SetVdbFrontEndOptions copies this value to frontEnd.MaxMovieSize through a (float)
            // cast, so it must stay a float.
            hkDataStore.Config.SetAttributes("Viewport.MaximumCacheSize",
                new Attribute[] {
                new hkExposeToUserAttrib(),
                new hkDescriptionAttrib("Maximum size of the VDB movie cached or recorded, in MB.  The cache will stop recording when this size is reached."),
                new hkDefaultAttrib(1000.0f),
                new hkFloatRangeAttrib(0.0f, 1e12f),
                new hkMachineAttrib()});

            // The camera keys carry defaults but no range attributes, so SetViewportOptions passes
            // whatever is stored straight to setFOV, setFar and setNear.
            hkDataStore.Config.SetAttributes("Camera.FieldOfView", new Attribute[] { new hkExposeToUserAttrib(), new hkDescriptionAttrib("Specifies the field of view of the camera in degrees."), new hkDefaultAttrib(45.0f) });
            hkDataStore.Config.SetAttributes("Camera.FarClip", new Attribute[] { new hkExposeToUserAttrib(), new hkDescriptionAttrib("Specifies far clip plane distance for HAT camera."), new hkDefaultAttrib(1000.0f) });
            hkDataStore.Config.SetAttributes("Camera.NearClip", new Attribute[] { new hkExposeToUserAttrib(), new hkDescriptionAttrib("Specifies near clip plane distance for HAT camera."), new hkDefaultAttrib(0.1f) });
            // This flag gates both directions for the six Camera.From and Camera.To keys:
            // SetViewportOptions reads them only when it is true, and GetCameraOptions writes them
            // only when it is true.
            hkDataStore.Config.SetAttributes("Camera.PreserveLocationBetweenSessions", new Attribute[]
            {
                new hkExposeToUserAttrib("Save Location"),
                new hkDescriptionAttrib("If enabled, the camera location and orientation are saved/loaded with the project."),
                new hkDefaultAttrib(true)
            });
            // The position keys are not exposed to the user. Their storage goes through
            // CameraStorageCallback, which rounds floats to four decimal places. The defaults
            // place the eye at (10, 10, 10), looking at the origin.
            hkDataStore.Config.SetAttributes("Camera.FromX", new Attribute[] { new hkDefaultAttrib(10.0f), new hkCustomStorageCallbackAttrib(CameraStorageCallback) });
            hkDataStore.Config.SetAttributes("Camera.FromY", new Attribute[] { new hkDefaultAttrib(10.0f), new hkCustomStorageCallbackAttrib(CameraStorageCallback) });
            hkDataStore.Config.SetAttributes("Camera.FromZ", new Attribute[] { new hkDefaultAttrib(10.0f), new hkCustomStorageCallbackAttrib(CameraStorageCallback) });
            hkDataStore.Config.SetAttributes("Camera.ToX", new Attribute[] { new hkDefaultAttrib(0.0f), new hkCustomStorageCallbackAttrib(CameraStorageCallback) });
            hkDataStore.Config.SetAttributes("Camera.ToY", new Attribute[] { new hkDefaultAttrib(0.0f), new hkCustomStorageCallbackAttrib(CameraStorageCallback) });
            hkDataStore.Config.SetAttributes("Camera.ToZ", new Attribute[] { new hkDefaultAttrib(0.0f), new hkCustomStorageCallbackAttrib(CameraStorageCallback) });
            // SetViewportOptions switches to this camera type when the name is non-empty and
            // Options is not null. The empty-string Options default passes that null check, so the
            // default camera type is still applied.
            hkDataStore.Config.SetAttributes("Camera.TypeName", new Attribute[] { new hkDefaultAttrib("hkOrbitCamera") });
            hkDataStore.Config.SetAttributes("Camera.Options", new Attribute[] { new hkDefaultAttrib(string.Empty) });

            hkDataStore.Config.SetAttributes("Playback.TreadmillAccumulateMotionEnabled", new Attribute[] { new hkDefaultAttrib(true) });
            // SetVdbFrontEndOptions sets the environment's base timestep to 1 divided by this
            // value. At 30 the step is about 0.0333 seconds. The range starts at 1 rather than 0.
            hkDataStore.Config.SetAttributes("Playback.SamplesPerSecond",
                new Attribute[] { 
                 new hkExposeToUserAttrib(), 
                 new hkDescriptionAttrib("Defines the number of times the viewport is refreshed per second."),
                 new hkDefaultAttrib(30), 
                 new hkIntRangeAttrib(1, 1000) });
            hkDataStore.Config.SetAttributes("Playback.TimeMultiplier",
                    new Attribute[] {
                 new hkExposeToUserAttrib(), 
                 new hkDescriptionAttrib("Applies a multiplier to the timer affecting simulation recording."),
                 new hkDefaultAttrib(1.0f), 
                 new hkFloatRangeAttrib(0.01f, 1000.0f) });
            // The default is the enum member's name as a string, so the stored value is text and
            // the enum attribute lists the names of hkTimeDisplayUnit.
            hkDataStore.Config.SetAttributes("Playback.TimeDisplayUnits",
                new Attribute[] { 
                    new hkExposeToUserAttrib(), 
                    new hkDescriptionAttrib("Specifies whether time is displayed in frames or seconds."),
                    new hkDefaultAttrib(hkTimeDisplayUnit.Frames.ToString()), 
                    new hkEnumAttrib(typeof(hkTimeDisplayUnit))});
            // SetVdbFrontEndOptions enables looping playback only when hkDataStore.PlaybackMode
            // equals PlaybackModes.Loop.
            hkDataStore.Config.SetAttributes("Playback.PlaybackMode",
                new Attribute[] { 
                    new hkExposeToUserAttrib(), 
                    new hkDescriptionAttrib("Determines if animations or the cache single-play and stop - or loop over and over." ),
                    new hkDefaultAttrib(hkDataStore.PlaybackModes.Loop.ToString()), 
                    new hkEnumAttrib(typeof(hkDataStore.PlaybackModes))});
            // This value is copied to frontEnd.AlwaysRecord through a (bool) cast.
            hkDataStore.Config.SetAttributes("Playback.AlwaysRecord",
                new Attribute[] { 
                    new hkExposeToUserAttrib(), 
                    new hkDescriptionAttrib("If checked, all simulation will go straight to the cache."),
                    new hkDefaultAttrib(false), 
                 });
            hkDataStore.Config.SetAttributes("Playback.ThrottleWhileInBackground",
                new Attribute[] { 
                    new hkExposeToUserAttrib(),
                    new hkDescriptionAttrib("If checked, HAT will throttle its CPU usage while not in focus."),
                    new hkDefaultAttrib(false),
                    new hkMachineAttrib()
                });


            hkDataStore.Config.SetAttributes("Playback.ResetCharacterPositionDuringPreview",
              new Attribute[] { 
                new hkDefaultAttrib(true), 
                new hkExposeToUserAttrib(), 
                new hkDescriptionAttrib("If enabled, the character's position will be reset when an animation loops during preview."),
                new hkMachineAttrib()
              });

            // SetVdbFrontEndOptions recognizes three strings for this key. GetVdbFrontEndOptions
            // writes back only "AccumulateMotionOn" or "AccumulateMotionOff", so
            // "AccumulateMotionOnWithTreadmill" becomes "AccumulateMotionOn" after a round trip.
            hkDataStore.Config.SetAttributes("Viewport.AccumulateMotion",
                new Attribute[] { 
                    new hkDefaultAttrib("AccumulateMotionOn"), 
                 });
            hkDataStore.Config.SetAttributes("Viewport.DisplayAxisTripod",
                new Attribute[] { 
                    new hkDefaultAttrib(true), 
                 });
            hkDataStore.Config.SetAttributes("Viewport.ShowGrid",
                new Attribute[] { 
                    new hkDefaultAttrib(true), 
                 });
            hkDataStore.Config.SetAttributes("Viewport.DisplayOrigin",
                new Attribute[] { 
                    new hkDefaultAttrib(true), 
                 });
            hkDataStore.Config.SetAttributes("Viewport.RenderWireframe",
                new Attribute[] { 
                    new hkDefaultAttrib(false), 
                 });
            hkDataStore.Config.SetAttributes("Viewport.RenderFlashlightShadows",
                new Attribute[] { 
                    new hkDefaultAttrib(false), 
                 });
            // The default is a string array. SetVdbFrontEndOptions reads it with "as string[]", so
            // a stored value of another type yields null instead of throwing.
            hkDataStore.Config.SetAttributes("Viewport.DefaultViewers",
                new Attribute[] { 
                    new hkDefaultAttrib(
                        new string[] { "Behavior Characters", "Behavior World From Model" }), 
                 });
        }

        /// <summary>
        /// Apply front-end viewport options.
        /// </summary>
        public static void SetVdbFrontEndOptions(hkVdbFrontEnd frontEnd, Havok.hbtEnvironment environment)
        {
            // The up-axis vector is computed once here. It is used for the grid orientation and
            // for frontEnd.UpAxis below.
            Havok.Graphics.hkgVector3CLR upAxis = hkStringToMathTypeUtils.GetUnitVector3FromAxisLetter((string)hkDataStore.Config.GetValue("Viewport.UpAxis"));
            // These unboxing casts need the stored value to have exactly the registered type, for
            // example a float for GridSize and an int for GridSubdivisionsPerSide.
            frontEnd.Grid.GridSize = (float)hkDataStore.Config.GetValue("Viewport.GridSize");
            frontEnd.Grid.NumCellsPerSide = (int)hkDataStore.Config.GetValue("Viewport.GridSubdivisionsPerSide");

            // A unit vector from an axis letter has exactly one component of magnitude 1, so only
            // one branch runs. X up gives YZ, Y up gives XZ, Z up gives XY. If no component
            // matches, the grid keeps its previous orientation.
            if (Math.Abs(upAxis[0]) == 1.0f)
            {
                frontEnd.Grid.Orientation = hkGrid.GridOrientation.YZ;
            }
            else if (Math.Abs(upAxis[1]) == 1.0f)
            {
                frontEnd.Grid.Orientation = hkGrid.GridOrientation.XZ;
            }
            else if (Math.Abs(upAxis[2]) == 1.0f)
            {
                frontEnd.Grid.Orientation = hkGrid.GridOrientation.XY;
            }

            frontEnd.DisplayAxis = (bool)hkDataStore.Config.GetValue("Viewport.DisplayAxisTripod");
            frontEnd.DisplayGrid = (bool)hkDataStore.Config.GetValue("Viewport.ShowGrid");
            frontEnd.DisplayOrigin = (bool)hkDataStore.Config.GetValue("Viewport.DisplayOrigin");
            // Both "AccumulateMotionOn" and "AccumulateMotionOnWithTreadmill" set true, so the
            // treadmill variant is not passed on separately. An unrecognized string leaves
            // AccumulateMotion at its previous value.
            string accumulateMotion = (string)hkDataStore.Config.GetValue("Viewport.AccumulateMotion");
            if (accumulateMotion == "AccumulateMotionOn")
            {
                frontEnd.AccumulateMotion = true;
            }
            else if (accumulateMotion == "AccumulateMotionOff")
            {
                frontEnd.AccumulateMotion = false;
            }
            else if (accumulateMotion == "AccumulateMotionOnWithTreadmill")
            {
                frontEnd.AccumulateMotion = true;
            }


            frontEnd.PlaybackSamplesPerSecond = (int)hkDataStore.Config.GetValue("Playback.SamplesPerSecond");            
            frontEnd.PlaybackSpeedMultiplier = (float)hkDataStore.Config.GetValue("Playback.TimeMultiplier");
            // The helper maps Seconds to Seconds and every other unit to Frames.
            frontEnd.TimeDisplayUnits = GetPlaybackControlTimeDisplayUnit(hkDataStore.TimeDisplayUnits);
            frontEnd.LoopingPlaybackEnabled = (hkDataStore.PlaybackMode == hkDataStore.PlaybackModes.Loop);
            // DefaultViewers and, further down, EnabledViewers are both set from the same key.
            // GetVdbFrontEndOptions writes EnabledViewers back into that key, so the viewers
            // enabled at save time become the defaults on the next load.
            frontEnd.DefaultViewers = hkDataStore.Config.GetValue("Viewport.DefaultViewers") as string[];
            frontEnd.ShadowsEnabled = (bool)hkDataStore.Config.GetValue("Viewport.RenderFlashlightShadows");
            frontEnd.WireframeEnabled = (bool)hkDataStore.Config.GetValue("Viewport.RenderWireframe");
            frontEnd.MaxMovieSize = (float)hkDataStore.Config.GetValue("Viewport.MaximumCacheSize");
            frontEnd.AlwaysRecord = (bool)hkDataStore.Config.GetValue("Playback.AlwaysRecord");
            frontEnd.EnabledViewers = hkDataStore.Config.GetValue("Viewport.DefaultViewers") as string[];
            frontEnd.UpAxis = upAxis;
            // Only the sign of ZoomScale changes and its magnitude is kept. For example, 1.5
            // becomes -1.5 when reversed. Because Math.Abs is applied first, repeating the call
            // with the same setting gives the same result instead of flipping back.
            frontEnd.ZoomScale = (bool)hkDataStore.Config.GetValue("General.ReverseZoomDirection")
                ? -Math.Abs(frontEnd.ZoomScale)
                : Math.Abs(frontEnd.ZoomScale);
            // Without an environment, the timestep, the physics floor and the world size steps are
            // all skipped.
            if (null != environment)
            {
                // This divides by the sample rate read above, for example 1 / 60 = 0.01667.
                environment.setBaseTimestep(1.0f / frontEnd.PlaybackSamplesPerSecond);
                frontEnd.EnablePhysicsFloor = (bool)hkDataStore.Config.GetValue("Viewport.PhysicsFloor");

                // The struct pairs the environment with the flag just read. The floor is enabled
                // or disabled on every call according to that flag, whatever its earlier state.
                PhysicsFloor physicsFloor;
                physicsFloor.m_environment = environment;
                physicsFloor.m_isEnabled = frontEnd.EnablePhysicsFloor;
                if (physicsFloor.m_isEnabled == true)
                {
                    physicsFloor.m_environment.enableFloor();
                }
                else
                {
                    physicsFloor.m_environment.disableFloor();
                }
                // The physics world is resized only while playback is stopped. The exact float
                // comparison skips the resize when the stored size equals the current one.
                if (frontEnd.PlaybackController.IsStopped() == true)
                {
                    string upAxisStr = ((string)hkDataStore.Config.GetValue("Viewport.UpAxis"));
                    float newWorldSize = (float)hkDataStore.Config.GetValue("Viewport.PhysicsWorldSize");
                    float currentWorldSize = environment.getPhysicsWorldSize();
                    if (newWorldSize != currentWorldSize)
                    {
                        // The size is read from the store again here and equals newWorldSize. The
                        // up axis is rebuilt from the same axis letter used for the grid.
                        environment.resizePhysicsWorld(
                            (float)hkDataStore.Config.GetValue("Viewport.PhysicsWorldSize"),
                            hkStringToMathTypeUtils.GetUnitVector3FromAxisLetter(upAxisStr));
                    }
                }
            }
        }

        /// <summary>
        /// When storing camera config data, round the float values to four decimal places.
        /// </summary>
        public static object CameraStorageCallback( hkDataStoreConfig config, string name, object value )
        {
            // Non-float values pass through unchanged. A float is widened to double, rounded to
            // four places by Math.Round (which rounds midpoints to even by default), and narrowed
            // back. For example, 1.234567 becomes 1.2346, held as the nearest float.
            if( value is float )
            {
                return (float)System.Math.Round((float)value, 4);
            }
            else
            {
                return value;
            }
        }

        /// <summary>
        /// Fetch options from the front end.
        /// </summary>
        public static void GetVdbFrontEndOptions(hkVdbFrontEnd frontEnd)
        {
            // This is the reverse of SetVdbFrontEndOptions for the keys the user can change
            // through the front end. Each value is boxed with its property's type, for example
            // GridSize as a float, which matches the casts used when the values are read back.
            hkDataStore.Config.SetValue("Viewport.GridSize", frontEnd.Grid.GridSize);
            hkDataStore.Config.SetValue("Viewport.GridSubdivisionsPerSide", frontEnd.Grid.NumCellsPerSide);
            hkDataStore.Config.SetValue("Viewport.DisplayAxisTripod", frontEnd.DisplayAxis);
            hkDataStore.Config.SetValue("Viewport.ShowGrid", frontEnd.DisplayGrid);
            hkDataStore.Config.SetValue("Viewport.DisplayOrigin", frontEnd.DisplayOrigin);
            // Only the boolean survives, so this write collapses the treadmill variant to
            // "AccumulateMotionOn".
            hkDataStore.Config.SetValue("Viewport.AccumulateMotion", (frontEnd.AccumulateMotion ? "AccumulateMotionOn" : "AccumulateMotionOff"));
            hkDataStore.Config.SetValue("Playback.SamplesPerSecond", frontEnd.PlaybackSamplesPerSecond);
            hkDataStore.Config.SetValue("Playback.TimeMultiplier", frontEnd.PlaybackSpeedMultiplier);
            // The currently enabled viewers are stored as the default viewer list.
            hkDataStore.Config.SetValue("Viewport.DefaultViewers", frontEnd.EnabledViewers);
            hkDataStore.Config.SetValue("Viewport.RenderFlashlightShadows", frontEnd.ShadowsEnabled);
            hkDataStore.Config.SetValue("Viewport.RenderWireframe", frontEnd.WireframeEnabled);
            hkDataStore.Config.SetValue("Viewport.PhysicsFloor", frontEnd.EnablePhysicsFloor);

        }

        /// <summary>
        /// Apply camera and viewport options to the viewport control.
        /// </summary>
        public static void SetViewportOptions(hkVdbFrontEnd frontEnd, hkViewportControl viewport)
        {
            // With firstTime false, the camera keeps its current eye and target unless saved
            // locations override them.
            SetViewportOptions(frontEnd, viewport, false);
        }

        /// <summary>
        /// Apply camera and viewport options to the viewport control.
        /// </summary>
        /// <param name="firstTime">Should be set to true if setting the position for the first time.</param>
        public static void SetViewportOptions(hkVdbFrontEnd frontEnd, hkViewportControl viewport, bool firstTime)
        {
            // Nothing is applied when there is no viewport control, or when it reports a null
            // underlying viewport.
            if( null==viewport || viewport.IsViewportNull ) return;

            Havok.Graphics.hkgDisplayContextCLR displayContext = viewport.DisplayContext;
            string cameraClassName = hkDataStore.Config.GetValue("Camera.TypeName") as string;
            string cameraOptions   = hkDataStore.Config.GetValue("Camera.Options") as string;
            // The camera type is switched only when a non-empty type name is stored and the
            // options string is not null. An empty options string is still accepted. The
            // switch comes first, so the settings below go to the camera switched to.
            if( !string.IsNullOrEmpty( cameraClassName ) && null != cameraOptions)
            {
                frontEnd.SetCameraWithOptions(cameraClassName, cameraOptions);
            }
            hkViewportCamera cam = viewport.Camera;
            
            // An unrecognized string leaves the camera's handedness as it was. The handedness is
            // read back from the camera below, not from this string.
            string handednessModeString = (string)hkDataStore.Config.GetValue("Viewport.CoordinateSystem");
            if( handednessModeString == "Right-handed" )
                cam.setHandednessMode(Havok.Graphics.hkgCameraCLR.HandednessMode.HandednessModeRight);
            else if( handednessModeString == "Left-handed" )
                cam.setHandednessMode(Havok.Graphics.hkgCameraCLR.HandednessMode.HandednessModeLeft);

            Havok.Graphics.hkgVector3CLR upAxis = hkStringToMathTypeUtils.GetUnitVector3FromAxisLetter((string)hkDataStore.Config.GetValue("Viewport.UpAxis"));
            Havok.Graphics.hkgVector3CLR forwardAxis = hkStringToMathTypeUtils.GetUnitVector3FromAxisLetter((string)hkDataStore.Config.GetValue("Viewport.ForwardAxis"));
            Havok.Graphics.hkgVector3CLR sideAxis = new Havok.Graphics.hkgVector3CLR();
            // Swapping the cross-product operands negates the result, so left-handed mode gets the
            // side vector opposite to the one right-handed mode gets, for the same up and forward
            // axes.
            if (cam.getHandednessMode() == Havok.Graphics.hkgCameraCLR.HandednessMode.HandednessModeRight)
            {
                sideAxis.setCross(forwardAxis, upAxis);
            }
            else
            {
                sideAxis.setCross(upAxis, forwardAxis);
            }
            
            Havok.Graphics.hkgVector3CLR from = new Havok.Graphics.hkgVector3CLR();
            // On first use, the eye is placed at 10 times the sum of the forward, up and side unit
            // vectors. With forward X and up Z, that is 10 along X and Z and plus or minus 10
            // along Y, depending on handedness.
            if (firstTime)
            {
                from.add(forwardAxis);
                from.add(upAxis);
                from.add(sideAxis);
                from.mult(10);
            }
            else
            {
                from = cam.getFrom();
            }

            // On first use the target is the origin. Otherwise the camera's current target is
            // kept.
            Havok.Graphics.hkgVector3CLR to = new Havok.Graphics.hkgVector3CLR();
            if (firstTime)
            {
                to.setZero();
            }
            else
            {
                to = cam.getTo();
            }


            // Saved locations override both the first-time and the current positions. The eye and
            // the target are checked separately, and each is applied only when all three of its
            // components exist.
            if (hkDataStore.Config.ValueExists("Camera.PreserveLocationBetweenSessions") && (bool)(hkDataStore.Config["Camera.PreserveLocationBetweenSessions"]) == true)
            {
                if (hkDataStore.Config.ValueExists("Camera.FromX") &&
                    hkDataStore.Config.ValueExists("Camera.FromY") &&
                    hkDataStore.Config.ValueExists("Camera.FromZ"))
                {
                    from.set((float)hkDataStore.Config["Camera.FromX"],
                        (float)hkDataStore.Config["Camera.FromY"],
                        (float)hkDataStore.Config["Camera.FromZ"]);
                }

                if (hkDataStore.Config.ValueExists("Camera.ToX") &&
                    hkDataStore.Config.ValueExists("Camera.ToY") &&
                    hkDataStore.Config.ValueExists("Camera.ToZ"))
                {
                    to.set((float)hkDataStore.Config["Camera.ToX"],
                        (float)hkDataStore.Config["Camera.ToY"],
                        (float)hkDataStore.Config["Camera.ToZ"]);
                }
            }


            // The up vector, eye and target are all set before computeModelView rebuilds the view.
            // The projection settings follow afterwards.
            cam.setUp(upAxis);
            cam.setFrom(from);
            cam.setTo(to);
            cam.computeModelView(false);
            cam.setFOV((float)hkDataStore.Config.GetValue("Camera.FieldOfView"));
            cam.setFar((float)hkDataStore.Config.GetValue("Camera.FarClip"));
            cam.setNear((float)hkDataStore.Config.GetValue("Camera.NearClip"));

            float ambientLevel = (float)hkDataStore.Config.GetValue("Viewport.AmbientLevel");
            // Lighting is rebuilt from the grid size, the derived axes and the stored ambient
            // level.
            frontEnd.SetupDefaultLighting(frontEnd.Grid.GridSize, upAxis, forwardAxis, ambientLevel);
 
            // Convert.ToSingle accepts any convertible numeric value, unlike an unboxing cast. The
            // (int) cast then drops the fraction, so 5.9 becomes 5.
            float newShadowBounds = System.Convert.ToSingle(hkDataStore.Config.GetValue("Viewport.MinimumShadowDistance"));
            frontEnd.ShadowBounds = (int)newShadowBounds;

            // The using block disposes the viewport wrapper returned for the current viewport
            // after the culling state has been set.
            using (Havok.Graphics.hkgViewportCLR vp = displayContext.getCurrentViewport())
            {
                string backfaceCulling = (string)hkDataStore.Config.GetValue("Viewport.BackfaceCullingMode"); 

                // Clockwise and counter-clockwise set the cull flag with OR and then choose the
                // mode. "None" clears only the flag and leaves the mode unchanged. An unrecognized
                // string changes neither.
                if ("Clockwise" == backfaceCulling)
                {
                    vp.setDesiredState(vp.getDesiredState() | Havok.Graphics.hkgDisplayContextCLR.EnabledState.stateCullFaces);
                    vp.setDesiredCullFaceMode(Havok.Graphics.hkgDisplayContextCLR.CullFaceMode.modeCullClockwiseFaces);
                }
                else if ("Counter-clockwise" == backfaceCulling)
                {
                    vp.setDesiredState(vp.getDesiredState() | Havok.Graphics.hkgDisplayContextCLR.EnabledState.stateCullFaces);
                    vp.setDesiredCullFaceMode(Havok.Graphics.hkgDisplayContextCLR.CullFaceMode.modeCullCounterClockwiseFaces);
                }
                else if ("None" == backfaceCulling)
                {
                    vp.setDesiredState(vp.getDesiredState() & ~Havok.Graphics.hkgDisplayContextCLR.EnabledState.stateCullFaces);
                }

                // The stored mode is expressed in right-handed terms. A left-handed camera swaps
                // the cull mode, and GetViewportOptions undoes the same swap before saving. This
                // swap also applies when culling is "None", acting on whatever mode is currently
                // set.
                if (cam.getHandednessMode() == Havok.Graphics.hkgCameraCLR.HandednessMode.HandednessModeLeft)
                {
                    vp.setDesiredCullFaceMode((vp.getDesiredCullFaceMode() == Havok.Graphics.hkgDisplayContextCLR.CullFaceMode.modeCullClockwiseFaces) ?
                        Havok.Graphics.hkgDisplayContextCLR.CullFaceMode.modeCullCounterClockwiseFaces :
                        Havok.Graphics.hkgDisplayContextCLR.CullFaceMode.modeCullClockwiseFaces);
                }
            }
        }

        /// <summary>
        /// Fetch camera options from the viewport control.
        /// </summary>
        public static void GetCameraOptions(hkVdbFrontEnd frontEnd)
        {
            // This gives an early return when there is no viewport or camera to read from.
            hkViewportControl viewport = frontEnd.Viewport;

            if (null == viewport || null == viewport.Camera)
                return;

            Havok.Graphics.hkgVector3CLR eye = viewport.Camera.getFrom();
            Havok.Graphics.hkgVector3CLR to = viewport.Camera.getTo();

            // When preservation is off, the saved eye and target keys keep their earlier values.
            if (hkDataStore.Config.ValueExists("Camera.PreserveLocationBetweenSessions") &&
                (bool)hkDataStore.Config.GetValue("Camera.PreserveLocationBetweenSessions") == true)
            {
                hkDataStore.Config.SetValue("Camera.FromX", eye.X);
                hkDataStore.Config.SetValue("Camera.FromY", eye.Y);
                hkDataStore.Config.SetValue("Camera.FromZ", eye.Z);
                hkDataStore.Config.SetValue("Camera.ToX", to.X);
                hkDataStore.Config.SetValue("Camera.ToY", to.Y);
                hkDataStore.Config.SetValue("Camera.ToZ", to.Z);
            }
            // The field of view and the clip distances are always written back, as floats from the
            // camera getters.
            hkDataStore.Config.SetValue("Camera.FieldOfView", viewport.Camera.getFOV());
            hkDataStore.Config.SetValue("Camera.FarClip", viewport.Camera.getFar());
            hkDataStore.Config.SetValue("Camera.NearClip", viewport.Camera.getNear());


            string cameraClassName;
            string cameraOptions;
            // The active camera type and its options are saved so that SetViewportOptions can
            // switch back to the same camera.
            frontEnd.GetCameraWithOptions(out cameraClassName, out cameraOptions);
            hkDataStore.Config.SetValue("Camera.TypeName", cameraClassName);
            hkDataStore.Config.SetValue("Camera.Options", cameraOptions);
        }
        
        /// <summary>
        /// Fetch viewport and camera options from the viewport control.
        /// </summary>
        public static void GetViewportOptions(hkVdbFrontEnd frontEnd)
        {
            // The null check covers only the viewport and its display context. The camera is
            // accessed later without its own check.
            hkViewportControl viewport = frontEnd.Viewport;

            if( null == viewport || null == viewport.DisplayContext )
                return;

            using (Havok.Graphics.hkgViewportCLR vp = viewport.ViewportCLR)
            {
                // The cull flag is tested with a bitwise AND. When it is set, the mode is
                // converted back to right-handed terms, and any mode other than clockwise is saved
                // as "Counter-clockwise". When it is clear, "None" is saved.
                if (0 < (vp.getDesiredState() & Havok.Graphics.hkgDisplayContextCLR.EnabledState.stateCullFaces))
                {
                    Havok.Graphics.hkgDisplayContextCLR.CullFaceMode cullmode = vp.getDesiredCullFaceMode();
                    if (viewport.Camera.getHandednessMode() == Havok.Graphics.hkgCameraCLR.HandednessMode.HandednessModeLeft)
                    {
                        cullmode = (cullmode == Havok.Graphics.hkgDisplayContextCLR.CullFaceMode.modeCullClockwiseFaces) ?
                            Havok.Graphics.hkgDisplayContextCLR.CullFaceMode.modeCullCounterClockwiseFaces :
                            Havok.Graphics.hkgDisplayContextCLR.CullFaceMode.modeCullClockwiseFaces;

                    }
                    hkDataStore.Config.SetValue("Viewport.BackfaceCullingMode",
                                            (cullmode == Havok.Graphics.hkgDisplayContextCLR.CullFaceMode.modeCullClockwiseFaces)
                                            ? "Clockwise" : "Counter-clockwise");
                }
                else
                {
                    hkDataStore.Config.SetValue("Viewport.BackfaceCullingMode", "None");
                }
            }

            // Any handedness other than left is saved as "Right-handed".
            hkDataStore.Config.SetValue("Viewport.CoordinateSystem", 
                (viewport.Camera.getHandednessMode() == Havok.Graphics.hkgCameraCLR.HandednessMode.HandednessModeLeft)
                ? "Left-handed" : "Right-handed");

            // The integer ShadowBounds is converted to a float, so the key keeps the float type
            // that SetViewportOptions reads back.
            hkDataStore.Config.SetValue("Viewport.MinimumShadowDistance", (float)frontEnd.ShadowBounds);
            // This stores the key's current value again unchanged. The (float) cast requires that
            // the value already is a float.
            hkDataStore.Config.SetValue("Viewport.AmbientLevel", (float)hkDataStore.Config.GetValue("Viewport.AmbientLevel"));

            // The front end's current up vector is converted back to an axis letter, which is the
            // form SetVdbFrontEndOptions and SetViewportOptions expect.
            string upKey = hkStringToMathTypeUtils.GetAxisLetterFromUnitVector3(frontEnd.GetUpAxis());
            hkDataStore.Config.SetValue("Viewport.UpAxis", upKey);

            // Camera settings are saved last. GetCameraOptions repeats its own viewport and camera
            // null checks.
            GetCameraOptions(frontEnd);
        }

        /// <summary>
        /// This struct is a local pairing of an environment and its floor flag, filled in and used
        /// only inside SetVdbFrontEndOptions.
        /// </summary>
        private struct PhysicsFloor
        {
            public Havok.hbtEnvironment m_environment;
            public bool m_isEnabled;
        }

        /// <summary>
        /// This maps the store's time unit to the playback control's own enum of the same name.
        /// </summary>
        private static hkPlaybackControl.hkTimeDisplayUnit GetPlaybackControlTimeDisplayUnit(hkTimeDisplayUnit unit)
        {
            switch (unit)
            {
                case hkTimeDisplayUnit.Seconds:
                    {
                        return hkPlaybackControl.hkTimeDisplayUnit.Seconds;
                    }
                // Frames and any value outside the named members both map to Frames.
                case hkTimeDisplayUnit.Frames:
                default:
                    {
                        return hkPlaybackControl.hkTimeDisplayUnit.Frames;
                    }
            }
        }
    }
}
