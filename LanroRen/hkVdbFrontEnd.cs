/*
 * Hosts a viewport, a menu strip and a playback timeline for a visual-debugger client, and builds
 * that client, its behavior client and a set of handlers that each take this control as their
 * owner. The constructor connects the timeline buttons to both the playback handler and a
 * preview-timeline utility. It also connects client events back to the timeline, so frame counts
 * and elapsed time stay in step. When the control is built without a window, the display, camera,
 * pick and AI handlers stay null, which is why most members test them first. Render draws the
 * scene, moves the grid to the selected character and sends camera values to the behavior client.
 * Dispose disconnects the client before it tears down the handlers, then the client, the behavior
 * client and the viewport.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Drawing;
using VdbLib;
using CustomControls;
using Color = System.Drawing.Color;
using Havok.Graphics;
using Havok;

namespace LanroRen
{
	/// <summary>
	/// Summary description for VdbFrontEnd.
	/// </summary>
	public class hkVdbFrontEnd : UserControl
	{
		/// <summary>
		/// Created in the constructor with the viewport's display context, or with a null context
		/// when no window is shown; it also produces m_behaviorClient and is disposed after every
		/// handler that uses it.
		/// </summary>
		private hbtVdbClient m_vdbClient;
		/// <summary>
		/// Obtained from m_vdbClient.createBehaviorClient(); it holds the selected character id,
		/// where ulong.MaxValue means no character is selected.
		/// </summary>
		private hbtBehaviorClient m_behaviorClient;
		/// <summary>
		/// Null when the control is built without a window, so code here checks it before clearing
		/// immediate-mode data or touching the display world.
		/// </summary>
		private hkVdbDisplayHandler m_displayHandler;
		private hkVdbPickHandler m_pickHandler;
		private hkVdbAiControlHandler m_aiControlHandler;
		/// <summary>
		/// Null without a window; each camera forwarding method below then does nothing or returns
		/// a default.
		/// </summary>
		private hkVdbCameraHandler m_cameraHandler;
		private hkVdbPluginHandler m_pluginHandler;
		private hkVdbCharacterVisibilityHandler m_characterVisibilityHandler;
		private hkVdbScriptHandler m_scriptHandler;
		private hkVdbConnectionHandler m_connectionHandler;
		private hkVdbPlaybackHandler m_playbackController;
		private hkVdbSimulationHandler m_simulationHandler;
		/// <summary>
		/// Receives the same step, jump, frame and speed events as m_playbackController, and
		/// reports local time changes, which are written to the selected character's root
		/// generator.
		/// </summary>
		private hkOverrideTimelineUtil m_scrubAnimationUtil;
        /// <summary>
        /// Registered with Application.AddMessageFilter so key presses reach OnGlobalKeyDown
        /// whichever child control has focus; Dispose removes it again.
        /// </summary>
        private hkGlobalEventHandler m_globalInputEventHandler;
        /// <summary>
        /// Created before the display handler exists; it is added to the display world in the
        /// constructor and re-added in Render whenever the Grid item is checked but the grid has no
        /// display world.
        /// </summary>
        private hkGrid m_grid;

		/// <summary>
		/// For Demo project.
		/// </summary>
		public hbtVdbClient VdbClient
		{
			get
			{
				return m_vdbClient;
			}
		}

		/// <summary>
		/// For Demo project.
		/// </summary>
		public hbtBehaviorClient BehaviorClient
		{
			get
			{
				return m_behaviorClient;
			}
		}

		internal hkVdbDisplayHandler DisplayHandler
		{
			get
			{
				return m_displayHandler;
			}
		}

		internal hkVdbPickHandler PickHandler
		{
			get
			{
				return m_pickHandler;
			}
		}

		/// <summary>
		/// For Demo project.
		/// </summary>
		public hkVdbAiControlHandler AiControlHandler
		{
			get
			{
				return m_aiControlHandler;
			}
		}

		internal hkVdbCameraHandler CameraHandler
		{
			get
			{
				return m_cameraHandler;
			}
		}

		internal hkVdbPluginHandler PluginHandler
		{
			get
			{
				return m_pluginHandler;
			}
		}

		internal hkVdbCharacterVisibilityHandler CharacterVisibilityHandler
		{
			get
			{
				return m_characterVisibilityHandler;
			}
		}

        /// <summary>
        /// For Demo project.
        /// </summary>
		public hkVdbScriptHandler ScriptHandler
		{
			get
			{
				return m_scriptHandler;
			}
		}

        /// <summary>
        /// For Demo project.
        /// </summary>
        public hkVdbConnectionHandler ConnectionHandler
        {
            get
            {
                return m_connectionHandler;
            }
        }

        /// <summary>
        /// For Demo project.
        /// </summary>
		public hkVdbPlaybackHandler PlaybackController
		{
			get
			{
				return m_playbackController;
			}
		}

        /// <summary>
        /// For Demo project.
        /// </summary>
        public hkVdbSimulationHandler SimulationHandler
        {
            get
            {
                return m_simulationHandler;
            }
        }

		/// <summary>
		/// For Demo project.
		/// </summary>
		public hkPlaybackControl PlaybackControl
		{
			get
			{
				return m_playbackControl;
			}
		}

        /// <summary>
        /// For Demo project.
        /// </summary>
		public ulong SelectedCharacterId
		{
			get
			{
				// Reads straight from the behavior client, so it is ulong.MaxValue whenever no
				// character is selected; Render and the timeline callbacks rely on that value.
				return m_behaviorClient.selectedCharacterId;
			}

		}

		/// <summary>
		/// For Demo project.
		/// </summary>
		public hkGrid Grid
		{
			get
			{
				return m_grid;
			}

		}

		/// <summary>
		/// For Demo project.
		/// </summary>
		public hkViewportControl Viewport
		{
			get
			{
				return m_viewport;
			}

		}

		public string SelectedGeneratorName{ get; set; }

		/// <summary>
		/// Starts as an empty delegate so the options button can invoke it without a null check;
		/// hosts replace it or add to it.
		/// </summary>
		public EventHandler OnOptionsButtonClick = delegate (object b, EventArgs e)
			{
			};

		public delegate void ButtonClickCallback();
		/// <summary>
		/// Same pattern as OnOptionsButtonClick: the empty default lets
		/// SimulateFromRootButtonClicked invoke it without checking for null.
		/// </summary>
		public ButtonClickCallback OnSimulateFromRoot = delegate()
			{
			};

		/// <summary>
		/// Creates the front end.
		/// </summary>
		public hkVdbFrontEnd( bool showPlaybackControl, bool showWindow )
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// The viewport control always exists after InitializeComponent, but it is only
			// initialized for rendering here; Render and the display menu handlers test
			// IsViewportNull to cover the other case.
			if (showWindow)
			{
				//
				// Initialize the rendering
				//
				m_viewport.Initialize();
				m_viewport.MouseMove += delegate (object sender, MouseEventArgs args)
				{
					hkVdbSetOptionsUtil.GetCameraOptions(this);
				};
			}

			//
			// Setup the debug display world
			//
			m_grid = new hkGrid(hkGrid.GridOrientation.XZ,1.0f,10, 5);


			//
			// Setup the references
			//
			if (showWindow)
			{
				m_vdbClient = new hbtVdbClient( m_viewport.DisplayContext );
			}
			else
			{
				// The cast selects the constructor overload that takes a display context, so the
				// client is created with no display at all.
				m_vdbClient = new hbtVdbClient((hkgDisplayContextCLR)null);
			}

            // Both shader search paths are built relative to the executable's folder and
            // normalized by GetFullPath; the shared demo shader library is added before the local
            // Shaders folder.
            string defaultShaderDir = Path.GetFullPath(System.IO.Path.GetDirectoryName(Application.ExecutablePath) +
                                                         "/../../../../../../Demo/Demos/Resources/Common/ShaderLib/");
            m_vdbClient.addShaderSearchPath(defaultShaderDir);

            string shaderDir = Path.GetFullPath(System.IO.Path.GetDirectoryName(Application.ExecutablePath) + "/../../Shaders/");
            m_vdbClient.addShaderSearchPath(shaderDir);
			
			// Must follow client creation, since the behavior client comes from it; the character
			// visibility handler below takes both.
			m_behaviorClient = m_vdbClient.createBehaviorClient();

			if (showWindow)
			{
				// The camera handler starts with Z as its up axis; the UpAxis property can change
				// it later.
				hkgVector3CLR defaultUpAxis = new hkgVector3CLR();
				defaultUpAxis.set(0,0,1);

				m_displayHandler = new hkVdbDisplayHandler( this );
				m_cameraHandler = new hkVdbCameraHandler( this, defaultUpAxis);
				m_pickHandler = new hkVdbPickHandler( this );
				m_aiControlHandler = new hkVdbAiControlHandler( this );
				// The grid is shown from the start, which matches the checked state that
				// InitializeComponent gives the Grid menu item.
				m_displayHandler.DisplayWorld.AddUserRenderDisplayObject(m_grid);
			}

            // These handlers are built with or without a window; the plugin handler comes before
            // the character visibility handler because that handler receives it.
            m_pluginHandler = new hkVdbPluginHandler( this );
            m_playbackController = new hkVdbPlaybackHandler( this );
			m_scriptHandler = new hkVdbScriptHandler( this );
            m_connectionHandler = new hkVdbConnectionHandler(this);
            m_characterVisibilityHandler = new hkVdbCharacterVisibilityHandler( m_vdbClient, m_behaviorClient, m_pluginHandler, this );
            m_simulationHandler = new hkVdbSimulationHandler( this );



            // The key events need to be handled globally rather than in the listview itself 
            // because we don't know what control is selected
            m_globalInputEventHandler = new hkGlobalEventHandler();
            // The filter is registered for the whole application, so it stays active until Dispose
            // removes it, even while this control has no focus.
            Application.AddMessageFilter(m_globalInputEventHandler);


            // Timeline buttons drive the playback handler here; the step, jump, frame and speed
            // events are also subscribed to m_scrubAnimationUtil further down, and the multicast
            // delegates call both in subscription order, the playback handler first.
            m_playbackControl.ToggleMoviePlaybackButtonClicked +=
                new hkPlaybackControl.ButtonClickCallback(m_playbackController.ToggleMoviePlaybackStartPause);

			m_playbackControl.NextFrameButtonClicked +=
				new hkPlaybackControl.ButtonClickCallback( m_playbackController.StepForward );

			m_playbackControl.PreviousFrameButtonClicked +=
				new hkPlaybackControl.ButtonClickCallback( m_playbackController.StepBackward );

			m_playbackControl.GoToStartButtonClicked +=
				new hkPlaybackControl.ButtonClickCallback( m_playbackController.GoToStart );

			m_playbackControl.GoToEndButtonClicked +=
				new hkPlaybackControl.ButtonClickCallback( m_playbackController.GoToEnd );

            m_playbackControl.SetFrameCallback +=
                new hkPlaybackControl.FrameControlCallback(m_playbackController.GoToFrame);

            // Record, load and save go to the connection handler rather than to the playback
            // handler.
            m_playbackControl.ToggleMovieRecordButtonClicked += new hkPlaybackControl.ButtonClickCallback(m_connectionHandler.ToggleMovieState);
            m_playbackControl.LoadMovieButtonClicked += new hkPlaybackControl.ButtonClickCallback(m_connectionHandler.LoadMovieFromPrompt);
            m_playbackControl.SaveMovieButtonClicked += new hkPlaybackControl.ButtonClickCallback(m_connectionHandler.SaveMoviePrompt);

            m_globalInputEventHandler.KeyDown += OnGlobalKeyDown;
            // The toggle button starts or pauses through TogglePlaybackStartPause, while the F5
            // key uses its own Start and Continue logic.
            m_playbackControl.ToggleSimulationButtonClicked += new hkPlaybackControl.ButtonClickCallback(ToggleSimulationButtonClicked);
            m_playbackControl.StopSimulationButtonClicked += new hkPlaybackControl.ButtonClickCallback(m_playbackController.Stop);

			m_playbackControl.PlaybackSpeedChanged += delegate( float playbackSpeed )
			{
				m_playbackController.PlaybackSpeedMultiplier = playbackSpeed;
			};

			m_playbackControl.SimulateFromRootButtonClicked += new hkPlaybackControl.ButtonClickCallback( SimulateFromRootButtonClicked );

			m_playbackControl.OptionsButtonClicked += 
				delegate()
			{
				OnOptionsButtonClick.Invoke(this, EventArgs.Empty);
			};

			// Keeps the timeline cursor on the client's current frame; while playback is paused, a
			// zero-length simulation update is requested so the scene reflects the new frame
			// without time advancing.
			m_vdbClient.OnCurrentFrameChanged +=
				delegate( hbtVdbClient sender )
			{
				m_playbackControl.ElapsedTimeInFrames = m_vdbClient.currentFrame;

				if (m_playbackController.IsPaused())
				{
					m_simulationHandler.RequestSimulationUpdate(0.0f);
				}
			};

			// The timeline length is taken from the client's frame count once a connection is
			// made.
			m_vdbClient.Connected +=
				delegate(hbtVdbClient sender)
			{
				m_playbackControl.DurationInFrames = m_vdbClient.numFrames;
			};

			// ConnectionStepped has two subscribers: this one adds the step time to the recording
			// clock, and the later one clears immediate-mode drawing.
			m_vdbClient.ConnectionStepped +=
                delegate(hbtVdbClient sender, float deltaTime)
			{
				m_playbackControl.IncrementElapsedRecordingTime(deltaTime);
			};

			m_playbackController.OnPlaybackStateChanged +=
				delegate(object sender, EventArgs args)
			{
				m_playbackControl.SetPlaybackState(m_playbackController.PlaybackState);
			};

			// Immediate-mode data is cleared on every step and on disconnect, so drawing from the
			// previous step does not carry over; the null check covers the windowless case.
			m_vdbClient.ConnectionStepped +=
				delegate(hbtVdbClient sender, float deltaTime)
			{
				if (m_displayHandler != null)
				m_displayHandler.ClearImmediateModeData();
			};

			m_vdbClient.Disconnecting +=
				delegate(hbtVdbClient sender)
			{
				if (m_displayHandler != null)
				m_displayHandler.ClearImmediateModeData();
			};

			// Built after the playback handler's subscriptions, so its handlers run second on the
			// shared timeline events.
			m_scrubAnimationUtil = new hkOverrideTimelineUtil( this );

			m_playbackControl.NextFrameButtonClicked += m_scrubAnimationUtil.StepForward;
			m_playbackControl.PreviousFrameButtonClicked += m_scrubAnimationUtil.StepBackward;
			m_playbackControl.GoToStartButtonClicked += m_scrubAnimationUtil.GoToStart;
			m_playbackControl.GoToEndButtonClicked += m_scrubAnimationUtil.GoToEnd;
			m_playbackControl.SetFrameCallback += m_scrubAnimationUtil.GoToFrame;
			m_playbackControl.PlaybackSpeedChanged += m_scrubAnimationUtil.OnPlaybackSpeedChanged;

            // For this utility, steps come from the simulation handler rather than from the
            // client.
            m_simulationHandler.ConnectionStepped += m_scrubAnimationUtil.OnConnectionStepped;

			m_scrubAnimationUtil.LocalTimeChanged += delegate(float localTime)
			{
				// Explicitly set the local time value on the root generator
				hkCharacter character = hkDataStore.FindCharacterByDebugId(SelectedCharacterId);
				// When no character is found, the time change is dropped.
				if (character != null)
				{
					UInt16 rootGeneratorNodeId = character.CharacterCLI.getRootGeneratorNodeId();
					this.SetLocalTimeOfClipGenerator( SelectedCharacterId, rootGeneratorNodeId, localTime );
				}
			};

			m_scrubAnimationUtil.PlaybackLooped += delegate()
			{
				hkCharacter character = hkDataStore.FindCharacterByDebugId(SelectedCharacterId);
				// Position and rotation are reset on a loop only when the config key is present
				// and true; a missing key counts as false.
				if ( character != null && hkDataStore.Config.GetValueAsBool( "Playback.ResetCharacterPositionDuringPreview", false ) )
				{
					character.ResetPositionAndRotation();
				}
			};

            // Only the panel is removed; the playback control and every subscription made above
            // stay in place.
            if (showPlaybackControl == false)
            {
                Controls.Remove(m_timelinePanel);
            }

			// Runs last, once the grid and the menu strip both exist.
			SetColors();
		}

		/// <summary>
		/// Installs a custom menu renderer and refreshes the grid colors; it needs m_grid, so it
		/// only works before Dispose has released the grid.
		/// </summary>
		public void SetColors()
		{
			// Menu
			m_menuStrip.Renderer = new hkToolStripNoBorderProfessionalRenderer();

			// Grid
			m_grid.SetColors();
		}

        // Used to detect F5 to start or continue the simulation
        private void OnGlobalKeyDown(object sender, KeyEventArgs e)
        {
            // Will catch F5 even if outputwindow has focus
            if (e.KeyCode == Keys.F5)
            {
				// Mimic VS behavior to start or continue execution
				if ( m_playbackController.IsPausedAtBreakpoint() )
				{
					// At a breakpoint, F5 resumes the script instead of restarting playback.
					m_scriptHandler.Continue();
				}
				else if ( m_playbackController.IsPaused() || m_playbackController.IsStopped() )
				{
					m_playbackController.Start();
				}
                // F5 is marked handled even while playback is running, when neither branch does
                // anything.
                e.Handled = true;
            }
        }

        private void ToggleSimulationButtonClicked()
        {
            m_playbackController.TogglePlaybackStartPause();
        }

		private void SimulateFromRootButtonClicked()
		{
			OnSimulateFromRoot.Invoke();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Everything tied to the client is torn down only if the client exists; the client is
			// disconnected before any handler is disposed and is disposed itself only after all of
			// them.
			if (m_vdbClient != null)
			{
				m_vdbClient.disconnect();

				if ( m_aiControlHandler != null )
				{
					m_aiControlHandler.Dispose();
					// Each field is set to null after disposal, so a second Dispose call skips it.
					m_aiControlHandler = null;
				}

				if ( m_cameraHandler != null )
				{
					m_cameraHandler.Dispose();
					m_cameraHandler = null;
				}

				if ( m_scriptHandler != null )
				{
					m_scriptHandler.Dispose();
					m_scriptHandler = null;
				}

				if ( m_simulationHandler != null )
				{
					m_simulationHandler.Dispose();
					m_simulationHandler = null;
				}

                if (m_globalInputEventHandler != null)
                {
                    // Without this removal, the application would keep passing messages to this
                    // filter after the control is gone.
                    Application.RemoveMessageFilter(m_globalInputEventHandler);
                    m_globalInputEventHandler = null;
                }

                if (m_pluginHandler != null)
                {
                    m_pluginHandler.Dispose();
                    m_pluginHandler = null;
                }

				if (m_pickHandler != null)
				{
					m_pickHandler.Dispose();
					m_pickHandler = null;
				}

                if (m_displayHandler != null)
                {
                    m_displayHandler.Dispose();
                    m_displayHandler = null;
                }

				m_vdbClient.Dispose();
				m_vdbClient = null;
			}

			// The behavior client is disposed after the client that created it.
			if (m_behaviorClient != null)
			{
				m_behaviorClient.Dispose();
				m_behaviorClient = null;
			}

			if (m_viewport != null)
			{
				// Special handling for these to ensure that the display world
				// gets cleaned up using the correct display context.
				m_grid.Dispose();
				m_grid = null;

				m_viewport.Deinitialize();
				m_viewport.Dispose();
				m_viewport = null;
			}

			// Designer components are released only on an explicit Dispose(true) call.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}

			base.Dispose( disposing );
		}

		//
		// Application methods
		//

		public hkVdbConnectionHandler.ConnectionType GetConnectionType()
		{
            // Returns NO_CONNECTION if there is no connection handler.
            if( ConnectionHandler != null) 
            {
                return ConnectionHandler.ActiveConnectionType;
            }
            else 
            {
                return hkVdbConnectionHandler.ConnectionType.NO_CONNECTION;
            }
		}		

		public void Render()
		{
			//
			// Render
			//
			if (m_viewport == null || m_viewport.IsViewportNull)
			{
				return;
			}

			m_viewport.Render( m_displayHandler.DisplayWorld );

			//
			// So, the debug grid can move with the character.
			//
			if (m_displayGridMenuItem.Checked && m_grid.DisplayWorld == null)
			{
				m_displayHandler.DisplayWorld.AddUserRenderDisplayObject(m_grid);
			}
			// The grid follows the selected character's world translation; with no selection
			// (ulong.MaxValue) it stays where it was.
			if (SelectedCharacterId != ulong.MaxValue)
			{
				hkgVector3CLR targetTranslation = m_behaviorClient.getWorldFromModel(SelectedCharacterId).getTranslation();
				m_grid.Center(targetTranslation);
			}

			//
			// Tell the behavior the current camera translation, so it can be used by ik (etc.) if required
			//
			SetBehaviorVariablesFromCamera();
		}

		/// <summary>
		/// Tell the data source about the current camera translation and orientation
		/// </summary>
		public void SetBehaviorVariablesFromCamera()
		{
			// Camera values are sent only when a camera exists, the connection is local and the
			// script is not paused; in any other case nothing is written.
			if ((m_viewport.Camera != null) && (m_connectionHandler.ActiveConnectionType == hkVdbConnectionHandler.ConnectionType.LOCAL_CONNECTION) && ( false == m_scriptHandler.IsPaused() ))
			{
				hkgVector3CLR pos = m_viewport.Camera.getFrom();
				hkgVector3CLR targ = m_viewport.Camera.getTo();
				hkgVector3CLR upVec = m_viewport.Camera.getUp();
				// One invalid vector skips the whole update, so the behavior never receives a
				// partial set.
				if (pos.isOk() && targ.isOk() && upVec.isOk())
				{
					hkgVector3CLR dirVec = new hkgVector3CLR();
					// The distance is the length of target minus eye; for an eye at (0,2,5)
					// looking at the origin, the difference is (0,-2,-5) and the distance is
					// sqrt(29), about 5.39.
					dirVec.setSub(targ, pos);
					float distance = dirVec.len();

					// Names and values go into parallel lists at matching indexes: ten scalars
					// (the distance plus nine components) and three vectors, all handed to
					// updateCameraVariables together.
					List<string> varNames = new List<string>();
					List<float> varValues = new List<float>();
					List<string> vecVarNames = new List<string>();
					List<hkgVector3CLR> vecVarValues = new List<hkgVector3CLR>();

					// Pair off the scalars
					AddCameraVariableToArray(hkViewportCamera.GetCameraVariableString(hkViewportCamera.CameraVariables.HBT_OUTPUT_FLOAT_CAMERA_DISTANCE),
						distance,
						varNames, varValues);
					AddCameraVariableToArray(hkViewportCamera.GetCameraVariableString(hkViewportCamera.CameraVariables.HBT_OUTPUT_FLOAT_CAMERA_FROM_X),
						pos.X,
						varNames, varValues);
					AddCameraVariableToArray(hkViewportCamera.GetCameraVariableString(hkViewportCamera.CameraVariables.HBT_OUTPUT_FLOAT_CAMERA_FROM_Y),
						pos.Y,
						varNames, varValues);
					AddCameraVariableToArray(hkViewportCamera.GetCameraVariableString(hkViewportCamera.CameraVariables.HBT_OUTPUT_FLOAT_CAMERA_FROM_Z),
						pos.Z,
						varNames, varValues);
					AddCameraVariableToArray(hkViewportCamera.GetCameraVariableString(hkViewportCamera.CameraVariables.HBT_OUTPUT_FLOAT_CAMERA_TO_X),
						targ.X,
						varNames, varValues);
					AddCameraVariableToArray(hkViewportCamera.GetCameraVariableString(hkViewportCamera.CameraVariables.HBT_OUTPUT_FLOAT_CAMERA_TO_Y),
						targ.Y,
						varNames, varValues);
					AddCameraVariableToArray(hkViewportCamera.GetCameraVariableString(hkViewportCamera.CameraVariables.HBT_OUTPUT_FLOAT_CAMERA_TO_Z),
						targ.Z,
						varNames, varValues);
					AddCameraVariableToArray(hkViewportCamera.GetCameraVariableString(hkViewportCamera.CameraVariables.HBT_OUTPUT_FLOAT_CAMERA_UP_X),
						upVec.X,
						varNames, varValues);
					AddCameraVariableToArray(hkViewportCamera.GetCameraVariableString(hkViewportCamera.CameraVariables.HBT_OUTPUT_FLOAT_CAMERA_UP_Y),
						upVec.Y,
						varNames, varValues);
					AddCameraVariableToArray(hkViewportCamera.GetCameraVariableString(hkViewportCamera.CameraVariables.HBT_OUTPUT_FLOAT_CAMERA_UP_Z),
						upVec.Z,
						varNames, varValues);

					// Pair off the vectors
					AddCameraVariableToArray(hkViewportCamera.GetCameraVariableString(hkViewportCamera.CameraVariables.HBT_OUTPUT_VECTOR_CAMERA_FROM),
						pos,
						vecVarNames, vecVarValues);
					AddCameraVariableToArray(hkViewportCamera.GetCameraVariableString(hkViewportCamera.CameraVariables.HBT_OUTPUT_VECTOR_CAMERA_TO),
						targ,
						vecVarNames, vecVarValues);
					AddCameraVariableToArray(hkViewportCamera.GetCameraVariableString(hkViewportCamera.CameraVariables.HBT_OUTPUT_VECTOR_CAMERA_UP),
						upVec,
						vecVarNames, vecVarValues);

					// Write the values into the controller
					m_behaviorClient.updateCameraVariables(varNames, vecVarNames, varValues, vecVarValues);
				}
			}
		}

		// Helper methods
		private void AddCameraVariableToArray(string variableName, float variableValue, List<string> variableNameArray, List<float> variableValueArray)
		{
			// Adding the name and the value in one call keeps the two lists the same length and
			// aligned.
			variableNameArray.Add(variableName);
			variableValueArray.Add(variableValue);
		}
		private void AddCameraVariableToArray(string variableName, hkgVector3CLR variableValue, List<string> variableNameArray, List<hkgVector3CLR> variableValueArray)
		{
			variableNameArray.Add(variableName);
			variableValueArray.Add(variableValue);
		}

		/// <summary>
		/// Does nothing without a camera handler.
		/// </summary>
		public void TrackCharacter(ulong characterId)
		{
			if (m_cameraHandler != null)
			{
				m_cameraHandler.TrackCharacter(characterId);
			}
		}

		public void ToggleTrackCharacter(ulong characterId)
		{
			if (m_cameraHandler != null)
			{
				// Works as a switch: when nothing is tracked (ulong.MaxValue), the given character
				// becomes tracked; otherwise tracking stops by passing ulong.MaxValue, whatever id
				// was passed in.
				m_cameraHandler.TrackCharacter((m_cameraHandler.CharacterIdToTrack == ulong.MaxValue) ? characterId : ulong.MaxValue);
			}
		}

		public void ZoomToCharacter(ulong characterId)
		{
			if (m_cameraHandler != null)
			{
				m_cameraHandler.ZoomCharacter(characterId);
			}
		}

		public void OnActiveCharacterChanged(ulong characterId)
		{
			if (m_cameraHandler != null)
			{
				if (characterId != ulong.MaxValue)
				{
					// Zooms when the character changes or when the camera is not tracking, so
					// reselecting the character already being tracked does not zoom again.
					if (characterId != m_cameraHandler.CharacterIdToTrack || !m_cameraHandler.IsTrackingCharacter)
					{
						m_cameraHandler.ZoomCharacter(characterId);
					}
					// An active track moves to the new character.
					if (m_cameraHandler.IsTrackingCharacter)
					{
						m_cameraHandler.TrackCharacter(characterId);
					}
				}
			}

			// Selection runs even without a camera handler, and selectCharacter is only called
			// when the id actually differs.
			ulong selectedId = m_behaviorClient.selectedCharacterId;
			if (selectedId != characterId)
			{
				m_behaviorClient.selectCharacter(characterId);
			}
		}

		public void SetCameraWithOptions(string cameraTypeName, string options)
		{
			if (m_cameraHandler != null)
			{
				m_cameraHandler.SetCameraWithOptions(cameraTypeName, options);
			}
		}

		/// <summary>
		/// Both outputs are empty strings when there is no camera handler; otherwise the type name
		/// is the runtime class name of the active camera.
		/// </summary>
		public void GetCameraWithOptions(out string cameraTypeName, out string options)
		{
			cameraTypeName = string.Empty;
			options = string.Empty;
			if (m_cameraHandler != null)
			{
				cameraTypeName = m_cameraHandler.ActiveCamera.GetType().Name;
				options = m_cameraHandler.ActiveCamera.Options;
			}
		}

		public hkgVector3CLR GetUpAxis()
		{
			// Without a camera handler, a newly constructed vector is returned.
			hkgVector3CLR upAxis = new hkgVector3CLR();
			if (m_cameraHandler != null)
			{
				upAxis = m_cameraHandler.Up;
			}
			return upAxis;
		}

		public void SetLocalTimeOfClipGenerator(ulong characterId, ushort nodeId, float localTime)
		{
			m_behaviorClient.setLocalTimeOfClipGenerator(m_behaviorClient.selectedCharacterId, nodeId, localTime);
			// A zero time step requests a simulation update, so the new local time is applied
			// without advancing time.
			m_simulationHandler.RequestSimulationUpdate(0.0f);
		}

		/// <summary>
		/// Both the visibility and the length of the preview timeline are passed to
		/// m_scrubAnimationUtil.
		/// </summary>
		public void SetPreviewAnimationEnabled(bool displayTimeline, float durationInSeconds)
		{
			m_scrubAnimationUtil.SetEnabled(displayTimeline, durationInSeconds);
		}

		public bool GetPreviewAnimationEnabled()
		{
			return m_scrubAnimationUtil.Enabled;
		}

		/// <summary>
		/// Windows event handling callbacks
		/// </summary>
		protected override void WndProc(ref Message m)
		{
			// Only this one message id is routed to the client, and only while a client instance
			// exists; its LParam is passed on.
			if (m.Msg == 5684 && hbtVdbClient.m_instance != null)
			{
				// Forward it to the client for internal processing
				m_vdbClient.processWindowsMessage(m.LParam);
			}
			else
			{
				// Leave it to windows.
				base.WndProc(ref m);
			}
		}

		private void OnResized(object sender, EventArgs e)
		{
			// ResizeToFitWindow() would otherwise do this every frame, let's do it when the window is resized instead.
			m_playbackControl.ResizeToFitWindow();
		}

		void OnAccumulateMotionMenuItemCheckChanged( Object sender, EventArgs e )
		{
			m_behaviorClient.accumulateMotionAll( m_accumulateMotionMenuItem.Checked );
		}

		void OnDisplayGridCheckChanged( Object sender, EventArgs e )
		{
			// Without a display handler, the menu state changes but nothing is drawn differently.
			if( m_displayHandler == null ) return;

			if( m_displayGridMenuItem.Checked ) {
				m_displayHandler.DisplayWorld.AddUserRenderDisplayObject( m_grid );
			} else {
				m_displayHandler.DisplayWorld.RemoveUserRenderDisplayObject( m_grid );
			}
		}

		void OnFpsCheckChanged( Object sender, EventArgs e )
		{
			if (m_viewport != null)
			{
				m_viewport.DrawFps = m_displayFpsMenuItem.Checked;
			}
		}

		void OnDisplayAxisCheckChanged( Object sender, EventArgs e )
		{
			if (m_viewport != null && !m_viewport.IsViewportNull) 
			{
				m_viewport.DrawAxis = m_displayAxisMenuItem.Checked;
			}
		}

		void OnDisplayOriginCheckChanged( Object sender, EventArgs e )
		{
			if (m_viewport != null && !m_viewport.IsViewportNull) 
			{
				m_viewport.DrawOrigin = m_displayOriginMenuItem.Checked;
			}
		}

		void OnDisplayWireframeCheckChanged( Object sender, EventArgs e )
		{
			if (m_viewport == null || m_viewport.IsViewportNull) 
			{
				return;
			}

			// The wrapper returned by ViewportCLR is disposed when the using block ends.
			using(hkgViewportCLR viewport = m_viewport.ViewportCLR)
			{
				if( m_displayWireframeMenuItem.Checked ) {
					// Only the wireframe bit is set or cleared, and other desired-state flags are
					// kept; for example, a state of X|HKG_WIREFRAME becomes X after the item is
					// unchecked.
					viewport.setDesiredState( viewport.getDesiredState() | hkgDisplayContextCLR.EnabledState.HKG_WIREFRAME );
				} else {
					viewport.setDesiredState( viewport.getDesiredState() & ~hkgDisplayContextCLR.EnabledState.HKG_WIREFRAME );
				}
			}
		}

		void OnDisplayShadowsCheckChanged( Object sender, EventArgs e )
		{
			if (m_displayHandler != null)
			{
				m_displayHandler.DisplayWorld.EnableShadows = m_displayShadowsMenuItem.Checked;
			}
		}

		void OnDisplayFlashlightCheckChanged( Object sender, EventArgs e )
		{
			if (m_displayHandler != null)
			{
				m_displayHandler.DisplayWorld.EnableFlashLight = m_displayFlashlightMenuItem.Checked;
			}
		}

		void OnDisplayShadowLightCheckChanged( Object sender, EventArgs e )
		{
			if (m_displayHandler != null)
			{
				m_displayHandler.DisplayWorld.EnableShadowLight = m_displayShadowLightMenuItem.Checked;
			}
		}

		/// <summary>
		/// These properties read and write the menu items' Checked state, so setting one to a new
		/// value raises CheckedChanged and runs the matching handler above.
		/// </summary>
		public bool AccumulateMotion
		{
			get { return m_accumulateMotionMenuItem.Checked; }
			set { m_accumulateMotionMenuItem.Checked = value; }
		}

		public bool DisplayGrid
		{
			get { return m_displayGridMenuItem.Checked; }
			set { m_displayGridMenuItem.Checked = value; }
		}

		public bool DisplayAxis
		{
			get { return m_displayAxisMenuItem.Checked; }
			set { m_displayAxisMenuItem.Checked = value; }
		}

		public bool DisplayOrigin
		{
			get { return m_displayOriginMenuItem.Checked; }
			set { m_displayOriginMenuItem.Checked = value; }
		}

		public bool ShadowsEnabled
		{
			get { return m_displayShadowsMenuItem.Checked; }
			set { m_displayShadowsMenuItem.Checked = value; }
		}

		public bool WireframeEnabled
		{
			get { return m_displayWireframeMenuItem.Checked; }
			set { m_displayWireframeMenuItem.Checked = value; }
		}

		/// <summary>
		/// Reads and writes the display world directly, so it needs a display handler; the value
		/// read is cast to int.
		/// </summary>
		public int ShadowBounds
		{
			get
			{
				return (int)m_displayHandler.DisplayWorld.ShadowBounds;
			}
			set
			{
				m_displayHandler.DisplayWorld.ShadowBounds = value;
			}
		}

        public bool EnablePhysicsFloor
        {
            get;
            set;
        }

		public string[] EnabledViewers
        {
            get
            {
				// Returns an empty array when there is no plugin handler.
				if ( m_pluginHandler != null )
				{
                    return m_pluginHandler.GetUiEnabledPlugins();
				}
				return new string[0];
            }

            set
            {
				// A null value is ignored.
				if ( (m_pluginHandler != null) && (value != null) )
				{
					string[] enabledByDefault = m_pluginHandler.EnabledByDefault;
					// SequenceEqual also compares order, so the same names in a different order
					// count as a change and are applied again.
					if ( enabledByDefault.SequenceEqual(value) )
					{
						// Everything is already up to date, don't trigger updates to things that listen to OnPluginsChanged
						return;
					}
					// All plugins are disabled first (value is passed along), and then only the
					// listed viewers are enabled.
					m_pluginHandler.DisableAllPlugins(value);
					List<string> viewersToEnable = new List<string>(value);
					m_pluginHandler.SetPluginsEnabled(viewersToEnable, true);
				}
            }
        }

		/// <summary>
		/// The default set lives in the plugin handler; without one, reads give an empty array and
		/// writes are dropped.
		/// </summary>
		public string[] DefaultViewers
		{
			get
			{
				if ( m_pluginHandler != null )
				{
					return m_pluginHandler.EnabledByDefault;
				}
				return new string[0];
			}

			set
			{
				if ( m_pluginHandler != null )
				{
					m_pluginHandler.EnabledByDefault = value;
				}
			}
		}

		public int PlaybackSamplesPerSecond
		{
			get
			{
				return m_playbackController.PlaybackSamplesPerSecond;
			}

			set
			{
				// Set playback control first as its speed multiplier can refer to PlaybackSamplesPerSecond
				m_playbackControl.PlaybackSamplesPerSecond = value;
				m_playbackController.PlaybackSamplesPerSecond = value;
			}
		}

		public float PlaybackSpeedMultiplier
		{
			get
			{
				return m_playbackController.PlaybackSpeedMultiplier;
			}

			set
			{
				// The timeline control and the playback handler each hold their own copy, so both
				// are set.
				m_playbackControl.PlaybackSpeedMultiplier = value;
				m_playbackController.PlaybackSpeedMultiplier = value;
			}
		}

        /// <summary>
        /// Kept here as well as on the timeline control; the getter reads this copy.
        /// </summary>
        private bool m_alwaysRecord = false;
        public bool AlwaysRecord
        {
            get
            {
                return m_alwaysRecord;
            }
            set
            {
                m_alwaysRecord = value;
                m_playbackControl.AlwaysRecord = value;
            }
        }

        /// <summary>
        /// The looping flag and the movie size limit both live on the connection handler.
        /// </summary>
        public bool LoopingPlaybackEnabled
        {
            get
            {
                return m_connectionHandler.LoopPlayback;
            }
            set
            {
                m_connectionHandler.LoopPlayback = value;
            }
        }

        public float MaxMovieSize
        {
            get
            {
                return m_connectionHandler.MaxMovieSize;
            }
            set
            {
                m_connectionHandler.MaxMovieSize = value;
            }
        }

        public hkPlaybackControl.hkTimeDisplayUnit TimeDisplayUnits
		{
            get
            {
                return m_playbackControl.TimeDisplayUnits;
            }
            set
            {
                m_playbackControl.TimeDisplayUnits = value;
            }
        }

        public float GetCurrentTime()
        {
            // currentTime is in seconds; in Frames mode the timeline's own SecondsToFrames
            // conversion is applied, so the result uses the same unit the timeline shows.
            if (m_playbackControl.TimeDisplayUnits == hkPlaybackControl.hkTimeDisplayUnit.Frames)
            {
                return m_playbackControl.SecondsToFrames(m_vdbClient.currentTime);
            }

            return m_vdbClient.currentTime;
        }

        /// <summary>
        /// Same fallback as GetUpAxis; writes are dropped when there is no camera handler.
        /// </summary>
        public hkgVector3CLR UpAxis
        {
            get
            {
                hkgVector3CLR upAxis = new hkgVector3CLR();
                if (m_cameraHandler != null)
                {
                    upAxis = m_cameraHandler.Up;
                }
                return upAxis;
            }

            set
            {
                if (m_cameraHandler != null)
                {
                    m_cameraHandler.Up = value;
                }
            }
        }

        /// <summary>
        /// Reads give 1.0 when there is no camera handler, and writes are dropped.
        /// </summary>
        public float ZoomScale
        {
            get
            {
                if (m_cameraHandler != null)
                {
                    return m_cameraHandler.ZoomScale;
                }
                return 1.0f;
            }

            set
            {
                if (m_cameraHandler != null)
                {
                    m_cameraHandler.ZoomScale = value;
                }
            }
        }

        /// <summary>
        /// Needs a display handler, so it only works when the control was built with a window.
        /// </summary>
        public void SetupDefaultLighting(float distanceFromOrigin, hkgVector3CLR up, hkgVector3CLR front, float ambientLevel)
        {
            m_displayHandler.DisplayWorld.SetupDefaultLighting(distanceFromOrigin, up, front, ambientLevel);
        }

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(hkVdbFrontEnd));
			this.m_menuStrip = new System.Windows.Forms.MenuStrip();
			this.m_characterMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.m_accumulateMotionMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.m_viewersMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.m_cameraMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.m_displayMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.m_displayAxisMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.m_displayFpsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.m_displayGridMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.m_displayOriginMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.m_displayShadowsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.m_displayFlashlightMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.m_displayWireframeMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.m_timelinePanel = new System.Windows.Forms.Panel();
			this.m_playbackControlLargeIcons = new System.Windows.Forms.ImageList(this.components);
			this.m_playbackControlSmallIcons = new System.Windows.Forms.ImageList(this.components);
			this.m_playbackControl = new hkPlaybackControl(this);
			this.m_viewport = new hkViewportControl();
			this.m_displayShadowLightMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.m_menuStrip.SuspendLayout();
			this.m_timelinePanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// m_menuStrip
			// 
			this.m_menuStrip.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(245)))), ((int)(((byte)(245)))), ((int)(((byte)(246)))));
			this.m_menuStrip.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.m_menuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_characterMenuItem,
            this.m_viewersMenuItem,
            this.m_cameraMenuItem,
            this.m_displayMenuItem});
			this.m_menuStrip.Location = new System.Drawing.Point(0, 0);
			this.m_menuStrip.Name = "m_menuStrip";
			this.m_menuStrip.Padding = new System.Windows.Forms.Padding(6, 2, 0, 6);
			this.m_menuStrip.Size = new System.Drawing.Size(1065, 27);
			this.m_menuStrip.TabIndex = 1;
			// 
			// m_characterMenuItem
			// 
			this.m_characterMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_accumulateMotionMenuItem,
            this.toolStripSeparator1});
			this.m_characterMenuItem.Name = "m_characterMenuItem";
			this.m_characterMenuItem.Size = new System.Drawing.Size(65, 19);
			this.m_characterMenuItem.Text = "Character";
			// 
			// m_accumulateMotionMenuItem
			// 
			this.m_accumulateMotionMenuItem.CheckOnClick = true;
			this.m_accumulateMotionMenuItem.Name = "m_accumulateMotionMenuItem";
			this.m_accumulateMotionMenuItem.Size = new System.Drawing.Size(165, 22);
			this.m_accumulateMotionMenuItem.Text = "Accumulate Motion";
			this.m_accumulateMotionMenuItem.CheckedChanged += new System.EventHandler(this.OnAccumulateMotionMenuItemCheckChanged);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(162, 6);
			// 
			// m_viewersMenuItem
			// 
			this.m_viewersMenuItem.CheckOnClick = true;
			this.m_viewersMenuItem.Name = "m_viewersMenuItem";
			this.m_viewersMenuItem.Size = new System.Drawing.Size(51, 19);
			this.m_viewersMenuItem.Text = "Viewer";
			// 
			// m_cameraMenuItem
			// 
			this.m_cameraMenuItem.Name = "m_cameraMenuItem";
			this.m_cameraMenuItem.Size = new System.Drawing.Size(55, 19);
			this.m_cameraMenuItem.Text = "Camera";
			// 
			// m_displayMenuItem
			// 
			this.m_displayMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_displayAxisMenuItem,
            this.m_displayFpsMenuItem,
            this.m_displayGridMenuItem,
            this.m_displayOriginMenuItem,
            this.toolStripSeparator2,
            this.m_displayShadowsMenuItem,
            this.m_displayFlashlightMenuItem,
            this.m_displayShadowLightMenuItem,
            this.m_displayWireframeMenuItem});
			this.m_displayMenuItem.Name = "m_displayMenuItem";
			this.m_displayMenuItem.Size = new System.Drawing.Size(53, 19);
			this.m_displayMenuItem.Text = "Display";
			// 
			// m_displayAxisMenuItem
			// 
			this.m_displayAxisMenuItem.Checked = true;
			this.m_displayAxisMenuItem.CheckOnClick = true;
			this.m_displayAxisMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
			this.m_displayAxisMenuItem.Name = "m_displayAxisMenuItem";
			this.m_displayAxisMenuItem.Size = new System.Drawing.Size(211, 22);
			this.m_displayAxisMenuItem.Text = "Axis Tripod";
			this.m_displayAxisMenuItem.CheckedChanged += new System.EventHandler(this.OnDisplayAxisCheckChanged);
			// 
			// m_displayFpsMenuItem
			// 
			this.m_displayFpsMenuItem.CheckOnClick = true;
			this.m_displayFpsMenuItem.Name = "m_displayFpsMenuItem";
			this.m_displayFpsMenuItem.Size = new System.Drawing.Size(211, 22);
			this.m_displayFpsMenuItem.Text = "Frames Per Second";
			this.m_displayFpsMenuItem.CheckedChanged += new System.EventHandler(this.OnFpsCheckChanged);
			// 
			// m_displayGridMenuItem
			// 
			this.m_displayGridMenuItem.Checked = true;
			this.m_displayGridMenuItem.CheckOnClick = true;
			this.m_displayGridMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
			this.m_displayGridMenuItem.Name = "m_displayGridMenuItem";
			this.m_displayGridMenuItem.Size = new System.Drawing.Size(211, 22);
			this.m_displayGridMenuItem.Text = "Grid";
			this.m_displayGridMenuItem.CheckedChanged += new System.EventHandler(this.OnDisplayGridCheckChanged);
			// 
			// m_displayOriginMenuItem
			// 
			this.m_displayOriginMenuItem.Checked = true;
			this.m_displayOriginMenuItem.CheckOnClick = true;
			this.m_displayOriginMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
			this.m_displayOriginMenuItem.Name = "m_displayOriginMenuItem";
			this.m_displayOriginMenuItem.Size = new System.Drawing.Size(211, 22);
			this.m_displayOriginMenuItem.Text = "Origin";
			this.m_displayOriginMenuItem.CheckedChanged += new System.EventHandler(this.OnDisplayOriginCheckChanged);
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			this.toolStripSeparator2.Size = new System.Drawing.Size(208, 6);
			// 
			// m_displayShadowsMenuItem
			// 
			this.m_displayShadowsMenuItem.Checked = true;
			this.m_displayShadowsMenuItem.CheckOnClick = true;
			this.m_displayShadowsMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
			this.m_displayShadowsMenuItem.Name = "m_displayShadowsMenuItem";
			this.m_displayShadowsMenuItem.Size = new System.Drawing.Size(211, 22);
			this.m_displayShadowsMenuItem.Text = "Shadows";
			this.m_displayShadowsMenuItem.CheckedChanged += new System.EventHandler(this.OnDisplayShadowsCheckChanged);
			// 
			// m_displayFlashlightMenuItem
			// 
			this.m_displayFlashlightMenuItem.Checked = true;
			this.m_displayFlashlightMenuItem.CheckOnClick = true;
			this.m_displayFlashlightMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
			this.m_displayFlashlightMenuItem.Name = "m_displayFlashlightMenuItem";
			this.m_displayFlashlightMenuItem.Size = new System.Drawing.Size(211, 22);
			this.m_displayFlashlightMenuItem.Text = "Flashlight Follow Camera";
			this.m_displayFlashlightMenuItem.CheckedChanged += new System.EventHandler(this.OnDisplayFlashlightCheckChanged);
			// 
			// m_displayWireframeMenuItem
			// 
			this.m_displayWireframeMenuItem.CheckOnClick = true;
			this.m_displayWireframeMenuItem.Name = "m_displayWireframeMenuItem";
			this.m_displayWireframeMenuItem.Size = new System.Drawing.Size(211, 22);
			this.m_displayWireframeMenuItem.Text = "Wireframe";
			this.m_displayWireframeMenuItem.CheckedChanged += new System.EventHandler(this.OnDisplayWireframeCheckChanged);
			// 
			// m_timelinePanel
			// 
			this.m_timelinePanel.BackColor = System.Drawing.Color.Gainsboro;
			this.m_timelinePanel.Controls.Add(this.m_playbackControl);
			this.m_timelinePanel.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.m_timelinePanel.Location = new System.Drawing.Point(0, 629);
			this.m_timelinePanel.Name = "m_timelinePanel";
			this.m_timelinePanel.Size = new System.Drawing.Size(1065, 65);
			this.m_timelinePanel.TabIndex = 2;
			// 
			// m_playbackControlLargeIcons
			// 
			this.m_playbackControlLargeIcons.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("m_playbackControlLargeIcons.ImageStream")));
			this.m_playbackControlLargeIcons.TransparentColor = System.Drawing.Color.White;
			this.m_playbackControlLargeIcons.Images.SetKeyName(0, "GoToEnd.png");
			this.m_playbackControlLargeIcons.Images.SetKeyName(1, "GoToStart.png");
			this.m_playbackControlLargeIcons.Images.SetKeyName(2, "Pause.png");
			this.m_playbackControlLargeIcons.Images.SetKeyName(3, "Play.png");
			this.m_playbackControlLargeIcons.Images.SetKeyName(4, "PlayBackwardHalfSpeed.png");
			this.m_playbackControlLargeIcons.Images.SetKeyName(5, "PlayForwardHalfSpeed.png");
			this.m_playbackControlLargeIcons.Images.SetKeyName(6, "Record.png");
			this.m_playbackControlLargeIcons.Images.SetKeyName(7, "SingleStepBackward.png");
			this.m_playbackControlLargeIcons.Images.SetKeyName(8, "SingleStepForward.png");
			this.m_playbackControlLargeIcons.Images.SetKeyName(9, "Stop.png");
			this.m_playbackControlLargeIcons.Images.SetKeyName(10, "reset");
			this.m_playbackControlLargeIcons.Images.SetKeyName(11, "connect");
			// 
			// m_playbackControlSmallIcons
			// 
			this.m_playbackControlSmallIcons.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("m_playbackControlSmallIcons.ImageStream")));
			this.m_playbackControlSmallIcons.TransparentColor = System.Drawing.Color.White;
			this.m_playbackControlSmallIcons.Images.SetKeyName(0, "GoToEnd.png");
			this.m_playbackControlSmallIcons.Images.SetKeyName(1, "GoToStart.png");
			this.m_playbackControlSmallIcons.Images.SetKeyName(2, "Pause.png");
			this.m_playbackControlSmallIcons.Images.SetKeyName(3, "Play.png");
			this.m_playbackControlSmallIcons.Images.SetKeyName(4, "PlayBackwardHalfSpeed.png");
			this.m_playbackControlSmallIcons.Images.SetKeyName(5, "PlayForwardHalfSpeed.png");
			this.m_playbackControlSmallIcons.Images.SetKeyName(6, "Record.png");
			this.m_playbackControlSmallIcons.Images.SetKeyName(7, "SingleStepBackward.png");
			this.m_playbackControlSmallIcons.Images.SetKeyName(8, "SingleStepForward.png");
			this.m_playbackControlSmallIcons.Images.SetKeyName(9, "Stop.png");
			this.m_playbackControlSmallIcons.Images.SetKeyName(10, "reset");
			// 
			// m_playbackControl
			// 
			this.m_playbackControl.AlwaysRecord = false;
			this.m_playbackControl.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(139)))), ((int)(((byte)(149)))), ((int)(((byte)(159)))));
			this.m_playbackControl.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.m_playbackControl.DurationInFrames = 0;
			this.m_playbackControl.DurationInSeconds = 0F;
			this.m_playbackControl.ElapsedTimeInFrames = -1;
			this.m_playbackControl.ForceDurationDisplay = false;
			this.m_playbackControl.Location = new System.Drawing.Point(0, 0);
			this.m_playbackControl.Name = "m_playbackControl";
			this.m_playbackControl.PlaybackSamplesPerSecond = 30;
			this.m_playbackControl.PlaybackSpeedMultiplier = 1F;
			this.m_playbackControl.Size = new System.Drawing.Size(1065, 65);
			this.m_playbackControl.TabIndex = 0;
			this.m_playbackControl.TimeDisplayUnits = hkPlaybackControl.hkTimeDisplayUnit.Frames;
			// 
			// m_viewport
			// 
			this.m_viewport.BackColor = System.Drawing.Color.Gainsboro;
			this.m_viewport.Camera = null;
			this.m_viewport.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_viewport.DrawAxis = true;
			this.m_viewport.DrawFps = false;
			this.m_viewport.DrawOrigin = true;
			this.m_viewport.Location = new System.Drawing.Point(0, 27);
			this.m_viewport.Name = "m_viewport";
			this.m_viewport.Size = new System.Drawing.Size(1065, 602);
			this.m_viewport.TabIndex = 0;
			// 
			// m_displayShadowLightMenuItem
			// 
			this.m_displayShadowLightMenuItem.Checked = true;
			this.m_displayShadowLightMenuItem.CheckOnClick = true;
			this.m_displayShadowLightMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
			this.m_displayShadowLightMenuItem.Name = "m_displayShadowLightMenuItem";
			this.m_displayShadowLightMenuItem.Size = new System.Drawing.Size(211, 22);
			this.m_displayShadowLightMenuItem.Text = "Shadow Light Follow Camera";
			this.m_displayShadowLightMenuItem.CheckedChanged += new System.EventHandler(this.OnDisplayShadowLightCheckChanged);
			// 
			// hkVdbFrontEnd
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.m_viewport);
			this.Controls.Add(this.m_timelinePanel);
			this.Controls.Add(this.m_menuStrip);
			this.Name = "hkVdbFrontEnd";
			this.Size = new System.Drawing.Size(1065, 694);
			this.Resize += new System.EventHandler(this.OnResized);
			this.m_menuStrip.ResumeLayout(false);
			this.m_menuStrip.PerformLayout();
			this.m_timelinePanel.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private System.ComponentModel.IContainer components;
		private MenuStrip m_menuStrip;
		private Panel m_timelinePanel;
		/// <summary>
		/// Built in InitializeComponent with this control as its owner and docked inside
		/// m_timelinePanel.
		/// </summary>
		private hkPlaybackControl m_playbackControl;
		/// <summary>
		/// Always constructed, but initialized for rendering only when showWindow is true; Dispose
		/// sets it to null after the grid is released.
		/// </summary>
		private hkViewportControl m_viewport;
		private System.Windows.Forms.ImageList m_playbackControlLargeIcons;
		private System.Windows.Forms.ToolStripMenuItem m_displayMenuItem;
		private System.Windows.Forms.ToolStripMenuItem m_displayGridMenuItem;
		private System.Windows.Forms.ToolStripMenuItem m_displayAxisMenuItem;
		private System.Windows.Forms.ToolStripMenuItem m_displayOriginMenuItem;
		private ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.ImageList m_playbackControlSmallIcons;

		/// <summary>
		/// Internal, so other types in this assembly can reach the Camera, Viewer and Character
		/// menus.
		/// </summary>
		internal ToolStripMenuItem m_cameraMenuItem;
		private ToolStripSeparator toolStripSeparator2;
		private ToolStripMenuItem m_displayWireframeMenuItem;
		private ToolStripMenuItem m_displayShadowsMenuItem;
		internal ToolStripMenuItem m_viewersMenuItem;
		private ToolStripMenuItem m_displayFpsMenuItem;
		internal ToolStripMenuItem m_characterMenuItem;
		internal ToolStripMenuItem m_accumulateMotionMenuItem;
		private ToolStripMenuItem m_displayFlashlightMenuItem;
		private ToolStripMenuItem m_displayShadowLightMenuItem;
	}
}
