using System;
using System.Threading;
using System.Diagnostics;
using Havok;
using System.Windows;
using System.Windows.Threading;

namespace LanroRen
{
    /// <summary>
    /// Interface between hkVdbClient to manage HavokLandEnvironment
    /// and the simulation thread.
    /// </summary>
    public class hkVdbSimulationHandler : IDisposable
    {
        /// <summary>
        /// The event that get hit for each simulation update.
        /// </summary>
        public event ConnectionSteppedHandler ConnectionStepped = delegate { };

        private hkVdbFrontEnd m_frontEnd;

        private hbtEnvironment m_environment;
        private Thread m_requestSimulationUpdateThread;
        private Thread m_simulationStepThread;
        private bool m_requestSimulationUpdatePending;
        private bool m_shouldThrottle;
        private float m_minIdleUpdateDuration = (1.0f / 60.0f); //min update of 60 FPS
        private bool m_isApplicationActive = true;
        private bool m_isServerStepping;
        private bool m_simulationLoopEnabled = true;
        /// <summary>
        /// Auto-reset: each Set releases exactly one wait on the client side, so one finished
        /// server step satisfies one client wait.
        /// </summary>
        private EventWaitHandle m_clientStepHandle = new AutoResetEvent(false);
        /// <summary>
        /// Manual reset: it stays signalled until the server thread calls Reset after finishing a
        /// step, so a Set that comes before the thread reaches WaitOne is not lost.
        /// </summary>
        private EventWaitHandle m_serverStepHandle = new EventWaitHandle(false, EventResetMode.ManualReset);
        /// <summary>
        /// Written by the main thread before signalling the server thread, and read by the server
        /// thread as the step size for that step.
        /// </summary>
        private float m_deltaTime = -1.0f;
        /// <summary>
        /// Counts server steps not yet matched by a client update. The server thread increments it
        /// and UpdateClient decrements it, each through Interlocked, so neither change is lost.
        /// </summary>
        private int m_numServerSteps;

        public hkVdbSimulationHandler(hkVdbFrontEnd frontEnd)
        {
            m_frontEnd = frontEnd;

            // Both threads start here and loop until Dispose aborts them, so every handler must be
            // disposed or its threads keep running.
            m_requestSimulationUpdateThread = new Thread(RequestSimulationUpdate);
            m_requestSimulationUpdateThread.Name = "Simulation Update Request";
            m_requestSimulationUpdateThread.Start();

            m_simulationStepThread = new Thread(UpdateServer);
            m_simulationStepThread.Name = "Simulation";
            m_simulationStepThread.Start();

            hkCrashReporter.m_runningThreads.Add(m_requestSimulationUpdateThread);
            hkCrashReporter.m_runningThreads.Add(m_simulationStepThread);

            hkMessagePump.AddReceiver(OnMessagePumpMessage);

            Application.Current.Activated += delegate(object sender, EventArgs e)
            {
                m_isApplicationActive = true;
            };

            Application.Current.Deactivated += delegate(object sender, EventArgs e)
            {
                m_isApplicationActive = false;
            };
        }

        public void Dispose()
        {
            if (m_requestSimulationUpdateThread != null)
            {
                m_requestSimulationUpdateThread.Abort();
                m_requestSimulationUpdateThread = null;
            }

            if (m_simulationStepThread != null)
            {
                m_simulationStepThread.Abort();
                m_simulationStepThread = null;
            }

            hkMessagePump.RemoveReceiver(OnMessagePumpMessage);
        }

        public hbtEnvironment Environment { get { return m_environment; } }

        public bool SimulationLoopEnabled 
        { 
            get { return m_simulationLoopEnabled; }
            set { m_simulationLoopEnabled = value; }
        }
        
        /// <summary>
        /// Only does work for a local connection while the debugger session is paused. It resumes
        /// the session, then steps server and client with zero dt until the behavior client reports
        /// complete or terminated. The main thread blocks until then.
        /// </summary>
        public void Acquire()
        {
            // This is like a mini lockstep, so that the main thread can step the server when paused at a breakpoint.
            if (m_frontEnd.ConnectionHandler.ActiveConnectionType == hkVdbConnectionHandler.ConnectionType.LOCAL_CONNECTION && Kore.Debugger.Session.Instance.IsPaused())
            {
                while (true)
                {
                    if (Kore.Debugger.Session.Instance.IsPaused())
                        Kore.Debugger.Session.Instance.Continue();

                    // The 1 ms timeout keeps the loop going round, so a new pause of the session
                    // is resumed again between steps.
                    if (m_clientStepHandle.WaitOne(1))
                    {
                        this.m_frontEnd.ConnectionHandler.ActiveConnection.UpdateClient(0);
                        if (m_frontEnd.BehaviorClient.simulationState == hkbWorldEnums.SimulationState.SIM_STATE_COMPLETE || m_frontEnd.BehaviorClient.simulationState == hkbWorldEnums.SimulationState.SIM_STATE_TERMINATED)
                            break;
                        // Zero dt keeps the forced steps from advancing simulation time while
                        // stepping through a breakpoint.
                        m_deltaTime = 0.0f;
                        m_serverStepHandle.Set();
                    }
                }
            }
        }

