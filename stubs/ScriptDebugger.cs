// A plain stand-in for the script debugger (Kore.Debugger, its client and transport layer, and the
// AvalonDock pane that holds its control), which can't be had here. It is WPF: it compiles against
// the WPF reference assemblies and doesn't run under Mono. No script engine runs behind it: the
// session keeps plain state and raises nothing on its own;
// the control keeps the documents shown and lists the scripts under the project's mapped folders.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Kore.TransportLayer
{
    public enum ConsoleInfoTypes
    {
        TWC_SERVER,
        PS3_TARGET_MANAGER,
        WII_WDB
    }
}

namespace Kore.Debugger
{
    public interface IBreakpoint
    {
        string LocalFileName { get; }
        int LineNumber { get; }
    }

    /// <summary>
    /// Where the script engine to debug runs. Port 0 until one is set.
    /// </summary>
    public abstract class ConnectionInfo
    {
        public TransportLayer.ConsoleInfoTypes ConnectionType { get; set; }
        public string ServerName { get; set; }
        public int Port { get; set; }

        /// <summary>
        /// Two infos are equal when type, server and port are.
        /// </summary>
        public IEqualityComparer<ConnectionInfo> CreateComparer()
        {
            return new Comparer();
        }

        class Comparer : IEqualityComparer<ConnectionInfo>
        {
            public bool Equals(ConnectionInfo a, ConnectionInfo b)
            {
                return a.ConnectionType == b.ConnectionType && a.ServerName == b.ServerName && a.Port == b.Port;
            }

            public int GetHashCode(ConnectionInfo info)
            {
                return info.Port;
            }
        }
    }

    public class GeneralConnectionInfo : ConnectionInfo
    {
    }

    public class PS3ConnectionInfo : ConnectionInfo
    {
    }

    public class WiiConnectionInfo : ConnectionInfo
    {
    }

    public static class RoutedCommands
    {
        public static RoutedUICommand Exit = Command("Exit");
        public static RoutedUICommand Disconnect = Command("Disconnect");
        public static RoutedUICommand ShowProjectSettings = Command("ShowProjectSettings");
        public static RoutedUICommand OpenProject = Command("OpenProject");
        public static RoutedUICommand NewProject = Command("NewProject");
        public static RoutedUICommand SaveProject = Command("SaveProject");
        public static RoutedUICommand SaveProjectAs = Command("SaveProjectAs");
        public static RoutedUICommand CloseProject = Command("CloseProject");
        public static RoutedUICommand Pause = Command("Pause");
        public static RoutedUICommand ShowProfiler = Command("ShowProfiler");
        public static RoutedUICommand Connect = Command("Connect");
        public static RoutedUICommand DeployFile = Command("DeployFile");
        public static RoutedUICommand StepInto = Command("StepInto");
        public static RoutedUICommand StepOver = Command("StepOver");
        public static RoutedUICommand StepOut = Command("StepOut");

        static RoutedUICommand Command(string name)
        {
            return new RoutedUICommand(name, name, typeof(RoutedCommands));
        }
    }

    public static class SharedUtilities
    {
        /// <summary>
        /// Rules are "local;remote" pairs joined by ';': a file under a remote folder maps to the same
        /// place under its local folder; any other file is returned as it is.
        /// </summary>
        public static string ConvertRemoteToLocalScriptFilename(string fileName, string rules)
        {
            string[] parts = (rules ?? "").Split(';');
            for (int i = 0; i + 1 < parts.Length; i += 2)
            {
                if (parts[i + 1].Length > 0 && fileName.StartsWith(parts[i + 1], StringComparison.OrdinalIgnoreCase))
                {
                    return Path.Combine(parts[i], fileName.Substring(parts[i + 1].Length).TrimStart('\\', '/'));
                }
            }
            return fileName;
        }
    }

    public class ProjectSettings
    {
        public string FileMappingRules { get; set; }
    }

    public class Project
    {
        public readonly ProjectSettings Settings = new ProjectSettings();
        internal readonly List<string> m_pathRoots = new List<string>();

        /// <summary>
        /// The local folders of the mapping rules become the project's roots.
        /// </summary>
        public void SetPathRoots(string rules)
        {
            string[] parts = (rules ?? "").Split(';');
            m_pathRoots.Clear();
            for (int i = 0; i < parts.Length; i += 2)
            {
                if (parts[i].Length > 0)
                {
                    m_pathRoots.Add(parts[i]);
                }
            }
        }
    }

    /// <summary>
    /// The debugger session, one per program.
    /// </summary>
    public class Session
    {
        public static readonly Session Instance = new Session();

        internal DebuggerControl m_control;

        public Client.DebugConnectionAbs DebugConnection { get; private set; }
        public Project CurrentProject { get; private set; }

        Session()
        {
            CurrentProject = new Project();
        }

        public string FileMappingRules
        {
            get { return CurrentProject.Settings.FileMappingRules; }
        }

