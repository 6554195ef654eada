using System;
using System.Windows.Forms;
using System.IO.Compression;
using Havok.Graphics;
using System.Xml.Serialization;
using System.IO;
using Havok;

namespace LanroRen
{
    public class hkVdbConnectionHandler
    {

        public enum ConnectionType
        {
            LOCAL_CONNECTION = 0,
            REMOTE_CONNECTION = 1,
            FILE_CONNECTION = 2,
            NO_CONNECTION = 3
        }
        private hkVdbFrontEnd       m_frontEnd;
        private bool m_loopPlayback = true;
        private bool m_buildCacheDuringRecord = true;

        /// <summary>
        /// Fixed file names in the temp folder, so separate instances of the client share and
        /// overwrite the same cache files.
        /// </summary>
        private string m_cacheFilepath = Path.GetTempPath() + "BehaviorToolCache.hkm";
        private string m_cacheWithGeometryFilepath = Path.GetTempPath() + "BehaviorToolCacheWithGeometry.hkm";

        public event EventHandler ConnectionChanged = delegate { };

        public bool LoopPlayback
        {
            get { return m_loopPlayback; }
            set
            {
                m_loopPlayback = value;
                if (m_fileSimulationConnection is hkFileConnection)
                {
                    (m_fileSimulationConnection as hkFileConnection).LoopDuringPlayback = value;
                }
            }
        }

        // Defines an upper limit on the amount of memory used during movie recording.
        public float MaxMovieSize { get; set; }

        // Build a movie cache while recording during remote simulation.
        // If this is set to false, the server will send down the movie upon 
        // request of the client.
        public bool BuildCacheDuringRecord
        {
            get { return m_buildCacheDuringRecord;  }
            set { m_buildCacheDuringRecord = value; }
        }

        /// <summary>
        /// Derived from the runtime type of the active connection rather than stored, so it always
        /// matches ActiveConnection.
        /// </summary>
        public ConnectionType ActiveConnectionType
        {
            get
            {
                if (m_activeConnection is hkLocalConnection)
                    return ConnectionType.LOCAL_CONNECTION;

                if (m_activeConnection is hkRemoteConnection)
                    return ConnectionType.REMOTE_CONNECTION;

                if (m_activeConnection is hkFileConnection)
                    return ConnectionType.FILE_CONNECTION;

                return ConnectionType.NO_CONNECTION;
            }
        }

        internal hkVdbConnection ActiveConnection 
        { 
            get { return m_activeConnection;  }
        }

        internal hkVdbConnectionHandler(hkVdbFrontEnd frontEnd)
        {
            m_frontEnd = frontEnd;
        }

        public void ConnectToLocalSimulation(hbtEnvironment environment)
        {
            // Replaces any previous local connection without disconnecting it.
            m_localSimulationConnection = new hkLocalConnection(m_frontEnd.VdbClient, environment, m_frontEnd.Handle, m_frontEnd.ScriptHandler, m_frontEnd.CameraHandler);
            m_localSimulationConnection.Connect();
            // Make this the active connection
            m_activeConnection = m_localSimulationConnection;
        }

        public void DisconnectLocalSimulation()
        {
            if (m_localSimulationConnection != null)
            {
                if (m_activeConnection == m_localSimulationConnection)
                {
                    m_localSimulationConnection.Disconnect();
                    m_activeConnection = null;
                }
                m_localSimulationConnection = null;
                
            }
        }

        public void ConnectToRemoteSimulation(string hostname, int port)
        {
            // Lets clear the cache so that if you connect to a different server, and they register the same func,
            // you don't use the cached geometry.
            m_frontEnd.VdbClient.clearGeometryCache();
            m_remoteSimulationConnection = new hkRemoteConnection(hostname, port, m_frontEnd.VdbClient, m_frontEnd.Handle);
            m_remoteSimulationConnection.Connect();
            // Make it active
            m_activeConnection = m_remoteSimulationConnection;
        }

        public void DisconnectRemoteSimulation()
        {
            m_frontEnd.VdbClient.clearGeometryCache();
            if (m_remoteSimulationConnection != null)
            {
                m_remoteSimulationConnection.Disconnect();
                m_remoteSimulationConnection = null;

                // The file connection is only torn down here when a remote connection existed.
                if (m_fileSimulationConnection != null)
                {
                    m_fileSimulationConnection.Disconnect();
                    m_fileSimulationConnection = null;
                }
            }
            // Fallback if there is a local connection, or none
            if (m_localSimulationConnection != null)
            {
                m_activeConnection = m_localSimulationConnection;
                // Falls back to the local connection and reconnects it, because it was not kept
                // connected while it was inactive.
                m_activeConnection.Connect();
            }
            else
            {
                m_activeConnection = null;
            }
        }