        public void CreateEnvironment( hbtEnvironmentCinfo info )
        {
            m_environment = new hbtEnvironment(info);
        }

        public void DestroyEnvironment()
        {
            // Throws if no environment was created, or if this is called twice without a
            // CreateEnvironment in between.
            m_environment.Dispose();
            m_environment = null;
        }

        /// <summary>
        /// Queues UpdateClient on the UI dispatcher at idle priority. Later calls are ignored until
        /// UpdateClient clears the pending flag, so at most one update is ever queued.
        /// </summary>
        public void RequestSimulationUpdate(float deltaTime)
        {
            Action<float> callback = UpdateClient;

            if (!m_requestSimulationUpdatePending) // only allow one active request
            {
                m_requestSimulationUpdatePending = true;
                Application.Current.Dispatcher.BeginInvoke(callback, DispatcherPriority.ApplicationIdle, deltaTime /*param */);
            }
        }
        
        // Called by the simulation update request thread
        private void RequestSimulationUpdate()
        {
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();
            
            try
            {
                // Spins without sleeping. It only sleeps while throttling is enabled, the
                // application is inactive and the connection is not remote.
                while (true)
                {
                    float timeSinceLastStep = (float)stopwatch.Elapsed.TotalSeconds;

                    // Due to the simulation update being dispatched at WPF DispatcherPriority.ApplicationIdle,
                    // large update intervals are favored over smaller (throttled) update intervals.  If the server is
                    // stepping at a lower rate something like euler will lose precision due to the large time steps.  Therefore we throttle
                    // the request sim update thread.
                    float minUpdateDuration = m_minIdleUpdateDuration;
                    // For a local connection the request rate follows the playback sample rate,
                    // for example 30 samples per second gives one request every 1/30 ≈ 0.033 s. A
                    // sample rate of zero would make the interval infinite, so no requests would
                    // be sent.
                    if (m_frontEnd.GetConnectionType() == hkVdbConnectionHandler.ConnectionType.LOCAL_CONNECTION)
                        minUpdateDuration = 1f / m_frontEnd.PlaybackController.PlaybackSamplesPerSecond;

                    if (timeSinceLastStep > minUpdateDuration)
                    {
                        // The elapsed time, which is at least the minimum interval, becomes the
                        // client's timeSinceLastStep. It is only used as dt for file playback.
                        RequestSimulationUpdate(timeSinceLastStep);
                        stopwatch.Reset();
                        stopwatch.Start();
                    }

                    // Throttle this thread if we should
                    if (m_shouldThrottle && !m_isApplicationActive)
                    {
                        if (m_frontEnd.ConnectionHandler.ActiveConnectionType != hkVdbConnectionHandler.ConnectionType.REMOTE_CONNECTION)
                        {
                            Thread.Sleep(500);
                        }
                    }
                }
            }
            catch (ThreadAbortException)
            {
            }
            catch(Exception e)
            {
                // Rethrows on the UI thread so the failure surfaces there. This background thread
                // then ends.
                Application.Current.Dispatcher.BeginInvoke(
                  new Action(() => { throw new Exception( "Exception caught on Simulation thread.", e ); }));
            }
        }

