/*
 * Plays a recorded vdb file back through an hbtVdbClient by moving a time cursor and stepping the
 * client's current frame to follow it. The constructor subscribes to the client's frame-changed
 * and connect-failed events, and Disconnect detaches them again. Connect opens the file and seeds
 * the cursor from the client's current time. UpdateClient advances the cursor and frames on each
 * tick, and wraps to frame zero when looping is on and the movie is playing. While paused,
 * OnCurrentFrameChanged resyncs the cursor to whatever frame the client moved to.
 */
using System;
using System.Windows.Forms;
using Havok;
using Havok.Graphics;

namespace LanroRen
{
    /// <summary>
    /// A connection for viewing a vdb file offline.
    /// </summary>
    public class hkFileConnection : hkVdbConnection
    {
        string m_filename;
        /// <summary>
        /// Playback position in the client's time units; seeded in Connect, advanced in
        /// UpdateClient, reset on a loop and resynced while paused.
        /// </summary>
        float m_playbackCursor;
        hkVdbPlaybackHandler m_playbackController;

        public Boolean LoopDuringPlayback { get; set; }

        public hkFileConnection(hbtVdbClient vdbClient, string filename, bool loopDuringPlayback, hkVdbPlaybackHandler playbackController)
            : base(vdbClient)
        {
            m_vdbClient = vdbClient;
            m_filename = filename;
            LoopDuringPlayback = loopDuringPlayback;
            m_playbackController = playbackController;

            m_vdbClient.OnCurrentFrameChanged += new hbtVdbClient.EventHandler(OnCurrentFrameChanged);
            m_vdbClient.OnConnectFailed += new hbtVdbClient.ConnectFailedHandler(OnConnectFailed);
        }

        public override void Connect()
        {
            // With a null or empty filename the client's parameterless connect is used instead of
            // opening a file.
            if (String.IsNullOrEmpty(m_filename))
            {
                m_vdbClient.connect();
            }
            else
            {
                m_vdbClient.connect(m_filename);
            }
            m_playbackCursor = m_vdbClient.currentTime;
        }

        public override void Disconnect()
        {
            m_vdbClient.disconnect();

            // A new delegate for the same method on this instance matches the one added in the
            // constructor, so these lines detach it.
            m_vdbClient.OnCurrentFrameChanged -= new hbtVdbClient.EventHandler(OnCurrentFrameChanged);
            m_vdbClient.OnConnectFailed -= new hbtVdbClient.ConnectFailedHandler(OnConnectFailed);
        }

        public override void UpdateServer(float deltaTime)
        {
            // Nothing needs to be done - client playback is treated as a special case.
        }

        public override void UpdateClient(float deltaTime)
        {
            if (deltaTime > 0) // Disallow playback update while paused (otherwise can music to advance while paused).
            {
                m_playbackCursor += deltaTime;

                int frameAtPlayCursor = m_vdbClient.findFrameAtTime(m_playbackCursor);
                // Steps one frame at a time until the frame found for the cursor is reached or the
                // frame count is passed; from frame 4 with the cursor falling in frame 7 this runs
                // three increments.
                while (m_vdbClient.currentFrame != frameAtPlayCursor && m_vdbClient.currentFrame < m_vdbClient.numFrames)
                {
                    ++m_vdbClient.currentFrame;
                }

                // Wrapping needs all three conditions; the cursor then restarts at the time of
                // frame zero so the next tick does not jump straight back to the end.
                if (m_vdbClient.currentFrame >= m_vdbClient.numFrames &&
                    m_playbackController.PlaybackState == hkVdbPlaybackHandler.State.MoviePlaying &&
                    LoopDuringPlayback)
                {
                    m_vdbClient.currentFrame = 0;
                    m_playbackCursor = m_vdbClient.currentTime;
                }
            }
        }

        void OnCurrentFrameChanged(hbtVdbClient sender)
        {
            // There can be some kind of error accumulated between the scrubber and the movie cursor.
            if (m_playbackController.PlaybackState == hkVdbPlaybackHandler.State.MoviePaused)
            {
                m_playbackCursor = m_vdbClient.currentTime;
            }
        }

        void OnConnectFailed(String reasonForFailure)
        {
            System.Windows.Forms.MessageBox.Show(
                "Loading failed:\n\n" + reasonForFailure,
                "Movie Connection Failed",
                MessageBoxButtons.OK,
                MessageBoxIcon.Hand);
        }
    }
}