        /// <summary>
        /// Plays back the cache that was built locally during recording, rather than reading a
        /// movie file.
        /// </summary>
        private void ConnectToCachedSimulation()
        {
            m_fileSimulationConnection = new hkFileConnection(m_frontEnd.VdbClient, null, LoopPlayback, m_frontEnd.PlaybackController);
            m_fileSimulationConnection.Connect();
            m_activeConnection = m_fileSimulationConnection;
            m_frontEnd.PlaybackController.Start();
        }

        // For recombining the packages that were saved into one file (as a tar)
        private void ConnectToFileSimulation(string filename)
        {
            // Suspends the simulation loop while loading, so UpdateClient only renders and never
            // steps the connection that is being replaced.
            m_frontEnd.SimulationHandler.SimulationLoopEnabled = false;

            hkModalProgress progressFrm = new hkModalProgress();
            progressFrm.Text = "Loading Movie...";
            progressFrm.Show();
            // The handler is removed once the movie is loaded, so no later load reaches this
            // closed progress form.
            hbtVdbClient.MovieFrameCachedHandler progressHandler = delegate(object sender, int bytesLoaded, int totalBytes)
            {
                progressFrm.progressUpdatedHandler(null, bytesLoaded / (float)totalBytes);
            };
            m_frontEnd.VdbClient.OnMovieFrameCached += progressHandler;

            m_fileSimulationConnection = new hkFileConnection(m_frontEnd.VdbClient, filename, LoopPlayback, m_frontEnd.PlaybackController);
            m_fileSimulationConnection.Connect();
            m_frontEnd.VdbClient.OnMovieFrameCached -= progressHandler;

            progressFrm.Close();

            m_frontEnd.SimulationHandler.SimulationLoopEnabled = true;
            m_activeConnection = m_fileSimulationConnection;
            m_frontEnd.PlaybackController.Start();
        }

        private void DisconnectFileSimulation()
        {
            if (m_fileSimulationConnection != null)
            {
                // Determine if we read from a cached file or a compressed movie
                if (m_frontEnd.VdbClient.movieFilename != m_cacheFilepath)
                {
                    m_frontEnd.VdbClient.clearGeometryCache();
                }
                m_fileSimulationConnection.Disconnect();
                m_fileSimulationConnection = null;
            }
      
            // Fallback
            if (m_remoteSimulationConnection != null)
            {
                // Falls back to remote first, then local, and reconnects whichever becomes active.
                m_activeConnection = m_remoteSimulationConnection;
                m_activeConnection.Connect();
            }
            else if (m_localSimulationConnection != null)
            {
                m_activeConnection = m_localSimulationConnection;
                m_activeConnection.Connect();
            }
            else
            {
                m_activeConnection = null;
            }
            m_frontEnd.PlaybackController.Stop();
        }

        public string GetRemoteHost()
        {
            string host = null;
            if (m_remoteSimulationConnection != null)
            {
                host = (m_remoteSimulationConnection as hkRemoteConnection).GetHost();
            }
            return host;
        }

        private void StartRecording()
        {
            // We only want to create the cache for a local simulation now.
            // If we are connected to a remote server, by default we tell the
            // server to send a movie when requested.
            if (ActiveConnectionType == ConnectionType.LOCAL_CONNECTION && m_buildCacheDuringRecord)
            {
                m_frontEnd.VdbClient.startRecording(m_cacheFilepath, true);
                
            }
            else
            {
                m_frontEnd.VdbClient.startRecording(m_cacheFilepath, false);
            }
            m_frontEnd.PlaybackController.Start();
        }

        private void StopRecording()
        {
            m_frontEnd.PlaybackController.Stop();
            // Plays back whichever cache recording produced: the locally built one, or the movie
            // file received from the server.
            if (m_frontEnd.VdbClient.wasCacheCreatedDuringRecord)
            {
                ConnectToCachedSimulation();
            }
            else // We must have received movie segments from the server
            {
                ConnectToFileSimulation(m_cacheFilepath);
            }
        }

        public void ToggleMovieState()
        {
            switch (m_frontEnd.PlaybackController.PlaybackState)
            {
                case hkVdbPlaybackHandler.State.SimulationReady:
                case hkVdbPlaybackHandler.State.SimulationPlaying:
                case hkVdbPlaybackHandler.State.SimulationPaused:
                case hkVdbPlaybackHandler.State.SimulationPausedWithScriptBreakpoint:
                case hkVdbPlaybackHandler.State.SimulationStoppedWithScriptError:
                case hkVdbPlaybackHandler.State.RemoteConnection:
                    if (m_frontEnd.VdbClient.isRecordingMovie )
                        StopRecording();
                    else
                        StartRecording();
                    break;
                case hkVdbPlaybackHandler.State.Recording:
                    StopRecording();
                    break;
                case hkVdbPlaybackHandler.State.MoviePlaying:
                case hkVdbPlaybackHandler.State.MoviePaused:
                    DisconnectFileSimulation();
                    break;
                default:
                    break;
            }
        }

