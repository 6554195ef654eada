// A plain stand-in for the game client library of the remote debugger (hbtVdbClient,
// hbtBehaviorClient, hkbClientCharacterState, hbtEnvironment, hkaSkeleton, Methods), which can't be
// had here. No game exists either: hbtSimulatedGame plays one for tests; hbtEnvironment is one
// running in-process. A client links to a game by TCP, connect(host, port) (nothing answering gives
// OnConnectFailed), or in-process, connect(environment). What the game sends is queued and
// delivered in order by processWindowsMessage, which the client posts to the WinForms
// SynchronizationContext of the thread that made it: Connected, each viewer registered, characters
// added and activated, per step each character stepped and ConnectionStepped, and Disconnecting when
// either side ends the link. Calls made on that thread raise their events at once. startRecording
// writes the steps received to a movie file that connect(file) plays. The simulated game has no
// geometry, cameras, skins, physics or scripts: what is about those does nothing.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using Havok.Graphics;

namespace Havok
{
    public class hbtVdbClient : IDisposable
    {
        // A camera as the game describes it.
        public class Camera
        {
            public string Name;
            public hkgVector3CLR From, To, Up;
            public float NearPlane, FarPlane, FieldOfView;
        }

        public enum ConnectionType { LOCAL, REMOTE, Disk }

        // PAUSED is a live link or a loaded movie.
        public enum ConnectionStatus { DISCONNECTED, CONNECTING, PAUSED }

        public delegate void EventHandler(hbtVdbClient sender);
        public delegate void ConnectionSteppedHandler(hbtVdbClient sender, float deltaTime);
        public delegate void ConnectFailedHandler(string reason);
        public delegate void MovieFrameCachedHandler(object sender, int bytesLoaded, int totalBytes);
        public delegate void PluginHandler(object sender, string pluginName, int id);
        public delegate void CameraChangedHandler(object sender, Camera camera);
        public delegate void GeometryHashAddedHandler(object sender, UInt64 hash, UInt64 id);
        public delegate void GeometryHashFinalizedHandler(object sender, UInt64 hash, hkgDisplayObjectCLR geometry, UInt64 id);
        public delegate void GeometryAddedHandler(object sender, hkgDisplayObjectCLR geometry, UInt64 id);
        public delegate void GeometryHandler(object sender, UInt64 id);
        public delegate void GeometryTransformChangedHandler(object sender, UInt64 id, hkgMatrix4CLR transform);
        public delegate void GeometryColorChangedHandler(object sender, UInt64 id, Color color);
        public delegate void GeometryTransparencyChangedHandler(object sender, UInt64 id, float transparency);
        public delegate void RemoveAllGeometryHandler(object sender, bool removeReferences);
        public delegate void GeometrySetPickableHandler(object sender, UInt64 id, bool pickable);
        public delegate void DrawTextHandler(object sender, string text, hkgVector3CLR position, Color color);

        public event EventHandler Connected, Disconnecting, OnCurrentFrameChanged;
        public event ConnectionSteppedHandler ConnectionStepped;
        public event ConnectFailedHandler OnConnectFailed;
        public event MovieFrameCachedHandler OnMovieFrameCached;
        public event PluginHandler OnPluginRegistered;
#pragma warning disable 67 // Never raised: the simulated game sends no geometry, cameras or texts.
        public event EventHandler EnterReconnectForRecordingPhase, ExitReconnectForRecordingPhase;
        public event PluginHandler OnPluginSelected;
        public event CameraChangedHandler OnCameraChanged;
        public event GeometryHashAddedHandler OnGeometryHashAdded;
        public event GeometryHashFinalizedHandler OnGeometryHashFinalized;
        public event GeometryAddedHandler OnGeometryAdded;
        public event GeometryHandler OnGeometryRemoved, OnGeometryShown, OnGeometryHidden;
        public event GeometryTransformChangedHandler OnGeometryChangedTransform;
        public event GeometryColorChangedHandler OnGeometryChangedColor;
        public event GeometryTransparencyChangedHandler OnGeometryChangedTransparency;
        public event RemoveAllGeometryHandler OnGeometryAllHidden;
        public event GeometrySetPickableHandler OnGeometrySetPickable;
        public event DrawTextHandler OnDrawText3D;
#pragma warning restore 67

        // The client made last, until it is disposed.
        public static hbtVdbClient m_instance;

        // Movie file: Int32 version (this value), then a frame at startRecording and one per step
        // received while recording: Single time since the recording began, Int32 character count,
        // and the characters as hkbClientCharacterState.write puts them.
        const int k_movieVersion = 1;

