using System;
using Havok;

namespace LanroRen
{
    /// <summary>
    /// The playback state of the front end. It follows the connection handler's active connection
    /// and the client's recording: no connection is Disabled, a movie plays or is paused, a remote
    /// game is RemoteConnection (Recording while recording), and a local simulation is ready,
    /// playing (Recording while recording), paused or stopped as the commands here leave it.
    /// </summary>
    public class hkVdbPlaybackHandler
    {
        public enum State
        {
            Disabled,
            SimulationReady,
            SimulationPlaying,
            SimulationPaused,
            SimulationPausedWithScriptBreakpoint,
            SimulationStoppedWithScriptError,
            Recording,
            MoviePlaying,
            MoviePaused,
            RemoteConnection
        }

        private hkVdbFrontEnd m_frontEnd;
        private State m_state = State.Disabled;

        /// <summary>
        /// What the commands asked for, one of the Simulation* states; a movie plays while it is
        /// SimulationPlaying. Every link that ends sets it back to SimulationReady.
        /// </summary>
        private State m_simulationState = State.SimulationReady;

        /// <summary>
        /// Raised each time PlaybackState changes.
        /// </summary>
        public event EventHandler OnPlaybackStateChanged = delegate { };

        /// <summary>
        /// Raised when the simulation starts from a stopped state.
        /// </summary>
        public event EventHandler SimulationStarted = delegate { };

        public int PlaybackSamplesPerSecond { get; set; }
        public float PlaybackSpeedMultiplier { get; set; }

        public State PlaybackState
        {
            get { return m_state; }
        }

        /// <summary>
        /// True while the simulation or the movie advances.
        /// </summary>
        public bool IsPlaybackEnabled
        {
            get { return IsSimulating() || m_state == State.MoviePlaying; }
        }

        public hkVdbPlaybackHandler(hkVdbFrontEnd frontEnd)
        {
            m_frontEnd = frontEnd;
            PlaybackSamplesPerSecond = 30;
            PlaybackSpeedMultiplier = 1.0f;

            // The state is worked out again once a link is up; a link that ends disables playback
            // until the connection handler has a connection up again.
            m_frontEnd.VdbClient.Connected += delegate(hbtVdbClient sender) { Update(); };
            m_frontEnd.VdbClient.Disconnecting += delegate(hbtVdbClient sender)
            {
                m_simulationState = State.SimulationReady;
                SetState(State.Disabled);
            };
        }

        public bool IsPaused()
        {
            return IsPaused(m_state);
        }

        public bool IsPaused(State state)
        {
            return state == State.SimulationPaused || state == State.SimulationPausedWithScriptBreakpoint || state == State.MoviePaused;
        }

        public bool IsPausedAtBreakpoint()
        {
            return m_state == State.SimulationPausedWithScriptBreakpoint;
        }

        public bool IsStopped()
        {
            return m_state == State.SimulationReady || m_state == State.SimulationStoppedWithScriptError;
        }

        public bool IsSimulating()
        {
            return m_state == State.SimulationPlaying || m_state == State.Recording;
        }

        /// <summary>
        /// Plays the simulation or the movie; SimulationStarted follows when it was stopped.
        /// </summary>
        public void Start()
        {
            bool wasStopped = IsStopped();
            SetSimulationState(State.SimulationPlaying);
            if (wasStopped)
            {
                SimulationStarted(this, EventArgs.Empty);
            }
        }

        public void Stop()
        {
            SetSimulationState(State.SimulationReady);
        }

        public void StopWithError()
        {
            SetSimulationState(State.SimulationStoppedWithScriptError);
        }

        public void PauseWithBreakpoint()
        {
            SetSimulationState(State.SimulationPausedWithScriptBreakpoint);
        }

        public void TogglePlaybackStartPause()
        {
            if (m_simulationState == State.SimulationPlaying)
            {
                SetSimulationState(State.SimulationPaused);
            }
            else
            {
                Start();
            }
        }

        public void ToggleMoviePlaybackStartPause()
        {
            if (m_state == State.MoviePlaying)
            {
                SetSimulationState(State.SimulationPaused);
            }
            else if (m_state == State.MoviePaused)
            {
                Start();
            }
        }

        public void StepForward()
        {
            GoToFrame(m_frontEnd.VdbClient.currentFrame + 1);
        }

        public void StepBackward()
        {
            GoToFrame(m_frontEnd.VdbClient.currentFrame - 1);
        }

        public void GoToStart()
        {
            GoToFrame(0);
        }

        public void GoToEnd()
        {
            GoToFrame(m_frontEnd.VdbClient.numFrames);
        }

        /// <summary>
        /// Pauses a movie and shows the frame (the client keeps it within the movie). Without a
        /// movie this does nothing.
        /// </summary>
        public void GoToFrame(int frame)
        {
            if (m_frontEnd.GetConnectionType() == hkVdbConnectionHandler.ConnectionType.FILE_CONNECTION)
            {
                // Paused before the frame is set, so the file connection takes the new frame's
                // time as its playback cursor.
                SetSimulationState(State.SimulationPaused);
                m_frontEnd.VdbClient.currentFrame = frame;
            }
        }

        private void SetSimulationState(State state)
        {
            m_simulationState = state;
            Update();
        }

        private void Update()
        {
            bool recording = m_frontEnd.VdbClient.isRecordingMovie;
            switch (m_frontEnd.GetConnectionType())
            {
                case hkVdbConnectionHandler.ConnectionType.NO_CONNECTION:
                    SetState(State.Disabled);
                    break;
                case hkVdbConnectionHandler.ConnectionType.FILE_CONNECTION:
                    SetState(m_simulationState == State.SimulationPlaying ? State.MoviePlaying : State.MoviePaused);
                    break;
                case hkVdbConnectionHandler.ConnectionType.REMOTE_CONNECTION:
                    SetState(recording ? State.Recording : State.RemoteConnection);
                    break;
                default:
                    SetState(recording && m_simulationState == State.SimulationPlaying ? State.Recording : m_simulationState);
                    break;
            }
        }

        private void SetState(State state)
        {
            if (m_state != state)
            {
                m_state = state;
                OnPlaybackStateChanged(this, EventArgs.Empty);
            }
        }
    }
}
