using System;
using System.Collections.Generic;
using System.Linq;

namespace LanroRen
{
    // Manages the Script Debugger DLL.
    public class hkVdbScriptHandler : IDisposable
    {
        /// <summary>
        /// Created in the constructor and never replaced, so HasFocus, HasKeyboardFocus and
        /// HandleKey can dereference it without a null check.
        /// </summary>
        private Kore.Debugger.DebuggerControl m_scriptDebugger;
        /// <summary>
        /// Set only by OnException and cleared on simulation start; while true, further exceptions
        /// are ignored and OnContinue will not restart playback.
        /// </summary>
        private bool m_exceptionRaised;
        private hkVdbFrontEnd m_vdbFrontEnd;
        /// <summary>
        /// Last connection that Connect acted on; Connect compares against it to skip a redundant
        /// reconnect, and CloseProject nulls it so the next Connect always reconnects.
        /// </summary>
        private Kore.Debugger.ConnectionInfo m_connectedInfo;

        // Matches "<path>.lua:<line>" in a lua error message
        private System.Text.RegularExpressions.Regex m_luaErrorRegularExpression = new System.Text.RegularExpressions.Regex(@"((([a-zA-Z]+:)|\\\\).+\.lua):([0-9]+)");

        // Matches an undefined function called from a string chunk
        private System.Text.RegularExpressions.Regex m_luaUndefinedFragmenetRegularExpression = new System.Text.RegularExpressions.Regex(@"\[string ""([^\(]+)\(\)""\]\:[0-9]+\: in function '\(main chunk\)'");

        // The managed wrapper for the Script Debugger UI
        public Kore.Debugger.DebuggerControl ScriptDebuggerControl
        {
            get
            {
                return m_scriptDebugger;
            }
        }

        // Fired when the script debugger is focused
        public event EventHandler OnScriptDebuggerFocus = delegate { };

        // Indicates whether the script debugger has focus
        public bool HasFocus
        {
            get
            {
                return m_scriptDebugger.IsFocused;
            }
        }

        // Indicates whether the script debugger has keyboard focus
        public bool HasKeyboardFocus
        {
            get
            {
                return m_scriptDebugger.IsKeyboardFocused || m_scriptDebugger.IsKeyboardFocusWithin;
            }
        }

        /// <summary>
        /// Wires the debugger control, its routed commands and the data-store and playback events;
        /// every later member assumes this setup has run.
        /// </summary>
        public hkVdbScriptHandler(hkVdbFrontEnd frontEnd)
        {
            m_scriptDebugger = new Kore.Debugger.DebuggerControl();
            m_vdbFrontEnd = frontEnd;

            // The project view must be shown before ExpandProjectViewContent in Connect or
            // ResetScripts has anything to expand.
            ScriptDebuggerControl.ShowProjectViewContents(true);

            // Ensures the script editor always gets keyboard focus (such as ctrl-C and ctrl-V) ...
            ScriptDebuggerControl.PreviewGotKeyboardFocus += new System.Windows.Input.KeyboardFocusChangedEventHandler(OnPreviewGotKeyboardFocus);

            // Prompt user to copy readonly Lua files to a writable location
            Kore.Debugger.CodeDocumentModelView.UserPromptFileReadOnlyHandler += new Kore.Debugger.CodeDocumentModelView.OnUserPromptFileReadOnly(OnUserPromptFileReadOnly);

            // Once Behavior has registered its routed UI commands with the Script Debugger, we don't want other programs messing with them.
            // We will handle these things ourselves.
            Kore.Debugger.RoutedCommands.Exit = null;
            // Each null leaves ExecuteRoutedCommand with nothing to run, so these actions stay
            // with this tool and not with the debugger control.
            Kore.Debugger.RoutedCommands.Disconnect = null;
            Kore.Debugger.RoutedCommands.ShowProjectSettings = null;
            Kore.Debugger.RoutedCommands.OpenProject = null;
            Kore.Debugger.RoutedCommands.NewProject = null;
            Kore.Debugger.RoutedCommands.SaveProject = null;
            Kore.Debugger.RoutedCommands.SaveProjectAs = null;
            Kore.Debugger.RoutedCommands.CloseProject = null;
            Kore.Debugger.RoutedCommands.Pause = null;
            Kore.Debugger.RoutedCommands.ShowProfiler = null;
            Kore.Debugger.RoutedCommands.Connect = null;
            // I Would set all commands to null here but some of them must be usedto support threading under the hood.
            Kore.Debugger.RoutedCommands.DeployFile = null;

            // A change to the script set forces a rebuild of every character's scripts through the
            // parameterless overload.
            hkDataStore.ScriptsChanged += new hkDataStore.ScriptsChangedHandler(ResetScripts);

            m_vdbFrontEnd.PlaybackController.SimulationStarted += new EventHandler(OnSimulationStarted);
        }