        class Frame
        {
            public float Time;
            public List<hkbClientCharacterState> Characters = new List<hkbClientCharacterState>();
        }

        readonly SynchronizationContext m_context;
        readonly Queue<Action> m_pending = new Queue<Action>();
        readonly hbtBehaviorClient m_behaviorClient;
        readonly HashSet<int> m_enabledPlugins = new HashSet<int>();
        // Raised by every disconnect: what an older link sent is dropped on delivery.
        volatile int m_session;
        hbtSimulatedGame m_game;
        TcpClient m_tcp;
        string[] m_plugins = new string[0];
        float m_liveTime, m_recordingStart;
        List<Frame> m_movie;
        int m_currentFrame;
        BinaryWriter m_recorder;
        string m_recordingPath;

        // Drawing takes the context of each draw call; this one isn't kept.
        public hbtVdbClient(hkgDisplayContextCLR context)
        {
            m_context = SynchronizationContext.Current as WindowsFormsSynchronizationContext ?? new WindowsFormsSynchronizationContext();
            m_behaviorClient = new hbtBehaviorClient(this);
            m_instance = this;
        }

        public ConnectionType connectionType { get; private set; }
        public ConnectionStatus connectionStatus { get; private set; }
        public bool isRecordingMovie { get { return m_recorder != null; } }
        public bool wasCacheCreatedDuringRecord { get; private set; }
        public bool hasMovieLoaded { get { return m_movie != null; } }
        public string movieFilename { get; private set; }
        public UInt64 pickedObjectId { get; private set; }

        // The last frame's index: frames run from 0 to numFrames.
        public int numFrames { get { return m_movie != null ? m_movie.Count - 1 : 0; } }

        // Seconds: the current frame's time in a movie, else the game's time at its last step.
        public float currentTime { get { return m_movie != null ? m_movie[m_currentFrame].Time : m_liveTime; } }

        // Setting it restores that movie frame (clamped), steps the characters by the time between
        // the frames and raises OnCurrentFrameChanged.
        public int currentFrame
        {
            get { return m_currentFrame; }
            set
            {
                if (m_movie == null) return;
                float time = currentTime;
                restore(Math.Max(0, Math.Min(value, numFrames)));
                stepCharacters(currentTime - time);
                OnCurrentFrameChanged?.Invoke(this);
            }
        }

        // Nothing is drawn with shaders here.
        public void addShaderSearchPath(string path) { }
        public hbtBehaviorClient createBehaviorClient() { return m_behaviorClient; }

        // Delivers, in order, what the linked game has sent so far.
        public void processWindowsMessage(IntPtr lParam)
        {
            while (true)
            {
                Action action;
                lock (m_pending)
                {
                    if (m_pending.Count == 0) return;
                    action = m_pending.Dequeue();
                }
                action();
            }
        }

        // Connects by TCP and links to the hbtSimulatedGame of this process listening on that port;
        // any other server that answers is a game without characters.
        public void connect(string host, int port)
        {
            disconnect();
            int session = m_session;
            connectionType = ConnectionType.REMOTE;
            connectionStatus = ConnectionStatus.CONNECTING;
            var tcp = m_tcp = new TcpClient();
            try
            {
                tcp.BeginConnect(host, port, result =>
                {
                    try
                    {
                        tcp.EndConnect(result);
                        hbtSimulatedGame game;
                        lock (hbtSimulatedGame.s_listening)
                        {
                            if (!hbtSimulatedGame.s_listening.TryGetValue(port, out game)) game = new hbtSimulatedGame();
                        }
                        game.attach(this, session);
                        // The game sends nothing: the read ends when it closes the connection, and so does the link.
                        tcp.GetStream().BeginRead(new byte[1], 0, 1, read => post(session, disconnect), null);
                    }
                    catch (Exception e)
                    {
                        post(session, () => failConnect(e.Message));
                    }
                }, null);
            }
            catch (Exception e)
            {
                post(session, () => failConnect(e.Message));
            }
        }

        // Links to a game running in this process.
        public void connect(hbtEnvironment environment)
        {
            disconnect();
            connectionType = ConnectionType.LOCAL;
            connectionStatus = ConnectionStatus.CONNECTING;
            environment.attach(this, m_session);
        }

        // Plays the recording made last.
        public void connect()
        {
            if (m_recordingPath != null)
            {
                connect(m_recordingPath);
                return;
            }
            disconnect();
            OnConnectFailed?.Invoke("Nothing has been recorded.");
        }