        /// <summary>
        /// Runs on the UI thread. Every return path must clear m_requestSimulationUpdatePending, or
        /// no further updates are ever requested.
        /// </summary>
        private void UpdateClient( float timeSinceLastStep )
        {
            if ( m_frontEnd.ScriptHandler == null || m_frontEnd.ConnectionHandler == null )
            {
                m_requestSimulationUpdatePending = false;
                return;
            }

            if ( !m_simulationLoopEnabled )
            {
                m_frontEnd.Render();
                m_requestSimulationUpdatePending = false;
                return;
            }

            // Compute the dt of the scene
            float dt = ComputeDeltaTime(timeSinceLastStep);

            // If server step thread failed to update character data, step the server before updating the client
            while (m_frontEnd.ConnectionHandler.ActiveConnection != null && m_numServerSteps > 0)
            {
                // Matches each server step the client has not caught up on with a client update,
                // bringing the count back to zero before a new server step is started.
                m_frontEnd.ConnectionHandler.ActiveConnection.UpdateClient(dt);
                Interlocked.Decrement(ref m_numServerSteps);
            }

            // The state is playing, so we can update the server before the client while we block waiting for the lock.
            if (!m_isServerStepping)
            {
                 m_deltaTime = dt;
                 m_serverStepHandle.Set();
            }

            // While the server is mid-step, the wait is sized to the server's dt in milliseconds,
            // for example 0.016 s gives 16 ms. Otherwise, or when dt is zero, it waits 250 ms per
            // round.
            int msTimeout = m_isServerStepping ? (int)(m_deltaTime == 0.0f ? 250.0f : m_deltaTime * 1000.0f) : 250;
            // Stops waiting if the server thread has died. The thread's finally block also sets
            // the handle, so the wait cannot hang on a dead thread.
            while (m_simulationStepThread.IsAlive && !m_clientStepHandle.WaitOne(msTimeout))
            {
                // animation client isn't exclusively locked while playback is paused
                // so we don't need to wait for the simulation thread
                if (m_frontEnd.ScriptHandler.IsPaused())
                    break;
            }
            // it is possible that the active connection has been reset while we are waiting (i.e. user changes active connection)
            // so we should check for null
            if (m_frontEnd.ConnectionHandler.ActiveConnection != null)
            {
                if (!m_isServerStepping)
                {
                    // Uses the same dt that was handed to the server. The decrement pairs this
                    // client update with the server step started above.
                    m_frontEnd.ConnectionHandler.ActiveConnection.UpdateClient(dt);
                    Interlocked.Decrement(ref m_numServerSteps);
                }
            }

            ConnectionStepped(this, dt);

            m_frontEnd.Render();

            m_requestSimulationUpdatePending = false;
        }

        // This is the heart of the client-server handling. This thread runs in lock step with the main thread.
        private void UpdateServer()
        {
            hkDataStore.InitThreadForBaseSystem("HATSimulationThread");
            try
            {
                while (true)
                {
                    // Blocks until the main thread or Acquire sets the handle. Reset comes before
                    // signalling the client, so a step is never run twice for one request.
                    m_serverStepHandle.WaitOne();
                    if (m_frontEnd.ConnectionHandler.ActiveConnection != null)
                    {
                        // Lets the UI thread see that a step is in progress, so it does not start
                        // another one and times its wait to this step.
                        m_isServerStepping = true;
                        m_frontEnd.ConnectionHandler.ActiveConnection.UpdateServer(m_deltaTime);
                        m_isServerStepping = false;
                        Interlocked.Increment(ref m_numServerSteps);
                    }
                    m_serverStepHandle.Reset();
                    m_clientStepHandle.Set();
                }
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception e)
            {
                Application.Current.Dispatcher.BeginInvoke(
                  new Action(() => { throw new Exception("Exception caught on Simulation thread.", e); }));
            }
            finally
            {
                hkDataStore.QuitThreadForBaseSystem();
                // Releases any waiting client even when the thread ends through abort or an
                // exception.
                m_clientStepHandle.Set();
            }
        }       

        /// <summary>
        /// Returns zero when the simulation should not advance: local playback disabled, file
        /// playback paused, a remote connection, or no connection.
        /// </summary>
        private float ComputeDeltaTime( float timeSinceLastStep )
        {
            float dt = 0.0f;
            switch (m_frontEnd.ConnectionHandler.ActiveConnectionType)
            {
                case hkVdbConnectionHandler.ConnectionType.LOCAL_CONNECTION:
                    if (m_frontEnd.PlaybackController.IsPlaybackEnabled)
                    {
                        // Server Stepping as client pulses: sim_dt = elapsed world time since last client pulse.
                        dt = (1.0f / m_frontEnd.PlaybackController.PlaybackSamplesPerSecond) * m_frontEnd.PlaybackController.PlaybackSpeedMultiplier;
                    }
                    break;
                case hkVdbConnectionHandler.ConnectionType.FILE_CONNECTION:
                    if (!m_frontEnd.PlaybackController.IsPaused())
                    {
                        // Server and Client Stepping Independently: sim_dt = elapsed world time since last simulation step.
                        dt = timeSinceLastStep * m_frontEnd.PlaybackController.PlaybackSpeedMultiplier;
                    }
                    break;
                case hkVdbConnectionHandler.ConnectionType.REMOTE_CONNECTION:
                    // We keep dt = 0 as the server will step at a specified step size
                    // and the local recording cache will play back in lock-step with the server.
                    break;
            }
            return dt;
        }

        public object OnMessagePumpMessage(object sender, string message, object parm1, object parm2, object parm3)
        {
            if (message == "ConfigEdited")
            {
                // Throttling is off unless the config key exists. The value is cast directly to
                // bool, so a non-bool value throws.
                m_shouldThrottle = hkDataStore.Config.ValueExists("Playback.ThrottleWhileInBackground") ? (bool)hkDataStore.Config.GetValue("Playback.ThrottleWhileInBackground") : false;
            }
            return null;
        }

    }
}