        public void LoadMovieFromPrompt()
        {
            if (m_fileSimulationConnection != null)
            {
                DisconnectFileSimulation();
            }

            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = "compressed movie files (*.zip)|*.zip|All files (*.*)|*.*";
            dlg.FilterIndex = 1;
            dlg.Multiselect = false;
            dlg.CheckFileExists = true;
            dlg.CheckPathExists = true;
            dlg.RestoreDirectory = true;
            dlg.Title = "Open compressed movie file";

            DialogResult result = dlg.ShowDialog();
            if (result == DialogResult.OK)
            {
                var currentCursor = Cursor.Current;
                Cursor.Current = Cursors.WaitCursor;
                // Decompresses into the shared geometry cache file, overwriting any previous
                // contents.
                hkFileDecompressor decompressor = new hkFileDecompressor(dlg.FileName, m_cacheWithGeometryFilepath);
                bool success = decompressor.Decompress();
                if (!success)
                {
                    Cursor.Current = currentCursor;
                    MessageBox.Show("Failed to load movie: \n" + dlg.FileName +
                        "\nAre you sure it is the correct format (a zipped movie recorded by Havok Animation Tool)?", "Movie load failure",
                        MessageBoxButtons.OK, MessageBoxIcon.Information);
                    // File was corrupted or not a compatible version
                    return;
                }
                // We must clear the geometry cache here, to prevent the case where a movie from a previous 
                // connection and other movies recorded this connection have overlapping geometry id's (not uncommon)
                if (m_activeConnection != null)
                {
                    // Disconnects without clearing m_activeConnection: a file connection replaces
                    // it below, or, when the file is no movie, it is connected again.
                    m_activeConnection.Disconnect();
                }

                m_frontEnd.VdbClient.clearGeometryCache();

                // Determine if the movie has Geometry or Packages
                using (FileStream outFileStream = new FileStream(m_cacheWithGeometryFilepath, FileMode.Open))
                {
                    byte[] firstNumBytes = new byte[4];
                    outFileStream.Read(firstNumBytes, 0, 4);
                    // The first four bytes are read as a little-endian Int32 header value. Values
                    // below 256 are treated as a package version, and only then is the movie
                    // opened; otherwise the connection left for it is taken up again.
                    int readValue = BitConverter.ToInt32(firstNumBytes, 0);

                    // If we find a package version which is smaller than 256, it is a package version
                    if (readValue < 256)
                    {
                        ConnectToFileSimulation(m_cacheWithGeometryFilepath);
                    }
                    else if (m_activeConnection != null)
                    {
                        m_activeConnection.Connect();
                    }
                }
                Cursor.Current = currentCursor;
            }
        }

        public void SaveMoviePrompt()
        {
            // Display the save file prompt
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.Title = "Save compressed movie file";
            dlg.Filter = "compressed movie files (*.zip)|*.zip";
            dlg.FilterIndex = 1;
            dlg.DefaultExt = "*.zip";
            dlg.RestoreDirectory = true;
            DialogResult result = dlg.ShowDialog();
            if (result == DialogResult.OK)
            {
                // Merges the recording cache with the geometry hashes into the geometry cache
                // file, then compresses that file to the chosen path on a background thread.
                m_frontEnd.VdbClient.addHashedGeometriesToFile(m_cacheFilepath, m_cacheWithGeometryFilepath);
                hkFileCompressor compressor = new hkFileCompressor(dlg.FileName, m_cacheWithGeometryFilepath);
                compressor.CompressThreaded();
            }
        }

        /// <summary>
        /// Every assignment, including null or the same connection again, raises ConnectionChanged.
        /// </summary>
        private hkVdbConnection m_activeConnection 
        { 
            get{ return m_activeConnectionInternal; }
            set 
            { 
                m_activeConnectionInternal = value;
                ConnectionChanged(this, EventArgs.Empty);
            } 
        }
        private hkVdbConnection m_activeConnectionInternal;

        // Takes over when not recording or playing a file.
        private hkVdbConnection m_localSimulationConnection;

        // Takes over when not recording or playing a file.
        private hkVdbConnection m_remoteSimulationConnection;

        private hkVdbConnection m_fileSimulationConnection;
    }
}