        // Loads a movie (raising OnMovieFrameCached per frame read) and shows its first frame.
        public void connect(string movieFile)
        {
            disconnect();
            List<Frame> movie = new List<Frame>();
            try
            {
                using (FileStream file = File.OpenRead(movieFile))
                using (BinaryReader reader = new BinaryReader(file))
                {
                    int version = reader.ReadInt32();
                    if (version != k_movieVersion) throw new InvalidDataException("Unknown movie version " + version + ".");
                    while (file.Position < file.Length)
                    {
                        Frame frame = new Frame { Time = reader.ReadSingle() };
                        for (int n = reader.ReadInt32(); n > 0; n--) frame.Characters.Add(hkbClientCharacterState.read(reader));
                        movie.Add(frame);
                        OnMovieFrameCached?.Invoke(this, (int)file.Position, (int)file.Length);
                    }
                }
                if (movie.Count == 0) throw new InvalidDataException("The movie holds no frames.");
            }
            catch (Exception e)
            {
                OnConnectFailed?.Invoke(e.Message);
                return;
            }
            m_movie = movie;
            movieFilename = movieFile;
            connectionType = ConnectionType.Disk;
            connectionStatus = ConnectionStatus.PAUSED;
            foreach (Frame frame in movie)
            {
                foreach (var character in frame.Characters)
                {
                    if (m_behaviorClient.getCharacterStateById(character.m_characterId) == null) m_behaviorClient.m_characters.Add(character.clone());
                }
            }
            restore(0);
            var characters = new List<hkbClientCharacterState>(m_behaviorClient.m_characters);
            post(m_session, () =>
            {
                Connected?.Invoke(this);
                characters.ForEach(m_behaviorClient.announce);
            });
        }

        // Ends the link or movie and any recording. If something was connected, raises Disconnecting,
        // then deactivates and removes its characters.
        public void disconnect()
        {
            m_session++;
            m_game = null;
            if (m_tcp != null) m_tcp.Close();
            m_tcp = null;
            bool wasConnected = connectionStatus == ConnectionStatus.PAUSED;
            connectionStatus = ConnectionStatus.DISCONNECTED;
            if (wasConnected)
            {
                Disconnecting?.Invoke(this);
                m_behaviorClient.removeAll();
            }
            if (m_recorder != null) m_recorder.Close();
            m_recorder = null;
            m_movie = null;
            m_currentFrame = 0;
            pickedObjectId = 0;
        }

        public void Dispose()
        {
            disconnect();
            if (m_instance == this) m_instance = null;
        }

        // The simulated game sends no geometry, so there is none cached.
        public void clearGeometryCache() { }

        // Writes the current state, then the state at each step received, to cachePath until the next
        // connect or disconnect. buildCacheLocally is only reported back by wasCacheCreatedDuringRecord.
        public void startRecording(string cachePath, bool buildCacheLocally)
        {
            if (m_recorder != null) m_recorder.Close();
            m_recorder = new BinaryWriter(new FileStream(cachePath, FileMode.Create, FileAccess.Write, FileShare.Read));
            m_recorder.Write(k_movieVersion);
            m_recordingPath = cachePath;
            m_recordingStart = m_liveTime;
            wasCacheCreatedDuringRecord = buildCacheLocally;
            writeFrame(0);
        }

        // Copies the movie: the simulated game has no geometry to add to it.
        public void addHashedGeometriesToFile(string sourcePath, string destinationPath) { File.Copy(sourcePath, destinationPath, true); }

        // The last frame at or before the time (0 before the first).
        public int findFrameAtTime(float seconds)
        {
            int frame = 0;
            while (frame < numFrames && m_movie[frame + 1].Time <= seconds) frame++;
            return frame;
        }

        public void enablePlugin(int id) { m_enabledPlugins.Add(id); }
        public void disablePlugin(int id) { m_enabledPlugins.Remove(id); }

        // No objects to drag here: only the picked id is kept.
        public void mousePickStart(UInt64 id, hkgVector3CLR pointWorld) { pickedObjectId = id; }
        public void mousePickDrag(hkgVector3CLR pointWorld) { }
        public void mousePickEnd() { pickedObjectId = 0; }