        // Fired when user writes to a read-only file
        private void OnUserPromptFileReadOnly(List<string> fullPath)
        {
            // Passed on without ever being filled, so the form always gets an empty list of file
            // names.
            List<string> filenames = new List<string>();
            List<hkRefFile> filesToChange = new List<hkRefFile>();

            List<hkRefFile> flatrefs = new List<hkRefFile>();
            // Matching is exact and case-sensitive on LongFilename, so a path that differs only in
            // case or separators is not offered for a change.
            hkDataStore.Scripts.EnumerateFiles(flatrefs, hkRefEnumerateDirection.ACTIVE_DIRECTORY_AND_SOURCE_CONTROL, null, null);
            foreach (hkRefFile rf in flatrefs)
            {
                int i = fullPath.IndexOf(rf.LongFilename);
                if (i != -1)
                {
                    filesToChange.Add(rf);
                }
            }

            // Called even when no known file matched, in which case the form gets an empty list.
            hkChangeRWForm.DoChangeRWForm(filesToChange, filenames);
        }

        // Fired when simulation starts
        private void OnSimulationStarted(object sender, EventArgs e)
        {
            // Reset the flag in case an exception between simulations ...
            m_exceptionRaised = false;

            // Check to see if we are scrubbing, ...
            if (m_vdbFrontEnd.PlaybackController.IsPaused() == false)
            {
                // First save out any files that have changed (e.g. using the script debugger) ...
                SaveAll();

                // Then reset the scripts ...
                ResetScripts();
            }
        }

        public void Dispose()
        {
            // Disconnect from lua, dropping the handlers on the connection ...
            Disconnect();

            hkDataStore.ScriptsChanged -= new hkDataStore.ScriptsChangedHandler(ResetScripts);
            Kore.Debugger.CodeDocumentModelView.UserPromptFileReadOnlyHandler -= new Kore.Debugger.CodeDocumentModelView.OnUserPromptFileReadOnly(OnUserPromptFileReadOnly);
        }

        /// <summary>
        /// Mapping rules are cleared first so paths from the old project cannot resolve while the
        /// documents close.
        /// </summary>
        public void CloseProject()
        {
            CleanupMappingRules();

            System.Collections.ObjectModel.ObservableCollection<Kore.Debugger.CodeDocumentModelView> docs = ScriptDebuggerControl.Documents;
            // Goes from the end because Close can remove the document from this same observable
            // collection, which would skip entries going forward.
            for (int i = docs.Count - 1; i >= 0; --i)
            {
                docs[i].Close();
            }

            // Forget the connected info, and then disconnect
            m_connectedInfo = null;

            // Disconnect the lua debugger ...
            Kore.Debugger.Session.Instance.Disconnect();
        }