        /// <summary>
        /// Opens a connection; nothing answers behind it.
        /// </summary>
        public void Connect(ConnectionInfo info, bool flag, bool needsThread)
        {
            Disconnect();
            DebugConnection = new Client.DebugConnection();
        }

        public void Disconnect()
        {
            if (DebugConnection != null)
            {
                DebugConnection.Connected = false;
                DebugConnection = null;
            }
        }

        /// <summary>
        /// No script engine runs, so the session never stops at a breakpoint.
        /// </summary>
        public bool IsPaused()
        {
            return false;
        }

        public void Continue()
        {
        }

        /// <summary>
        /// No script engine runs to take the file.
        /// </summary>
        public void DeployLocalFile(string fileName, string source)
        {
        }

        /// <summary>
        /// Shows the file in the debugger control, opening it if it isn't yet. The control has no
        /// editor, so there is no line to go to.
        /// </summary>
        public void ShowScriptDocumentLocal(string fileName, int lineNumber, bool a, bool b, bool c)
        {
            if (m_control == null)
            {
                return;
            }
            CodeDocumentModelView view = m_control.FindDocumentView(fileName);
            if (view == null)
            {
                view = new CodeDocumentModelView(m_control, fileName);
                m_control.Documents.Add(view);
            }
        }
    }

    /// <summary>
    /// A script file shown in the debugger control.
    /// </summary>
    public class CodeDocumentModelView : DependencyObject
    {
        public delegate void OnUserPromptFileReadOnly(List<string> fullPaths);

        /// <summary>
        /// Asked when the user edits a read-only file; no editing happens here.
        /// </summary>
        public static OnUserPromptFileReadOnly UserPromptFileReadOnlyHandler;

        readonly DebuggerControl m_owner;

        internal CodeDocumentModelView(DebuggerControl owner, string fileName)
        {
            m_owner = owner;
            FileName = fileName;
        }

        public string FileName { get; private set; }

        public void Close()
        {
            m_owner.Documents.Remove(this);
        }
    }

    /// <summary>
    /// The project pane: the script files under the project's roots.
    /// </summary>
    public class ProjectView
    {
        internal readonly List<string> m_items = new List<string>();

        public void UpdateItemsSource()
        {
            m_items.Clear();
            foreach (string root in Session.Instance.CurrentProject.m_pathRoots.Where(Directory.Exists))
            {
                m_items.AddRange(Directory.GetFiles(root, "*.lua", SearchOption.AllDirectories));
            }
        }
    }

    /// <summary>
    /// The debugger's WPF control: its documents and project pane. The last one made is the one
    /// the session shows files in.
    /// </summary>
    public class DebuggerControl : UserControl
    {
        readonly ObservableCollection<CodeDocumentModelView> m_documents = new ObservableCollection<CodeDocumentModelView>();
        bool m_showProjectViewContents;

        public DebuggerControl()
        {
            ProjectView = new ProjectView();
            Session.Instance.m_control = this;
        }

        public ObservableCollection<CodeDocumentModelView> Documents { get { return m_documents; } }
        public ProjectView ProjectView { get; private set; }

        public void ShowProjectViewContents(bool show)
        {
            m_showProjectViewContents = show;
        }

        /// <summary>
        /// Fills the project pane, when its contents are shown.
        /// </summary>
        public void ExpandProjectViewContent()
        {
            if (m_showProjectViewContents)
            {
                ProjectView.UpdateItemsSource();
            }
        }

        /// <summary>
        /// Documents are only shown, never edited, so none is unsaved.
        /// </summary>
        public void SaveAll()
        {
        }

        /// <summary>
        /// The control has no editor, so it consumes no key.
        /// </summary>
        public bool HandleKey(Key key, bool shift, bool control, bool alt)
        {
            return false;
        }

        public CodeDocumentModelView FindDocumentView(string fileName)
        {
            return m_documents.FirstOrDefault(d => string.Equals(d.FileName, fileName, StringComparison.OrdinalIgnoreCase));
        }
    }
}

namespace Kore.Debugger.Client
{
    public abstract class DebugConnectionAbs
    {
        public delegate void OnBreakPointHitHandler(IBreakpoint breakpoint);
        public delegate void OnContinueHandler();
        public delegate void OnFileChangedHandler(string file, string source);

#pragma warning disable 67 // Never raised: no script engine runs behind the connection.
        public event OnBreakPointHitHandler BreakPointHitEvent;
        public event OnContinueHandler ContinueEvent;
        public event OnFileChangedHandler FileChangedEvent;
#pragma warning restore 67

        public bool IgnoreAllAsserts { get; set; }
        public bool IgnoreAllExceptions { get; set; }
        public bool Connected { get; internal set; }
    }

    class DebugConnection : DebugConnectionAbs
    {
        public DebugConnection()
        {
            Connected = true;
        }
    }
}

namespace AvalonDock
{
    /// <summary>
    /// A dock pane holding a control.
    /// </summary>
    public class DockableContent : ContentControl
    {
        public bool IsActiveContent { get; private set; }

        public void Activate()
        {
            IsActiveContent = true;
        }
    }
}