        // While the "Behavior Pose" viewer is on, draws every bone as a line from its parent.
        public void drawImmediateModeBones(hkgDisplayContextCLR context)
        {
            if (!m_enabledPlugins.Contains(Array.IndexOf(m_plugins, "Behavior Pose"))) return;
            context.beginGroup(hkgDisplayContextCLR.ImmGroup.HKG_IMM_LINES);
            foreach (var character in m_behaviorClient.m_characters)
            {
                short[] parents = character.m_skeleton.m_parentIndices.GetArray();
                for (int bone = 0; bone < parents.Length; bone++)
                {
                    if (parents[bone] < 0) continue;
                    context.setCurrentPosition(character.boneWorld(parents[bone]).getTranslation());
                    context.setCurrentPosition(character.boneWorld(bone).getTranslation());
                }
            }
            context.endGroup(false);
        }

        // The simulated game sends no debug lines.
        public void drawImmediateModeDisplayLines(hkgDisplayContextCLR context) { }

        // The simulated game runs in this process; empty when none is linked.
        public string getRemotePlatformString() { return m_game != null ? Environment.OSVersion.Platform.ToString() : ""; }

        internal hbtSimulatedGame game { get { return m_game; } }
        internal int session { get { return m_session; } }

        // Queues an action for the client's thread; dropped if the session's link has ended by then.
        internal void post(int session, Action action)
        {
            lock (m_pending)
            {
                m_pending.Enqueue(() => { if (session == m_session) action(); });
            }
            m_context.Post(state => processWindowsMessage(IntPtr.Zero), null);
        }

        internal void linkUp(hbtSimulatedGame game, string[] viewers, List<hkbClientCharacterState> characters)
        {
            m_game = game;
            m_plugins = viewers;
            m_enabledPlugins.Clear();
            connectionStatus = ConnectionStatus.PAUSED;
            Connected?.Invoke(this);
            for (int id = 0; id < viewers.Length; id++) OnPluginRegistered?.Invoke(this, viewers[id], id);
            characters.ForEach(m_behaviorClient.add);
        }

        internal void applyStep(float deltaTime, float time, List<hkbClientCharacterState> snapshot)
        {
            m_liveTime = time;
            takePoses(snapshot);
            m_behaviorClient.simulationState = hkbWorldEnums.SimulationState.SIM_STATE_COMPLETE;
            if (m_recorder != null) writeFrame(time - m_recordingStart);
            stepCharacters(deltaTime);
        }

        void stepCharacters(float deltaTime)
        {
            foreach (var character in m_behaviorClient.m_characters.ToArray()) m_behaviorClient.stepped(character.m_characterId, deltaTime);
            ConnectionStepped?.Invoke(this, deltaTime);
        }

        void restore(int frame)
        {
            m_currentFrame = frame;
            takePoses(m_movie[frame].Characters);
        }

        void takePoses(List<hkbClientCharacterState> states)
        {
            foreach (var state in states)
            {
                var character = m_behaviorClient.getCharacterStateById(state.m_characterId);
                if (character != null) character.takePose(state);
            }
        }

        void writeFrame(float time)
        {
            m_recorder.Write(time);
            m_recorder.Write(m_behaviorClient.m_characters.Count);
            m_behaviorClient.m_characters.ForEach(c => c.write(m_recorder));
            m_recorder.Flush();
        }

        void failConnect(string reason)
        {
            m_tcp.Close();
            m_tcp = null;
            connectionStatus = ConnectionStatus.DISCONNECTED;
            OnConnectFailed?.Invoke(reason);
        }
    }

    public class hbtBehaviorClient : IDisposable
    {
        public delegate void CharacterHandler(hbtBehaviorClient client, UInt64 characterId, string characterName);
        public delegate void CharacterSteppedHandler(hbtBehaviorClient client, ulong characterId, float deltaTime);
        public delegate void CharacterSkinChangedHandler(hbtBehaviorClient client, ulong characterId, ulong[] skinIds);

        // The character events name the character by its instance name.
        public event CharacterHandler OnCharacterAdded, OnCharacterRemoved, OnCharacterActivated, OnCharacterDeactivated, OnCharacterShown, OnCharacterHidden;
        public event CharacterSteppedHandler OnCharacterStepped;
#pragma warning disable 67 // Never raised: the simulated game's characters have no skins.
        public event CharacterSkinChangedHandler OnCharacterSkinChanged;
#pragma warning restore 67

        readonly hbtVdbClient m_vdbClient;
        internal readonly List<hkbClientCharacterState> m_characters = new List<hkbClientCharacterState>();