        /// <summary>
        /// Runs the command only if it exists and can run with no target; the return value says
        /// whether it ran.
        /// </summary>
        private bool ExecuteRoutedCommand(System.Windows.Input.RoutedUICommand command, object sender)
        {
            if (null != command)
            {
                System.Windows.IInputElement target = null;
                if (command.CanExecute(null, target))
                {
                    command.Execute(sender, target);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A port of -1 keeps the default port of the connection info; the call returns early with
        /// nothing changed if the character is not known yet.
        /// </summary>
        public void Connect(int port, UInt64 characterId)
        {
            // Before we do a connect, make sure we have a valid character, otherwise wait
            Havok.hkbClientCharacterState characterState = m_vdbFrontEnd.BehaviorClient.getCharacterStateById(characterId);
            // Returning here also skips the mapping-rule setup, so a later call for a valid
            // character is needed before paths resolve.
            if (null == characterState)
                return;

            // Grab the paths from the currently connected character
            // In order to grab the default scripts path, make sure the values were resolved in native code:
            // cd ..\..\Behavior\Source\Test
            // scons compile_resolvepaths=1 compile_mode=debug compile_platform=win32 compile_only=1 -j3
            // Changelist 191687 adds those changes which makes this work better off the shelf
            SetupMappingRules(characterState);

            // Default to localhost if we could not get an IP Address string
            string strIPAddress = m_vdbFrontEnd.ConnectionHandler.GetRemoteHost();
            // A null host falls back to localhost; an empty string is still passed through as the
            // server name.
            if (null == strIPAddress)
                strIPAddress = "localhost";

            // Setup connection info based on the current console platform (see what lua's doing to connect based on type, port ...)
            // Tell the Script Debugger what type of console we are targetting
            string strRemoteBuildString = m_vdbFrontEnd.VdbClient.getRemotePlatformString();
            Kore.Debugger.ConnectionInfo connInfo;
            // Only the start of the platform string is checked, so any string that starts with
            // "PS3" or "Wii" picks that transport and anything else uses the general one.
            if (strRemoteBuildString.StartsWith("PS3"))
            {
                connInfo = new Kore.Debugger.PS3ConnectionInfo();
                connInfo.ConnectionType = Kore.TransportLayer.ConsoleInfoTypes.PS3_TARGET_MANAGER;
            }
            else if (strRemoteBuildString.StartsWith("Wii"))
            {
                connInfo = new Kore.Debugger.WiiConnectionInfo();
                connInfo.ConnectionType = Kore.TransportLayer.ConsoleInfoTypes.WII_WDB;
            }
            else
            {
                connInfo = new Kore.Debugger.GeneralConnectionInfo();
                connInfo.ConnectionType = Kore.TransportLayer.ConsoleInfoTypes.TWC_SERVER;
            }

            connInfo.ServerName = strIPAddress;

            if (-1 != port)
            {
                connInfo.Port = port;
            }

            // Check the saved connection info against the new info.
            // If they are the same, do nothing, otherwise reconnect.
            if ((null != m_connectedInfo) && (m_connectedInfo.CreateComparer().Equals(m_connectedInfo, connInfo)))
                return;

            // Saved before Disconnect, so a reconnect that fails still counts as the current
            // target and an identical later call will be skipped.
            m_connectedInfo = connInfo;
            // Drops the handlers on the old connection first, so callbacks are not subscribed
            // twice across reconnects.
            Disconnect();

            bool needsThread = false;
            // Connects without a worker thread; callbacks can still come from other threads, so
            // the handlers marshal to the dispatcher.
            Kore.Debugger.Session.Instance.Connect(connInfo, false, needsThread);

            // Register lua callbacks, add breakpoints
            Kore.Debugger.Session.Instance.DebugConnection.BreakPointHitEvent += new Kore.Debugger.Client.DebugConnectionAbs.OnBreakPointHitHandler(OnBreakPointHit);
            Kore.Debugger.Session.Instance.DebugConnection.ContinueEvent += new Kore.Debugger.Client.DebugConnectionAbs.OnContinueHandler(OnContinue);
            Kore.Debugger.Session.Instance.DebugConnection.FileChangedEvent += new Kore.Debugger.Client.DebugConnectionAbs.OnFileChangedHandler(OnFileChanged);

            // Asserts and exceptions do not stop the script here; errors reach the tool through
            // OnException instead.
            Kore.Debugger.Session.Instance.DebugConnection.IgnoreAllAsserts = true;
            Kore.Debugger.Session.Instance.DebugConnection.IgnoreAllExceptions = true;

            ScriptDebuggerControl.ExpandProjectViewContent();
        }

        // Fired when file changed
        private void OnFileChanged(string file, string source)
        {
            // With playback fully stopped, a changed file just triggers a rebuild; hot deployment
            // is only done while the script debugger is paused.
            if (!m_vdbFrontEnd.PlaybackController.IsSimulating() && !m_vdbFrontEnd.PlaybackController.IsPaused())
            {
                ResetScripts();
                return;
            }

            if (IsPaused())
            {
                Kore.Debugger.Session.Instance.DeployLocalFile(file, source);
            }
        }

        // Fired when lua continues
        private void OnContinue()
        {
            // Runs on the UI thread because the playback controller is driven there.
            System.Windows.Application.Current.Dispatcher.BeginInvoke((Action)(() =>
            {
                // If we're pausing, then don't go back into playback ...
                if (!m_exceptionRaised && m_vdbFrontEnd.PlaybackController.IsPaused() && !m_vdbFrontEnd.PlaybackController.IsPlaybackEnabled)
                {
                    // ... otherwise come out of pausing and into playback if we've hit a user breakpoint ...
                    m_vdbFrontEnd.PlaybackController.Start();

                    // Reset the flag in case a breakpoint is hit again ...
                    m_exceptionRaised = false;
                }
            }));
        }

        // Fired when breakpoint hit ...
        private void OnBreakPointHit(Kore.Debugger.IBreakpoint bp)
        {
            // ... This will be called from another thread, log output must be called from main thread
            System.Windows.Application.Current.Dispatcher.BeginInvoke((Action)(() =>
            {
                // Only pause on connected breakpoints
                if (IsConnected())
                {
                    // Now we are paused; pause Behavior and stay locked until the user presses continue
                    m_vdbFrontEnd.PlaybackController.PauseWithBreakpoint();
                }
            }));

            // ...Show the breakpoint scrippet
            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action<string, int>(ShowScriptFile), ScrubFileName(bp.LocalFileName), bp.LineNumber);
        }

        /// <summary>
        /// Handlers are removed before the session disconnects, because the connection object may
        /// be gone afterwards.
        /// </summary>
        public void Disconnect()
        {
            if (null != Kore.Debugger.Session.Instance.DebugConnection)
            {
                // Removing with a new delegate works because delegate equality compares target and
                // method.
                Kore.Debugger.Session.Instance.DebugConnection.BreakPointHitEvent -= new Kore.Debugger.Client.DebugConnectionAbs.OnBreakPointHitHandler(OnBreakPointHit);
                Kore.Debugger.Session.Instance.DebugConnection.ContinueEvent -= new Kore.Debugger.Client.DebugConnectionAbs.OnContinueHandler(OnContinue);
                Kore.Debugger.Session.Instance.DebugConnection.FileChangedEvent -= new Kore.Debugger.Client.DebugConnectionAbs.OnFileChangedHandler(OnFileChanged);
            }

            Kore.Debugger.Session.Instance.Disconnect();
        }

        public bool IsConnected()
        {
            return (null != Kore.Debugger.Session.Instance.DebugConnection) && (Kore.Debugger.Session.Instance.DebugConnection.Connected);
        }

        public bool IsPaused()
        {
            return Kore.Debugger.Session.Instance.IsPaused();
        }

        public void Continue()
        {
            if (null != Kore.Debugger.Session.Instance.DebugConnection)
            {
                Kore.Debugger.Session.Instance.Continue();
            }
        }

        public void SaveAll()
        {
            ScriptDebuggerControl.SaveAll();
        }

        public void StepInto()
        {
            ExecuteRoutedCommand(Kore.Debugger.RoutedCommands.StepInto, null);
        }

        public void StepOver()
        {
            ExecuteRoutedCommand(Kore.Debugger.RoutedCommands.StepOver, null);
        }

        public void StepOut()
        {
            ExecuteRoutedCommand(Kore.Debugger.RoutedCommands.StepOut, null);
        }

        /// <summary>
        /// Returns whether the debugger control consumed the key.
        /// </summary>
        public bool HandleKey(System.Windows.Input.Key key, bool shift, bool control, bool alt)
        {
            return m_scriptDebugger.HandleKey(key, shift, control, alt);
        }

        // Fired when exception hit
        public void OnException(string message, int errorCode, string fileName, int line)
        {
            // This check and the set below are not atomic across threads, so two exceptions
            // arriving at once can both pass it.
            if (false == m_exceptionRaised)
            {
                // ... This will be called from another thread, Output log must be called from main thread
                System.Windows.Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                {
                    // Stopping is queued to the UI thread, while the flag below is set right away,
                    // so a second exception from this thread is already blocked.
                    m_vdbFrontEnd.PlaybackController.StopWithError();
                }));

                // Set the flag ...
                m_exceptionRaised = true;

                // and try to show the script that it occured in ...
                hkDataStore.Log.AddWarning(message);
                if (line != -1)
                {
                    System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action<string, int>(ShowScriptDialog), fileName, line);
                }
                else if (!string.IsNullOrEmpty(message))
                {
                    // Giving lua an uninitialized function pointer in a hkbLuaExpressionCondition causes something like this:
                    // d:/kore/3rdparty/lua/lua5.1.3/lapi.c:793: attempt to call field 'preUpdate' (a nil value)
                    // stack traceback:
                    //         d:/kore/3rdparty/lua/lua5.1.3/lapi.c:793: in function '__index'
                    //         d:/kore/3rdparty/lua/lua5.1.3/lapi.c:1081: in function 'highFive'
                    //         [string "reallyHigh()"]:33: in function 'fiveBool'
                    //         [C]: in function 'reallyHigh'
                    //         [string "reallyHigh()"]:33: in function 'fiveBool'
                    //         [C]: in function 'reallyHigh'
                    //         [string "reallyHigh()"]:1: in function <[string "reallyHigh()"]:1>
                    // which makes our regular expression fail to find the file title. So here is a fix.

                    // Try the matching this message
                    System.Text.RegularExpressions.Match match = m_luaErrorRegularExpression.Match(message);
                    if (match.Success)
                    {
                        // In this case we should be able to parse the information we need
                        string filePath = match.Groups[1].Value;
                        // Group 4 is the line number: group 1 is the whole path, 2 the drive or
                        // UNC prefix, 3 the drive letter with its colon.
                        string linenumber = match.Groups[4].Value;

                        // Get the bits we need
                        if (int.TryParse(linenumber, out line))
                        {
                            fileName = ScrubFileName(filePath);

                            // This check is necessary since it is possible to build a Lua exception with uninitialized fields. Here is an example:
                            // d:/kore/3rdparty/lua/lua5.1.3/lapi.c:793: attempt to call field 'preUpdate' (a nil value)
                            // stack traceback:
                            //         d:/kore/3rdparty/lua/lua5.1.3/lapi.c:793: in function '__index'
                            //         d:/kore/3rdparty/lua/lua5.1.3/lapi.c:1081: in function 'highFive'
                            //         [string "reallyHigh()"]:33: in function 'fiveBool'
                            //         [C]: in function 'reallyHigh'
                            //         [string "reallyHigh()"]:33: in function 'fiveBool'
                            //         [C]: in function 'reallyHigh'
                            //         [string "reallyHigh()"]:1: in function <[string "reallyHigh()"]:1>
                            // which makes our regular expression match a file but the file isn't valid in this context.
                            if (System.IO.File.Exists(fileName))
                            {
                                System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action<string, int>(ShowScriptDialog), fileName, line);
                            }
                        }
                    }
                    else
                    {
                        // This is the case that we need to check, there was an uninitialized function pointer used.
                        match = m_luaUndefinedFragmenetRegularExpression.Match(message);
                        // Group 1 is the chunk text up to the first parenthesis; for [string
                        // "reallyHigh()"]:1: in function '(main chunk)' it captures reallyHigh.
                        if (match.Success)
                        {
                            // This indicates an undefined function name
                            string funcName = match.Groups[1].Value;

                            // this will show the function (with the paren) in the script editor
                            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action<string>(ShowScriptDialog), funcName);
                        }
                    }
                }
            }
        }

        // This whacks the current character and forces it to build and use absolute paths
        public void ResetScripts()
        {
            // Check the state of the client. If it's null, then this appears very early. Just punt on the call.
            if (null != m_vdbFrontEnd.BehaviorClient)
            {
                m_vdbFrontEnd.BehaviorClient.rebuildScriptsAll();
            }
        }

        // This whacks the current character and forces it to build and use absolute paths
        public void ResetScripts(UInt64 characterId)
        {
            // Also force the file mapping rules with the new project info.  This can occur
            // when HAT is reset, then scripts are reset before the client is connected or a character
            // is active.
            if (null != Kore.Debugger.Session.Instance.CurrentProject)
            {
                if (String.IsNullOrEmpty(Kore.Debugger.Session.Instance.CurrentProject.Settings.FileMappingRules))
                {
                    Havok.hkbClientCharacterState characterState = m_vdbFrontEnd.BehaviorClient.getCharacterStateById(characterId);
                    if (null != characterState)
                    {
                        SetupMappingRules(characterState);
                    }
                }

                // Path roots are always reapplied from the current rules, even if they were not
                // just set up.
                Kore.Debugger.Session.Instance.CurrentProject.SetPathRoots(Kore.Debugger.Session.Instance.CurrentProject.Settings.FileMappingRules);
                ScriptDebuggerControl.ProjectView.UpdateItemsSource();
                ScriptDebuggerControl.ExpandProjectViewContent();
            }

            // Unlike the parameterless overload, this does not check BehaviorClient for null.
            m_vdbFrontEnd.BehaviorClient.rebuildScripts(characterId);
        }

        // This a stub, we really shouldn't show the script's dockable forms without opening anything new ...
        public void ShowScriptDialog()
        {
            // Raises the focus event with a null sender; subscribers must not rely on the sender.
            OnScriptDebuggerFocus(null, System.EventArgs.Empty);
        }

        // Routes to the method above this one, but does some name-massaging ...
        public void ShowScriptDialog(string fileName, int lineNumber)
        {
            // Try to show the script debugger dialog ...
            ShowScriptDialog();

            // Scrub the file name before we go and open it up in the debugger ...
            fileName = ScrubFileName(fileName);

            // Try to focus the filename that caused the error.
            ShowScriptFile(fileName, lineNumber);
        }

        /// <summary>
        /// A name is shown only if Lua reports a file starting with "@" and a known line; anything
        /// else shows the not-found box.
        /// </summary>
        public void ShowScriptDialog(string functionName)
        {
            // Try to show the script debugger dialog ...
            ShowScriptDialog();

            // If we have a specified function to show ...
            hkCharacter currentCharacter = hkDataStore.CurrentCharacter;
            if (null != currentCharacter)
            {
                if (!String.IsNullOrEmpty(functionName))
                {
                    // This will scrub a "(" off of the end of the string
                    functionName = ScrubFunctionName(functionName);

                    // Get the filename and then the line number for this function ...
                    string filename = null;
                    Havok.Methods.getFilenameFromFunction(currentCharacter.CharacterCLI, functionName, ref filename);
                    int lineNumber = -1;
                    Havok.Methods.getLineNumberOfFunction(currentCharacter.CharacterCLI, functionName, ref lineNumber);

                    // if this is a valid script name ...
                    if (filename != null && lineNumber != -1 && filename.StartsWith("@"))
                    {
                        // ... scrub the file name before we go and open it up in the debugger ...
                        filename = ScrubFileName(filename);

                        // ... show the script ...
                        ShowScriptFile(filename, lineNumber);
                    }
                    else
                    {
                        // ... give some feedback on why we couldn't open the function.
                        System.Windows.MessageBox.Show("'" + functionName + "' does not exist in Lua.\n\n" +
                            "Make sure that:\n" +
                            "  a) This function has been defined in a file.\n" +
                            "  b) The file this function is located in is readable and compiles without errors (check output window).\n" +
                            "  c) This function is spelled correctly.\n" +
                            "  d) The scripts asset path is defined correctly in the Project Configuration screen.\n" +
                            "  e) The script file is checked under the character's script tab (click Populate to refresh the list).\n\n" +
                            "Note: Only functions may be entered into the HAT interface.", "Function Not Found",
                            System.Windows.MessageBoxButton.OK,
                            System.Windows.MessageBoxImage.Hand);
                    }
                }
            }
        }

        /// <summary>
        /// Writes "local;remote" mapping rules; a missing local folder leaves the old rules in
        /// place, and any exception leaves the rules as they were before.
        /// </summary>
        private void SetupMappingRules(Havok.hkbClientCharacterState characterState)
        {
            string folder = null;
            string remoteScriptsPath = null;
            bool folderCheck = true;
            try
            {
                // Get the full file path from the relative path.
                folder = string.IsNullOrEmpty(characterState.m_localScriptsPath) ? "" : System.IO.Path.GetFullPath(characterState.m_localScriptsPath);

                // In case we are using an older version of native data
                if (!System.IO.Directory.Exists(folder))
                {
                    // Throws on a null local path; the catch below then skips setting any rules.
                    folder = characterState.m_localScriptsPath.Replace("/", "\\");

                    // If neither name was correct, then use the default
                    if (System.IO.Directory.Exists(folder) == false)
                        folderCheck = false;
                }

                remoteScriptsPath = characterState.m_remoteScriptsPath.Replace("/", "\\");
                if (remoteScriptsPath.EndsWith("\\"))
                {
                    // Only one trailing backslash is removed; for "scripts\\" the result is
                    // "scripts".
                    remoteScriptsPath = remoteScriptsPath.Substring(0, remoteScriptsPath.Length - 1);
                }

                if ((null != hkDataStore.AssetLocationInfo) && (!String.IsNullOrEmpty(hkDataStore.AssetLocationInfo.ProjectPath)))
                {
                    // A configured project path wins over the character's local path, and only its
                    // folder decides whether rules are written.
                    folder = hkDataStore.AssetLocationInfo.ScriptsFolderAbs;
                    folderCheck = System.IO.Directory.Exists(folder);
                }

                // Only set up mapping rules if the scripts path is valid and not empty
                if (folderCheck)
                {
                    // Example: "C:\\proj\\scripts;data\\scripts" maps the remote data\\scripts to
                    // the local folder.
                    string ruleString = folder + ";" + remoteScriptsPath;
                    Kore.Debugger.Session.Instance.CurrentProject.Settings.FileMappingRules = ruleString;
                }
            }
            catch
            {
                // The scripting debugger will complain if rules are incorrect, so discard the exception
            }
        }

        /// <summary>
        /// Assumes a current project exists; it throws if none does.
        /// </summary>
        private void CleanupMappingRules()
        {
            // Now that we have the resource paths, clear the mapping rules
            Kore.Debugger.Session.Instance.CurrentProject.Settings.FileMappingRules = "";
            Kore.Debugger.Session.Instance.CurrentProject.SetPathRoots("");
        }

        private void ShowScriptFile(string fileName, int lineNumber)
        {
            // Convert the LUA path to the local script path for the scripting debugger
            string localFileName = Kore.Debugger.SharedUtilities.ConvertRemoteToLocalScriptFilename(fileName, Kore.Debugger.Session.Instance.FileMappingRules);

            // Activate the window holding the file if it's already open in the script editor ...
            Kore.Debugger.CodeDocumentModelView view = m_scriptDebugger.FindDocumentView(localFileName);
            if (view != null)
            {
                System.Windows.Window window = System.Windows.Window.GetWindow(view);
                if (window != null)
                {
                    window.Activate();
                }
            }

            // Try to show the script debugger dialog ...
            OnScriptDebuggerFocus(null, System.EventArgs.Empty);

            // ... and then try to show the file (potentially triggers more events).
            Kore.Debugger.Session.Instance.ShowScriptDocumentLocal(localFileName, lineNumber, false, true, false);
        }

        /// <summary>
        /// Everything from the first '(' on is cut off; "foo(1)" becomes "foo".
        /// </summary>
        private string ScrubFunctionName(string functionName)
        {
            // strips the end '(' until the DLL does this itself in it's version of ShowScriptDialog
            int parenthesesStart = functionName.IndexOf('(');
            if (parenthesesStart != -1)
            {
                functionName = functionName.Remove(parenthesesStart);
            }

            return functionName;
        }

        private string ScrubFileName(string fileName)
        {
            // remove '@' character from [string "@\..."]
            if (fileName.StartsWith("@"))
            {
                fileName = fileName.Substring(1, fileName.Length - 1);
            }

            // Convert separator so the script editor can find our file
            fileName = fileName.Replace('/', '\\');

            return fileName;
        }

        // Fired before the script debugger gets keyboard focus ...
        private void OnPreviewGotKeyboardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
            // The Keyboard/Build/Watch Dockable content has lost focus, restore it to the script editor
            AvalonDock.DockableContent dockableContent = ScriptDebuggerControl.Parent as AvalonDock.DockableContent;
            if (null != dockableContent)
            {
                // Focus and activation are restored on the dock pane so that editor shortcuts such
                // as copy and paste reach the debugger.
                if (!dockableContent.IsFocused)
                {
                    dockableContent.Focus();
                }

                if (!dockableContent.IsActiveContent)
                {
                    dockableContent.Activate();
                }

                // If we get a KeyboardFocusChangedEventArgs event when the windows form host
                // below has focus, try to set the focus of the underlying control
                if (e.NewFocus is System.Windows.Forms.Integration.WindowsFormsHost)
                {
                    System.Windows.Forms.Integration.WindowsFormsHost host = e.NewFocus as System.Windows.Forms.Integration.WindowsFormsHost;
                    if (host.Child != null)
                    {
                        host.Child.Focus();
                        // Marked handled only once focus has gone to the hosted WinForms child, so
                        // WPF does not keep focus on the host.
                        e.Handled = true;
                    }
                }
            }
        }
    }
}
