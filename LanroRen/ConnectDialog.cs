/*
 * Runs the remote-connection dialog: it reads a "name:port" string, keeps the semicolon-separated
 * connection history in the config store, and tracks a three-value connection state whose setter
 * drives the status label, button text, wait cursor and a polling timer. Connect checks the input,
 * moves the string to the front of the history, sets CONNECTING and raises ConnectingCallback.
 * Disconnect clears the grid, combo box and name map and raises DisconnectingCallback. The vdb
 * client's connect, disconnect and failure events call these same methods, and the timer's
 * TimeoutHandler drops the link once the client reports it gone. While connected, behavior client
 * activation events add and remove grid rows, and checking a row or picking a combo entry shows
 * one instance per template while hiding the others.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;

namespace LanroRen
{
    [hkHelpUrl("Connect Dialog.htm")]
    public partial class ConnectDialog : Form
    {
        #region ConnectionState type
        /// <summary>
        /// The dialog's own view of the link, separate from the client's connectionStatus; assign
        /// it only through the connectionState property so the UI and the timer stay in step.
        /// </summary>
        enum ConnectionState
        {
            DISCONNECTED,
            CONNECTING,
            CONNECTED
        };
        /// <summary>
        /// Placeholder for "no character selected" in the debug combo box; it is never a key in
        /// m_characterNameToId, so code that indexes that map filters it out first.
        /// </summary>
        private const string k_NoneString = "(None)";
        #endregion

        #region constructor
        public ConnectDialog(Havok.hbtVdbClient vdbClient, Havok.hbtBehaviorClient behaviorClient, hkVdbFrontEnd frontEnd)
        {
            // Register help attributes
            hkDataStore.Config.SetAttributes("ConnectDialog.ConnectionHistory",
                                            new Attribute[] 
											{
												new hkDescriptionAttrib("The connection history for remote debugging."),
                                                new hkMachineAttrib(),
											});

            // Must run before Populate, which writes to the grid and, through the connectionState
            // setter, to the status label and button.
            InitializeComponent();

            // Initialize our member variables
            m_vdbClient = vdbClient;
            // The clients are stored before Populate because Populate and hookUpCallbacks read all
            // three fields.
            m_behaviorClient = behaviorClient;
            m_vdbFrontEnd = frontEnd;

            // Set the initial state of our controls
            Populate();

            // Subscribe to dirty state changed so we can filter out nonsense
            this.characterGrid.CurrentCellDirtyStateChanged += new EventHandler(HandleCurrentCellDirtyStateChanged);

            // To see if the current value of the cell is dirty
            this.characterGrid.CellValueChanged += new DataGridViewCellEventHandler(HandleCellValueChanged);

            // Setting SelectedIndex fires CharacterComboBoxSelectedIndexChanged (wired in
            // InitializeComponent), which ignores the placeholder, so nothing is shown yet.
            m_debugCharacterComboBox.Items.Add(k_NoneString);
            m_debugCharacterComboBox.SelectedIndex = 0;

            // These events let the dialog follow connections that are opened, closed or refused
            // outside it.
            m_vdbClient.Connected += new Havok.hbtVdbClient.EventHandler(OnVdbConnect);
            m_vdbClient.Disconnecting += new Havok.hbtVdbClient.EventHandler(OnVdbDisconnect);
            m_vdbClient.OnConnectFailed += new Havok.hbtVdbClient.ConnectFailedHandler(OnConnectFailed);
            this.KeyPreview = true;
        }
        #endregion

        #region Public interface

        public delegate void ConnectEventHandler(string hostname, int port);
        /// <summary>
        /// Starts as an empty lambda so Connect can invoke it without a null check; the owner
        /// supplies the handler that receives the host and the port parsed by Connect.
        /// </summary>
        public ConnectEventHandler ConnectingCallback = (string hostname, int port) => { };

        public delegate void DisconnectHandler();
        /// <summary>
        /// Raised by Disconnect whenever it leaves CONNECTING or CONNECTED.
        /// </summary>
        public DisconnectHandler DisconnectingCallback = () => { };

        public delegate void HideShowCharacterHandler(UInt64 characterId);
        /// <summary>
        /// hookUpCallbacks adds the behavior client's hideCharacter to this one, and showCharacter
        /// plus selectCharacter to ShowingCharacterCallback, so one show call both shows and
        /// selects.
        /// </summary>
        public HideShowCharacterHandler HidingCharacterCallback = (UInt64 characterId) => { };
        public HideShowCharacterHandler ShowingCharacterCallback = (UInt64 characterId) => { };

        /// <summary>
        /// Unknown ids are ignored; otherwise the front end's behavior client is told the
        /// selection, and the combo box follows only if the template is already listed, without
        /// re-running ShowCharacter.
        /// </summary>
        public void CurrentCharacterChanged( UInt64 characterId )
        {
            Havok.hkbClientCharacterState cs = m_behaviorClient.getCharacterStateById( characterId );
            if( cs == null )
            {
                return;
            }

            // Sync the vdb backend
            m_vdbFrontEnd.BehaviorClient.selectCharacter( characterId );

            // Update the selected character in the combo box.
            if( m_debugCharacterComboBox.Items.Contains( cs.m_templateName ) )
            {
                ChangeSelectedCharacterIndexWithoutCallbacks( m_debugCharacterComboBox.Items.IndexOf( cs.m_templateName ) );
            }
        }

        /// <summary>
        /// Disconnect is a no-op if the dialog is already DISCONNECTED, so a user cancel keeps its
        /// "Connection canceled" text, which the next line reads to suppress the message box.
        /// </summary>
        private void OnConnectFailed( string reason )
        {
            Disconnect( false );
            bool notCanceledByUser = statusLabel.Text != "Connection canceled";
            // m_closedMessageBox is false while the modal box is open, so a second failure that
            // arrives during it is not shown as another box.
            if( notCanceledByUser && m_closedMessageBox )
            {
                m_closedMessageBox = false;
                MessageBox.Show( "Failed to connect: \n" + reason, "Connection Failed", MessageBoxButtons.OK, MessageBoxIcon.Information );
                m_closedMessageBox = true;
            }
        }

        /// <summary>
        /// True while no "Connection Failed" message box is open.
        /// </summary>
        private bool m_closedMessageBox = true;
        /// <summary>
        /// Acts only on remote connections while the dialog is CONNECTED and the client is not
        /// recording a movie, so a recording does not tear down the dialog's state.
        /// </summary>
        private void OnVdbDisconnect(Havok.hbtVdbClient sender)
        {
            if( m_vdbFrontEnd.GetConnectionType() == hkVdbConnectionHandler.ConnectionType.REMOTE_CONNECTION ||
                m_vdbClient.connectionType == Havok.hbtVdbClient.ConnectionType.REMOTE )
            {
                if( connectionState == ConnectionState.CONNECTED && !m_vdbClient.isRecordingMovie )
                {
                    if( m_vdbClient.connectionType == Havok.hbtVdbClient.ConnectionType.REMOTE )
                    {
                        Disconnect( true );
                    }
                    else
                    {
                        Disconnect( false );
                    }
                }
            }
        }

        /// <summary>
        /// Picks up a remote connection opened elsewhere: Connect then records the current combo
        /// text in the history and hooks the callbacks, and skips ConnectingCallback if the client
        /// already reports PAUSED.
        /// </summary>
        private void OnVdbConnect(Havok.hbtVdbClient sender)
        {
            if( m_vdbFrontEnd.GetConnectionType() == hkVdbConnectionHandler.ConnectionType.REMOTE_CONNECTION )
            {
                if( connectionState == ConnectionState.DISCONNECTED )
                {
                    // Cleared so ids left from an earlier session cannot make CharacterDeactivated
                    // skip a character.
                    ModifiedCharacters.Clear();
                    Connect();
                }
            }
        }   

        /// <summary>
        /// Unhooking first means repeated calls from Populate and Connect never subscribe the same
        /// handler twice; removing a handler that is not subscribed does nothing.
        /// </summary>
        private void hookUpCallbacks()
        {
            unhookCallbacks();
            HidingCharacterCallback += m_behaviorClient.hideCharacter;
            ShowingCharacterCallback += m_behaviorClient.showCharacter;
            ShowingCharacterCallback += m_behaviorClient.selectCharacter;
            m_behaviorClient.OnCharacterActivated += CharacterActivated;
            m_behaviorClient.OnCharacterDeactivated += CharacterDeactivated;
        }

        private void unhookCallbacks()
        {
            HidingCharacterCallback -= m_behaviorClient.hideCharacter;
            ShowingCharacterCallback -= m_behaviorClient.showCharacter;
            ShowingCharacterCallback -= m_behaviorClient.selectCharacter;
            m_behaviorClient.OnCharacterActivated -= CharacterActivated;
            m_behaviorClient.OnCharacterDeactivated -= CharacterDeactivated;
        }

        #endregion

        #region Widget event handlers

        /// <summary>
        /// Commits checkbox edits at once, so CellValueChanged fires on each click and not only
        /// when the cell loses focus.
        /// </summary>
        private void HandleCurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            characterGrid.CommitEdit(DataGridViewDataErrorContexts.Commit);
        }

        /// <summary>
        /// Reads the Enable Debug checkbox (column 1) whichever cell changed; column 0's Tag holds
        /// the character id set in Populate or CharacterActivated. Rows inserted by
        /// CharacterActivated start with a null checkbox and are ignored here.
        /// </summary>
        private void HandleCellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            object value1 = this.characterGrid[1, e.RowIndex].Value;

            if (value1 != null)
            {
                bool bShow = (bool)value1;
                // The Tag holds a boxed UInt64, so this unboxing cast needs that exact type.
                ulong characterId = (ulong)this.characterGrid[0, e.RowIndex].Tag;

                if (bShow)
                {
                    ShowCharacter(characterId);
                }
                else
                {
                    HideCharacter(characterId);
                }
            }
        }
        #endregion

        /// <summary>
        /// Ids of characters edited during a remote connection; CharacterDeactivated consumes one
        /// entry per deactivation to skip hiding and removing that character.
        /// </summary>
        public List<ulong> ModifiedCharacters = new List<ulong>();

        /// <summary>
        /// Records only under a remote connection; an id added twice suppresses two later
        /// deactivations, because List.Remove takes out one occurrence at a time.
        /// </summary>
        public void OnCharacterModified(ulong characterId)
        {
            if (m_vdbFrontEnd.GetConnectionType() == hkVdbConnectionHandler.ConnectionType.REMOTE_CONNECTION)
            {
                ModifiedCharacters.Add( characterId );
            }
        }

        /// Utility functions
        #region Character list support
        private void CharacterComboBoxSelectedIndexChanged(object sender, EventArgs e)
        {
            // Ignores a cleared selection (-1) and the placeholder; a chosen template is resolved
            // to the id stored when that template was last shown.
            if (m_debugCharacterComboBox.SelectedIndex >= 0 && m_debugCharacterComboBox.Items[m_debugCharacterComboBox.SelectedIndex] as System.String != k_NoneString)
            {
                ShowCharacter(m_characterNameToId[m_debugCharacterComboBox.SelectedItem as System.String]);
            }
        }

        /// <summary>
        /// Keeps one visible instance per template: every other instance with the same template
        /// name is unchecked and hidden before this one is added to the combo box and shown.
        /// Unknown ids return without changes.
        /// </summary>
        private void ShowCharacter(UInt64 characterId)
        {
            Havok.hkbClientCharacterState cs = m_behaviorClient.getCharacterStateById(characterId);
            if (cs == null)
            {
                return; 
            }

            // Hide all instances of character (Only one instance is shown)
            int num_characters = m_behaviorClient.getNumCharacters();
            for (int i = 0; i < num_characters; i++)
            {
                Havok.hkbClientCharacterState state = m_behaviorClient.getCharacterStateByIndex(i);
                // Unchecking a checked row raises CellValueChanged, which hides that instance too;
                // the following HideCharacter call also covers rows that were not checked.
                if (cs.m_characterId != state.m_characterId && 
                    cs.m_templateName == state.m_templateName)
                {
                    // Uncheck character in list
                    UncheckCharacter(state.m_instanceName);

                    // Hide Character
                    HideCharacter(state.m_characterId);
                }
            }

            // Add character to combo box and list
            if (m_debugCharacterComboBox.Items.Contains(cs.m_templateName) == false)
            {
                m_debugCharacterComboBox.Items.Add(cs.m_templateName);
            }

            // If the template is already a key, its stored id is kept.
            if (m_characterNameToId.ContainsKey(cs.m_templateName) == false)
            {
                m_characterNameToId.Add(cs.m_templateName, characterId);
            }

            // Remove "None" from combo box list
            m_debugCharacterComboBox.Items.Remove(k_NoneString);

            // Select selected character in combo box
            int index = m_debugCharacterComboBox.Items.IndexOf(cs.m_templateName);

            // Change selected character without triggering callbacks
            ChangeSelectedCharacterIndexWithoutCallbacks(index);

            // Show
            ShowingCharacterCallback(characterId);

            // Select character for datastore
            hkCharacter newCurrentCharacter = hkDataStore.FindCharacterByName(cs.m_templateName + ".hkc");
            // The data store character is found by template name plus ".hkc"; when found it
            // becomes the current character and its DebugId records this runtime id, otherwise the
            // data store is left unchanged.
            if (newCurrentCharacter != null)
            {
                hkDataStore.CurrentCharacter = newCurrentCharacter;
                newCurrentCharacter.DebugId = characterId;
            }
        }

        /// <summary>
        /// Detaching the handler around the assignment stops a programmatic selection from calling
        /// ShowCharacter again; the -= and += pair leaves exactly one subscription if there was one
        /// before.
        /// </summary>
        private void ChangeSelectedCharacterIndexWithoutCallbacks(int newIndex)
        {
            m_debugCharacterComboBox.SelectedIndexChanged -= CharacterComboBoxSelectedIndexChanged;
            m_debugCharacterComboBox.SelectedIndex = newIndex;
            m_debugCharacterComboBox.SelectedIndexChanged += CharacterComboBoxSelectedIndexChanged;
        }

        /// <summary>
        /// Raises the hide callback, then removes the first combo entry whose mapped id matches,
        /// with its map entry. The selection then moves to the last remaining entry through the
        /// normal SelectedIndexChanged handler, so a change of selection shows that template; an
        /// empty combo box gets the placeholder back instead.
        /// </summary>
        private void HideCharacter(UInt64 characterId)
        {
            HidingCharacterCallback(characterId);

            // Remove character from combo box and list
            for (int i = 0; i < m_debugCharacterComboBox.Items.Count; i++ )
            {
                System.String templateName = m_debugCharacterComboBox.Items[i] as System.String;
                if( templateName != k_NoneString &&
                    m_characterNameToId[ templateName ] == characterId )
                {
                    m_characterNameToId.Remove(m_debugCharacterComboBox.Items[i] as System.String);
                    m_debugCharacterComboBox.Items.RemoveAt(i);
                    break;
                }
            }

            // Select last character in combo box
            if (m_debugCharacterComboBox.Items.Count > 0)
            {
                m_debugCharacterComboBox.SelectedIndex = m_debugCharacterComboBox.Items.Count - 1;
            }
            else
            {
                m_debugCharacterComboBox.Items.Add(k_NoneString);
                m_debugCharacterComboBox.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Matches rows by instance name in column 0 and checks every row, not only the first; only
        /// checked rows are cleared, and each such change raises CellValueChanged and so
        /// HideCharacter for that row's id.
        /// </summary>
        private void UncheckCharacter(System.String name)
        {
            int rows = this.characterGrid.Rows.Count;

            for (int i = 0; i < rows; i++)
            {
                bool bShow = false;
                if (this.characterGrid[0, i].Value as System.String == name &&
                    this.characterGrid[1, i].Value != null)
                {
                    bShow = (bool)this.characterGrid[1, i].Value;

                    if (bShow == true)
                    {
                        this.characterGrid[1, i].Value = false;
                    }
                }
            }
        }
        #endregion

        #region Widget state handling
        /// <summary>
        /// History entries are newest first, so the first one becomes the combo text. For example
        /// "localhost:25001;b:2" gives two items with text "localhost:25001"; with no stored
        /// history the text is "localhost:25001" and the list is empty. An empty stored string
        /// yields one blank item and blank text.
        /// </summary>
        private void PopulateComboFromHistory()
        {
            // Get the connection history from the editor config file and populate the combobox.
            string defaultConnectionString = "localhost:25001";
            remoteMachineComboBox.Items.Clear();

            string connectionHistory = hkDataStore.Config.GetValue("ConnectDialog.ConnectionHistory") as string;

            if (connectionHistory != null)
            {
                string[] connectionStrings = connectionHistory.Split(';');

                if (connectionStrings != null && connectionStrings.Length > 0)
                {
                    defaultConnectionString = connectionStrings[0];

                    foreach (string connectionString in connectionStrings)
                    {
                        remoteMachineComboBox.Items.Add(connectionString);
                    }
                }
            }

            remoteMachineComboBox.Text = defaultConnectionString;
        }

        /// <summary>
        /// Mirrors a connection that already exists when the dialog is built: PAUSED counts as
        /// CONNECTED and fills the grid, CONNECTING restarts the timeout timer, and any other
        /// status or a non-remote front end gives DISCONNECTED.
        /// </summary>
        private void Populate()
        {
            PopulateComboFromHistory();

            if( m_vdbFrontEnd.GetConnectionType() == hkVdbConnectionHandler.ConnectionType.REMOTE_CONNECTION )
            {
                hookUpCallbacks();
                switch (m_vdbClient.connectionStatus)
                {
                    case Havok.hbtVdbClient.ConnectionStatus.PAUSED:
                        {
                            connectionState = ConnectionState.CONNECTED;
                            int num_characters = m_behaviorClient.getNumCharacters();

                            for (int i = 0; i < num_characters; i++)
                            {
                                Havok.hkbClientCharacterState state = m_behaviorClient.getCharacterStateByIndex(i);
                                // Populate runs only from the constructor, so the grid is empty
                                // here and row i matches character index i.
                                characterGrid.Rows.Add();
                                characterGrid[0, i].Value = state.m_instanceName;
                                characterGrid[0, i].Tag = state.m_characterId;
                                characterGrid[1, i].Value = state.m_visible;
                            }
                        }
                        break;
                    case Havok.hbtVdbClient.ConnectionStatus.CONNECTING:
                        connectionState = ConnectionState.CONNECTING;
                        break;
                    default:
                        connectionState = ConnectionState.DISCONNECTED;
                        break;
                }
            }
            else
            {
                connectionState = ConnectionState.DISCONNECTED;
            }
        }

        /// <summary>
        /// Ignored while DISCONNECTED; the first activation during CONNECTING promotes the state to
        /// CONNECTED, which swaps the timer. Rows are kept ordered by String.CompareTo: with rows
        /// [Bob, Dan], "Cal" compares greater than Bob and less than Dan, so it is inserted at row
        /// 1; a name already present changes nothing.
        /// </summary>
        void CharacterActivated(Havok.hbtBehaviorClient client, UInt64 id, String name)
        {
            if (connectionState == ConnectionState.DISCONNECTED)
            {
                return;
            }

            if (connectionState != ConnectionState.CONNECTED)
            {
                connectionState = ConnectionState.CONNECTED;
            }

            int rows = characterGrid.Rows.Count;
            int row = 0;

            // Binary search would work for this but should be a reasonable small list.
            for (row = 0; row < rows; ++row)
            {
                // If the row already contains the new character name
                // then were already added so don't modify the listview table.
                int compare_result = name.CompareTo(characterGrid[0, row].Value as String);
                if (compare_result == 0)
                {
                    return;
                }
                else if (compare_result < 0)
                {
                    break;
                }
            }

            // Must not be in our list so add it.
            characterGrid.Rows.Insert(row, 1);
            // The new row's checkbox stays null until the user sets it, which
            // HandleCellValueChanged relies on to skip it.
            characterGrid[0, row].Value = name;
            characterGrid[0, row].Tag = id;
        }

        /// <summary>
        /// Runs only while CONNECTED; an id found in ModifiedCharacters is consumed and its row
        /// kept, otherwise the character is hidden and the first row with that name is removed.
        /// </summary>
        void CharacterDeactivated(Havok.hbtBehaviorClient client, UInt64 id, String name)
        {
            if (connectionState != ConnectionState.CONNECTED)
            {
                return;
            }

            // If we modified the character then ignore
            if (ModifiedCharacters.Contains( id ) )
            {
                ModifiedCharacters.Remove( id );
                return;
            }

            // Hide the character before removing it from the list.
            HideCharacter(id);

            int rows = characterGrid.Rows.Count;
            for (int row = 0; row < rows; ++row)
            {
                if (characterGrid[0, row].Value as String == name)
                {
                    characterGrid.RemoveRow(row);
                    break;
                }
            }
        }

        /// <summary>
        /// Checks the combo text before any state change: "localhost:25001" gives host "localhost"
        /// and port 25001, "localhost" or "a:b:c" fail the two-part check, and "localhost:abc"
        /// fails TryParse. Each failure shows an error and leaves the state and history untouched.
        /// </summary>
        void Connect()
        {
            // Check that our connection string is in the right format
            string machineName = this.remoteMachineComboBox.Text;
            string[] hostStrings = machineName.Split(':');

            if (hostStrings == null ||
                hostStrings.Length != 2 ||
                hostStrings[0].Length == 0 ||
                hostStrings[1].Length == 0 )
            {
                MessageBox.Show(null, "The machine name and port should be of the form \"name:port\".",
                                "HAT Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // Check that the port is an integer
            int port;
            if (!Int32.TryParse(hostStrings[1], out port))
            {
                MessageBox.Show(null, "The port must be an integer.", "HAT Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // Check that the string doesn't contain semicolons (because this confuses the config
            // which uses semicolons to separate different machine names in the entry)
            if (machineName.Contains(";"))
            {
                MessageBox.Show(null, "The machine name and port cannot contain a semicolon.",
                                "HAT Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // Add the connection string to the config connection history, putting it first
            {
                // Insert the connect string we just used at the start of that history
                string newHistory = machineName;
                // Rebuilds the history with this string first and any earlier copy dropped: with
                // history "a:1;b:2", connecting to "b:2" stores "b:2;a:1".
                string connectionHistory = hkDataStore.Config.GetValue("ConnectDialog.ConnectionHistory") as string;

                if (connectionHistory != null)
                {
                    string[] connectionStrings = connectionHistory.Split(';');

                    if (connectionStrings != null)
                    {
                        foreach (string connectionString in connectionStrings)
                        {
                            if (connectionString != machineName)
                            {
                                newHistory += ";" + connectionString;
                            }
                        }
                    }
                }
                hkDataStore.Config.SetValue("ConnectDialog.ConnectionHistory", newHistory);
                // Refreshes the combo box so its order matches the saved history; its text becomes
                // the string just used.
                PopulateComboFromHistory();
            }

            // Setting CONNECTING starts the 10-second timeout timer and the wait cursor before the
            // callback is raised.
            connectionState = ConnectionState.CONNECTING;

            // If this vdbclient isn't already connected remotely, connect.
            if (vdbClientRemotelyConnected() == false)
            {
                // Skipped when the front end is remote and the client already reports PAUSED, the
                // same test Populate treats as connected.
                ConnectingCallback(hostStrings[0], port);
            }

            hookUpCallbacks();
        }

        /// <summary>
        /// Runs on every timer tick (10 s while CONNECTING, 5 s while CONNECTED) and directly from
        /// a cancel. Nothing happens while a movie is loaded; otherwise it disconnects when the
        /// client reports DISCONNECTED, or still CONNECTING before the dialog reached CONNECTED.
        /// Disconnect's state change disposes the timer, so no further ticks follow.
        /// </summary>
        private void TimeoutHandler(object sender, EventArgs e)
        {
            if (m_vdbClient.hasMovieLoaded == false)
            {
                if (connectionState == ConnectionState.CONNECTING ||
                    connectionState == ConnectionState.CONNECTED)
                {
                    if (m_vdbClient.connectionStatus == Havok.hbtVdbClient.ConnectionStatus.DISCONNECTED ||
                        (m_vdbClient.connectionStatus == Havok.hbtVdbClient.ConnectionStatus.CONNECTING && connectionState != ConnectionState.CONNECTED))
                    {
                        Disconnect( true );

                        // Set after Disconnect, because the DISCONNECTED setter writes "Not
                        // connected".
                        statusLabel.Text = "Connection timed out";

                        m_vdbFrontEnd.ScriptHandler.CloseProject();
                    }
                }
            }
        }


        /// <summary>
        /// Called by every state assignment, so at most one timer exists and DISCONNECTED leaves
        /// none.
        /// </summary>
        private void DiscardConnectionTimer()
        {
            if (m_connectionTimer != null)
            {
                m_connectionTimer.Dispose();
                m_connectionTimer = null;
            }
        }

        /// <summary>
        /// Does nothing when already DISCONNECTED. The combo box is left empty, without the
        /// placeholder. Because the outer check leaves only CONNECTING or CONNECTED as the old
        /// state, DisconnectingCallback is raised on every real disconnect.
        /// </summary>
        void Disconnect( bool serverExited )
        {
            if (connectionState != ConnectionState.DISCONNECTED)
            {
                unhookCallbacks();

                if (characterGrid != null)
                {
                    characterGrid.ClearAll();
                }
                m_characterNameToId.Clear();
                m_debugCharacterComboBox.Items.Clear();
                m_debugCharacterComboBox.Text = "";

                // Captured before the setter changes it, since the callback test below needs the
                // previous state.
                ConnectionState oldConnectionState = connectionState;
                connectionState = ConnectionState.DISCONNECTED;

                if (vdbClientRemotelyConnected() || oldConnectionState == ConnectionState.CONNECTING ||
                    oldConnectionState == ConnectionState.CONNECTED || serverExited)
                {
                    DisconnectingCallback();
                }
            }
        }

        /// <summary>
        /// True only for a remote front end whose client reports PAUSED.
        /// </summary>
        private bool vdbClientRemotelyConnected()
        {
            if (m_vdbFrontEnd.GetConnectionType() == hkVdbConnectionHandler.ConnectionType.REMOTE_CONNECTION && 
                m_vdbClient.connectionStatus == Havok.hbtVdbClient.ConnectionStatus.PAUSED)
            {
                return true;
            }
            return false;

        }
        #endregion

        #region widget event handlers
        /// <summary>
        /// The button text follows the state set by the property. Cancelling runs TimeoutHandler at
        /// once, which disconnects if the client is still DISCONNECTED or CONNECTING, then forces
        /// DISCONNECTED and writes "Connection canceled", the text OnConnectFailed checks to stay
        /// silent.
        /// </summary>
        private void connectButton_Click(object sender, EventArgs e)
        {
            switch (connectionState)
            {
                case ConnectionState.DISCONNECTED:
                    Connect();
                    break;

                case ConnectionState.CONNECTING:
                    m_vdbFrontEnd.ScriptHandler.CloseProject();

                    TimeoutHandler(null, null);

                    connectionState = ConnectionState.DISCONNECTED;
                    statusLabel.Text = "Connection canceled";
                    break;

                case ConnectionState.CONNECTED:
                    Disconnect( false );
                    break;
            }
        }
        #endregion

        /// <summary>
        /// Every assignment, even of the current value, disposes the old timer and may start a new
        /// one, and updates the status label, button text and wait cursor.
        /// </summary>
        ConnectionState connectionState
        {
            get
            {
                return m_connectionState;
            }

            set
            {
                // Discarded first so a state change never leaves the previous timer ticking.
                DiscardConnectionTimer();

                m_connectionState = value;

                switch (value)
                {
                    case ConnectionState.DISCONNECTED:
                        statusLabel.Text = "Not connected";
                        this.connectButton.Text = "Connect";

                        Application.UseWaitCursor = false;
                        break;

                    case ConnectionState.CONNECTING:
                        statusLabel.Text = "Connecting...";
                        this.connectButton.Text = "Cancel";

                        m_connectionTimer = new System.Windows.Forms.Timer();
                        // Interval is in milliseconds; the tick keeps repeating until the next
                        // state change disposes the timer.
                        m_connectionTimer.Interval = 10000;
                        m_connectionTimer.Tick += TimeoutHandler;
                        m_connectionTimer.Enabled = true;

                        Application.UseWaitCursor = true;
                        break;

                    case ConnectionState.CONNECTED:
                        statusLabel.Text = "Connected to remote server";
                        this.connectButton.Text = "Disconnect";

                        m_connectionTimer = new System.Windows.Forms.Timer();
                        m_connectionTimer.Interval = 5000; // For recording we might need a lot longer if converting to hkx
                        m_connectionTimer.Tick += TimeoutHandler;
                        m_connectionTimer.Enabled = true;

                        Application.UseWaitCursor = false;
                        break;
                }
            }
        }

        // Data
        Havok.hbtVdbClient m_vdbClient;
        Havok.hbtBehaviorClient m_behaviorClient;
        /// <summary>
        /// Front end whose GetConnectionType decides whether the dialog reacts to remote connection
        /// events at all.
        /// </summary>
        hkVdbFrontEnd m_vdbFrontEnd;

        /// <summary>
        /// Defaults to DISCONNECTED until Populate assigns it through the property.
        /// </summary>
        private ConnectionState m_connectionState;
        private System.Windows.Forms.Timer m_connectionTimer;
        /// <summary>
        /// Template name to the character id last shown for it; keys match the combo box entries
        /// other than the placeholder.
        /// </summary>
        private Dictionary<String, UInt64> m_characterNameToId = new Dictionary<String, UInt64>();
    }
}