        internal hbtBehaviorClient(hbtVdbClient vdbClient)
        {
            m_vdbClient = vdbClient;
            selectedCharacterId = ulong.MaxValue;
            simulationState = hkbWorldEnums.SimulationState.SIM_STATE_TERMINATED;
        }

        // ulong.MaxValue when none is selected.
        public ulong selectedCharacterId { get; private set; }

        // COMPLETE once a step has come in, TERMINATED while no game is linked.
        public hkbWorldEnums.SimulationState simulationState { get; internal set; }

        public void selectCharacter(UInt64 characterId) { selectedCharacterId = characterId; }
        public void showCharacter(UInt64 characterId) { setVisible(characterId, true); }
        public void hideCharacter(UInt64 characterId) { setVisible(characterId, false); }
        public int getNumCharacters() { return m_characters.Count; }

        // Null for an index out of range.
        public hkbClientCharacterState getCharacterStateByIndex(int index) { return index >= 0 && index < m_characters.Count ? m_characters[index] : null; }

        // Null for an unknown id.
        public hkbClientCharacterState getCharacterStateById(ulong characterId) { return m_characters.Find(c => c.m_characterId == characterId); }

        // Identity for an unknown id.
        public hkgMatrix4CLR getWorldFromModel(ulong characterId) { return getBoneTransformWorld(characterId, UInt16.MaxValue); }

        // World-from-model for a bone the character doesn't have, identity for an unknown id.
        public hkgMatrix4CLR getBoneTransformWorld(ulong characterId, UInt16 boneIndex)
        {
            var character = getCharacterStateById(characterId);
            if (character != null) return character.boneWorld(boneIndex);
            var identity = new hkgMatrix4CLR();
            identity.setIdentity();
            return identity;
        }

        // Adds the world positions of the character's origin and bones to the box.
        public void getAabb(ulong characterId, hkgAabbCLR aabb)
        {
            var character = getCharacterStateById(characterId);
            if (character == null) return;
            aabb.addPoint(character.m_worldFromModel.getTranslation());
            for (int bone = 0; bone < character.m_poseModelSpace.Count; bone++) aabb.addPoint(character.boneWorld(bone).getTranslation());
        }

        // -1 when the character has no such variable.
        public int getVariableIdFromName(ulong characterId, string name)
        {
            var character = getCharacterStateById(characterId);
            return character != null ? character.m_variables.FindIndex(v => v.Key == name) : -1;
        }

        // Both leave the value as it is when the character has no variable of that name and type.
        public void getVariableValue(ulong characterId, string name, ref hkgVector3CLR value)
        {
            object found = variable(characterId, name);
            if (found is hkgVector3CLR) value = (hkgVector3CLR)found;
        }

        public void getVariableValue(ulong characterId, string name, ref float value)
        {
            object found = variable(characterId, name);
            if (found is float) value = (float)found;
        }

        // Sets each value on the characters that have a variable of that name, here and in the game.
        public void updateCameraVariables(List<string> names, List<string> vectorNames, List<float> values, List<hkgVector3CLR> vectorValues)
        {
            for (int i = 0; i < names.Count; i++) setVariable(names[i], values[i]);
            for (int i = 0; i < vectorNames.Count; i++) setVariable(vectorNames[i], vectorValues[i]);
        }

        // Raises the event, by name, on the character in the linked game.
        public void raiseEvent(ulong characterId, string eventName)
        {
            if (m_vdbClient.game != null) m_vdbClient.game.raiseEvent(characterId, eventName);
        }

        // The simulated game's characters play no clips, extract no motion and run no scripts.
        public void setLocalTimeOfClipGenerator(ulong characterId, ushort nodeId, float localTime) { }
        public void accumulateMotionAll(bool accumulate) { }
        public void rebuildScriptsAll() { }
        public void rebuildScripts(ulong characterId) { }

        public void Dispose() { }

        internal void add(hkbClientCharacterState character)
        {
            m_characters.Add(character);
            announce(character);
        }

        internal void announce(hkbClientCharacterState character)
        {
            OnCharacterAdded?.Invoke(this, character.m_characterId, character.m_instanceName);
            OnCharacterActivated?.Invoke(this, character.m_characterId, character.m_instanceName);
            if (character.m_visible) OnCharacterShown?.Invoke(this, character.m_characterId, character.m_instanceName);
        }

        internal void stepped(ulong characterId, float deltaTime) { OnCharacterStepped?.Invoke(this, characterId, deltaTime); }

