/*
 * Drives the front end's playback timeline from outside the simulation: when enabled, it forces a
 * fixed-length duration display and moves the elapsed frame counter itself. Every method but
 * SetEnabled does nothing unless the control's ForceDurationDisplay flag is set, so SetEnabled
 * must run first. Step and go-to calls report the new local time in seconds through
 * LocalTimeChanged. Connection steps advance one frame, wrap to zero past the end and raise
 * PlaybackLooped.
 */
namespace LanroRen
{
    class hkOverrideTimelineUtil
    {
        protected hkVdbFrontEnd m_frontEnd;

        public bool Enabled
        {
            get { return m_frontEnd.PlaybackControl.ForceDurationDisplay;}
        }

        public delegate void LocalTimeChangedCallback(float localTime);
        public delegate void PlaybackLoopedCallback();

        /// <summary>
        /// The empty delegates let both callbacks be invoked without null checks, even when nothing
        /// has subscribed.
        /// </summary>
        public LocalTimeChangedCallback LocalTimeChanged = delegate { };
        public PlaybackLoopedCallback PlaybackLooped = delegate { };

        /// <summary>
        /// A value of -1 means no duration has been set; OnPlaybackSpeedChanged only restores
        /// durations above zero.
        /// </summary>
        protected float m_duration = -1;

        public hkOverrideTimelineUtil(hkVdbFrontEnd frontEnd)
        {
            m_frontEnd = frontEnd;
        }

        public void SetEnabled(bool enabled, float duration)
        {
            m_duration = duration;

            m_frontEnd.PlaybackControl.ForceDurationDisplay = enabled;
            // Disabling zeroes the displayed duration, but the requested duration is still kept in
            // m_duration.
            m_frontEnd.PlaybackControl.DurationInSeconds =  enabled ? duration : 0;
            m_frontEnd.PlaybackControl.ElapsedTimeInFrames = 0;

            // A running simulation switches to movie playing; any other state switches to movie
            // paused.
            if (m_frontEnd.PlaybackController.PlaybackState == hkVdbPlaybackHandler.State.SimulationPlaying)
            {
                m_frontEnd.PlaybackControl.SetPlaybackState(hkVdbPlaybackHandler.State.MoviePlaying);
            }
            else
            {
                m_frontEnd.PlaybackControl.SetPlaybackState(hkVdbPlaybackHandler.State.MoviePaused);
            }

            if (!enabled)
            {
                m_frontEnd.PlaybackController.Stop();
            }

            m_frontEnd.PlaybackControl.RebuildTimeline();
        }

        public void StepForward()
        {
            if (Enabled)
            {
                hkPlaybackControl playbackControl = m_frontEnd.PlaybackControl;
                if (playbackControl.ElapsedTimeInFrames < playbackControl.DurationInFrames)
                {
                    // Listeners get the time of the target frame before the counter moves, and
                    // nothing happens once elapsed frames reach DurationInFrames.
                    float localTime = m_frontEnd.PlaybackControl.FramesToSeconds(m_frontEnd.PlaybackControl.ElapsedTimeInFrames + 1);
                    LocalTimeChanged(localTime);
                    m_frontEnd.PlaybackControl.ElapsedTimeInFrames++;
                }
            }
        }

        public void StepBackward()
        {

            if (Enabled)
            {
                hkPlaybackControl playbackControl = m_frontEnd.PlaybackControl;
                // Stepping back stops at frame zero, so the counter never goes negative.
                if (playbackControl.ElapsedTimeInFrames > 0)
                {
                    float localTime = m_frontEnd.PlaybackControl.FramesToSeconds(m_frontEnd.PlaybackControl.ElapsedTimeInFrames - 1);
                    LocalTimeChanged(localTime);
                    m_frontEnd.PlaybackControl.ElapsedTimeInFrames--;
                }
            }

        }

        public void GoToStart()
        {
            if (Enabled)
            {
                LocalTimeChanged(0.0f);
                m_frontEnd.PlaybackControl.ElapsedTimeInFrames = 0;
            }
        }

        public void GoToEnd()
        {
            if (Enabled)
            {
                LocalTimeChanged(m_frontEnd.PlaybackControl.DurationInSeconds);
                // The end is reported in seconds but stored in frames, so the callback gets the
                // duration directly rather than a converted frame count.
                m_frontEnd.PlaybackControl.ElapsedTimeInFrames = m_frontEnd.PlaybackControl.DurationInFrames;
            }
        }

        public void GoToFrame(int frame)
        {
            if ( Enabled)
            {
                LocalTimeChanged(m_frontEnd.PlaybackControl.ElapsedTimeInSeconds);
            }
        }

        private delegate void connectionSteppedDelegate(object sender, float deltaTime);


        public void OnConnectionStepped(object sender, float deltaTime)
        {
            if (Enabled && deltaTime > 0)
            {
                // Calls from another thread are re-posted to the front end's UI thread with the
                // same arguments and handled there instead.
                if (m_frontEnd.InvokeRequired)
                {
                    m_frontEnd.BeginInvoke(new connectionSteppedDelegate(OnConnectionStepped), sender, deltaTime);
                    return;
                }

                hkPlaybackControl playbackControl = m_frontEnd.PlaybackControl;

                bool looped = false;
                // Example: with DurationInFrames 10 and 10 frames elapsed, the step would reach
                // 11, so the counter is reset to 0 and PlaybackLooped fires; at 9 elapsed it just
                // becomes 10.
                if (playbackControl.ElapsedTimeInFrames + 1 > playbackControl.DurationInFrames)
                {
                    looped = true;
                }

                playbackControl.ElapsedTimeInFrames++;
                if (looped)
                {
                    playbackControl.ElapsedTimeInFrames = 0;
                    PlaybackLooped();
                }
            }

        }

        public void OnPlaybackSpeedChanged(float playbackSpeed)
        {
            if (Enabled && m_duration > 0.0f)
            {
                // we don't want to change the duration, but reset the display to the beginning
                m_frontEnd.PlaybackControl.DurationInSeconds = m_duration;
                // GoToStart reports local time 0 and zeroes the elapsed frame counter.
                GoToStart();
            }
        }

    }
}