        internal void removeAll()
        {
            var characters = m_characters.ToArray();
            m_characters.Clear();
            selectedCharacterId = ulong.MaxValue;
            simulationState = hkbWorldEnums.SimulationState.SIM_STATE_TERMINATED;
            foreach (var character in characters)
            {
                OnCharacterDeactivated?.Invoke(this, character.m_characterId, character.m_instanceName);
                OnCharacterRemoved?.Invoke(this, character.m_characterId, character.m_instanceName);
            }
        }

        void setVisible(ulong characterId, bool visible)
        {
            var character = getCharacterStateById(characterId);
            if (character == null) return;
            character.m_visible = visible;
            (visible ? OnCharacterShown : OnCharacterHidden)?.Invoke(this, characterId, character.m_instanceName);
        }

        object variable(ulong characterId, string name)
        {
            int id = getVariableIdFromName(characterId, name);
            return id >= 0 ? getCharacterStateById(characterId).m_variables[id].Value : null;
        }

        void setVariable(string name, object value)
        {
            foreach (var character in m_characters)
            {
                int id = character.m_variables.FindIndex(v => v.Key == name);
                if (id < 0) continue;
                character.m_variables[id] = new KeyValuePair<string, object>(name, value);
                if (m_vdbClient.game != null) m_vdbClient.game.setVariable(character.m_characterId, name, value);
            }
        }
    }

    public class hkbClientCharacterState
    {
        public ulong m_characterId;
        public string m_templateName, m_instanceName;
        public bool m_visible;
        public hkaSkeleton m_skeleton;
        public hkArray<hkgMatrix4CLR> m_poseModelSpace = new hkArray<hkgMatrix4CLR>();
        public hkArray<ulong> m_deformableSkinIds = new hkArray<ulong>(), m_rigidSkinIds = new hkArray<ulong>();
        public string m_localScriptsPath, m_remoteScriptsPath;

        internal hkgMatrix4CLR m_worldFromModel;
        // By variable id; a value is a float or an hkgVector3CLR.
        internal List<KeyValuePair<string, object>> m_variables = new List<KeyValuePair<string, object>>();

        internal hkbClientCharacterState clone()
        {
            var copy = (hkbClientCharacterState)MemberwiseClone();
            copy.takePose(this);
            return copy;
        }

        internal void takePose(hkbClientCharacterState from)
        {
            m_worldFromModel = from.m_worldFromModel;
            m_poseModelSpace = new hkArray<hkgMatrix4CLR>(from.m_poseModelSpace);
            m_variables = new List<KeyValuePair<string, object>>(from.m_variables);
        }

        internal hkgMatrix4CLR boneWorld(int bone)
        {
            var world = m_worldFromModel;
            if (bone < m_poseModelSpace.Count) world.setMult(world, m_poseModelSpace[bone]);
            return world;
        }

        // UInt64 id, template and instance names, Boolean visible, Int32 bone count and per bone its
        // name and Int16 parent index, world-from-model matrix, Int32 pose count and the model-space
        // matrices (a matrix is 16 Singles, row by row).
        internal void write(BinaryWriter writer)
        {
            writer.Write(m_characterId);
            writer.Write(m_templateName);
            writer.Write(m_instanceName);
            writer.Write(m_visible);
            writer.Write(m_skeleton.m_bones.Count);
            for (int bone = 0; bone < m_skeleton.m_bones.Count; bone++)
            {
                writer.Write(m_skeleton.m_bones[bone].m_name);
                writer.Write(m_skeleton.m_parentIndices[bone]);
            }
            Array.ForEach(m_worldFromModel.ToArray(), writer.Write);
            writer.Write(m_poseModelSpace.Count);
            m_poseModelSpace.ForEach(m => Array.ForEach(m.ToArray(), writer.Write));
        }

        internal static hkbClientCharacterState read(BinaryReader reader)
        {
            var state = new hkbClientCharacterState
            {
                m_characterId = reader.ReadUInt64(),
                m_templateName = reader.ReadString(),
                m_instanceName = reader.ReadString(),
                m_visible = reader.ReadBoolean()
            };
            string[] names = new string[reader.ReadInt32()];
            short[] parents = new short[names.Length];
            for (int bone = 0; bone < names.Length; bone++)
            {
                names[bone] = reader.ReadString();
                parents[bone] = reader.ReadInt16();
            }
            state.m_skeleton = new hkaSkeleton(names, parents);
            state.m_worldFromModel = readMatrix(reader);
            for (int n = reader.ReadInt32(); n > 0; n--) state.m_poseModelSpace.Add(readMatrix(reader));
            return state;
        }

        static hkgMatrix4CLR readMatrix(BinaryReader reader)
        {
            float[] elements = new float[16];
            for (int i = 0; i < 16; i++) elements[i] = reader.ReadSingle();
            var matrix = new hkgMatrix4CLR();
            matrix.FromArray(elements);
            return matrix;
        }
    }

    public class hkArray<T> : List<T>
    {
        public hkArray() { }
        public hkArray(IEnumerable<T> items) : base(items) { }
        public T[] GetArray() { return ToArray(); }
    }

    public class hkaSkeleton
    {
        public hkArray<hkaBone> m_bones = new hkArray<hkaBone>();
        // Per bone, its parent's index; -1 for a root.
        public hkArray<short> m_parentIndices = new hkArray<short>();

        public hkaSkeleton(string[] boneNames, short[] parentIndices)
        {
            Array.ForEach(boneNames, name => m_bones.Add(new hkaBone { m_name = name }));
            m_parentIndices.AddRange(parentIndices);
        }
    }

    public class hkaBone
    {
        public string m_name;
    }

    public static class hkbWorldEnums
    {
        public enum SimulationState { SIM_STATE_COMPLETE, SIM_STATE_TERMINATED }
    }

    // Their character is the tool's own CharacterCLI class, which this library can't name (the tool
    // references it, not the reverse): it is typed object. No scripts run here, so no function is
    // known: the outputs are left as they are.
    public static class Methods
    {
        public static void getFilenameFromFunction(object character, string functionName, ref string fileName) { }
        public static void getLineNumberOfFunction(object character, string functionName, ref int lineNumber) { }

        // No physics runs here: no viewer belongs to a group, and no ragdoll is in the world.
        public static class Physics
        {
            public static List<string> getViewerNames(string group) { return new List<string>(); }
            public static bool isRagdollInWorld(object character) { return false; }
        }
    }

    // ---- The game side. No game exists here: this part plays one, for tests only. ----

    // A simulated game: characters with skeletons, poses, world transforms and variables, stepped by
    // hand. Linked clients get its viewers and characters at once, new characters as they are added,
    // and every character's state at each step (changes between steps come with the next).
    public class hbtSimulatedGame
    {
        internal static readonly Dictionary<int, hbtSimulatedGame> s_listening = new Dictionary<int, hbtSimulatedGame>();

        // The game's viewers; a viewer's id is its index.
        static readonly string[] k_viewers =
        {
            "RemoteObject", "BehaviorServer", "Behavior Characters", "Behavior World From Model",
            "Behavior Foot IK", "Behavior Look At IK", "Behavior Docking", "Behavior Pose",
            "Behavior Aabb Viewer", "Behavior Extracted Motion", "Behavior Local Frames", "Character Model Vectors"
        };

        readonly List<hkbClientCharacterState> m_characters = new List<hkbClientCharacterState>();
        readonly List<KeyValuePair<hbtVdbClient, int>> m_links = new List<KeyValuePair<hbtVdbClient, int>>();
        readonly List<TcpClient> m_accepted = new List<TcpClient>();
        readonly List<KeyValuePair<ulong, string>> m_raisedEvents = new List<KeyValuePair<ulong, string>>();
        TcpListener m_listener;
        int m_port;
        ulong m_lastId;
        float m_time;

        // Listens on the loopback address at the port (0 for a free one) for clients; returns the port.
        public int listen(int port)
        {
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            lock (s_listening) lock (this)
            {
                m_listener = listener;
                m_port = ((IPEndPoint)listener.LocalEndpoint).Port;
                s_listening[m_port] = this;
            }
            listener.BeginAcceptTcpClient(accept, listener);
            return m_port;
        }

        // Exits: stops listening, closes its connections and ends the link of every client.
        public void close()
        {
            lock (s_listening) lock (this)
            {
                if (m_listener != null)
                {
                    s_listening.Remove(m_port);
                    m_listener.Stop();
                }
                m_listener = null;
                m_accepted.ForEach(c => c.Close());
                m_accepted.Clear();
                send(client => client.disconnect());
                m_links.Clear();
            }
        }

        // Adds a character (hidden until a client shows it) and returns its id.
        public ulong addCharacter(string templateName, string instanceName, hkaSkeleton skeleton, hkgMatrix4CLR[] poseModelSpace, hkgMatrix4CLR worldFromModel)
        {
            lock (this)
            {
                var character = new hkbClientCharacterState
                {
                    m_characterId = ++m_lastId,
                    m_templateName = templateName,
                    m_instanceName = instanceName,
                    m_skeleton = skeleton,
                    m_poseModelSpace = new hkArray<hkgMatrix4CLR>(poseModelSpace),
                    m_worldFromModel = worldFromModel
                };
                m_characters.Add(character);
                var sent = character.clone();
                send(client => client.createBehaviorClient().add(sent.clone()));
                return character.m_characterId;
            }
        }

        public void setWorldFromModel(ulong characterId, hkgMatrix4CLR worldFromModel)
        {
            lock (this)
            {
                var character = m_characters.Find(c => c.m_characterId == characterId);
                if (character != null) character.m_worldFromModel = worldFromModel;
            }
        }

        // Sets a variable (a float or an hkgVector3CLR), adding it to the character if it is new.
        public void setVariable(ulong characterId, string name, object value)
        {
            lock (this)
            {
                var character = m_characters.Find(c => c.m_characterId == characterId);
                if (character == null) return;
                int id = character.m_variables.FindIndex(v => v.Key == name);
                var variable = new KeyValuePair<string, object>(name, value);
                if (id >= 0) character.m_variables[id] = variable;
                else character.m_variables.Add(variable);
            }
        }

        // Keeps an event raised on one of its characters.
        internal void raiseEvent(ulong characterId, string eventName)
        {
            lock (this)
            {
                if (m_characters.Exists(c => c.m_characterId == characterId)) m_raisedEvents.Add(new KeyValuePair<ulong, string>(characterId, eventName));
            }
        }

        // The events raised on its characters so far, oldest first: the character's id and the event's name.
        public List<KeyValuePair<ulong, string>> getRaisedEvents()
        {
            lock (this) return new List<KeyValuePair<ulong, string>>(m_raisedEvents);
        }

        // Advances the game's time and sends every character's state to the linked clients.
        public virtual void step(float deltaTime)
        {
            lock (this)
            {
                m_time += deltaTime;
                float time = m_time;
                var snapshot = m_characters.ConvertAll(c => c.clone());
                send(client => client.applyStep(deltaTime, time, snapshot));
            }
        }

        internal void attach(hbtVdbClient client, int session)
        {
            lock (this)
            {
                m_links.Add(new KeyValuePair<hbtVdbClient, int>(client, session));
                var characters = m_characters.ConvertAll(c => c.clone());
                client.post(session, () => client.linkUp(this, k_viewers, characters));
            }
        }

        // To every client still on its link; the caller holds the lock.
        void send(Action<hbtVdbClient> action)
        {
            m_links.RemoveAll(link => link.Key.session != link.Value);
            foreach (KeyValuePair<hbtVdbClient, int> link in m_links)
            {
                hbtVdbClient client = link.Key;
                client.post(link.Value, () => action(client));
            }
        }

        void accept(IAsyncResult result)
        {
            var listener = (TcpListener)result.AsyncState;
            try
            {
                var connection = listener.EndAcceptTcpClient(result);
                lock (this)
                {
                    if (m_listener == listener) m_accepted.Add(connection);
                    else connection.Close();
                }
                listener.BeginAcceptTcpClient(accept, listener);
            }
            catch (Exception)
            {
                // The listener was stopped.
            }
        }
    }

    public class hbtEnvironmentCinfo
    {
    }

    // The simulated game running in this process (a local simulation); a client links with connect(environment).
    public class hbtEnvironment : hbtSimulatedGame, IDisposable
    {
        float m_baseTimestep, m_unstepped, m_physicsWorldSize = 1000.0f;

        public hbtEnvironment(hbtEnvironmentCinfo info) { }
        public void Dispose() { close(); }
        public void setBaseTimestep(float timestep) { m_baseTimestep = timestep; }

        // No physics runs here, so nothing falls: the floor changes nothing.
        public void enableFloor() { }
        public void disableFloor() { }

        public float getPhysicsWorldSize() { return m_physicsWorldSize; }
        public void resizePhysicsWorld(float size, hkgVector3CLR up) { m_physicsWorldSize = size; }

        // Steps in whole base timesteps, carrying the rest to the next call (in one step while no base timestep is set).
        public override void step(float deltaTime)
        {
            if (m_baseTimestep <= 0)
            {
                base.step(deltaTime);
                return;
            }
            for (m_unstepped += deltaTime; m_unstepped >= m_baseTimestep; m_unstepped -= m_baseTimestep) base.step(m_baseTimestep);
        }
    }
}
