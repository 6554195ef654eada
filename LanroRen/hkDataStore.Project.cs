using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;
using hkManagedDataModel;

namespace LanroRen
{
    /// <summary>
    /// The project half of the data store. A project is a project file (XML naming its asset
    /// folders) in a folder holding those folders; the project's files are the files found in
    /// them: behaviors (*.hkb) and characters (*.hkc), which hkRefFile writes and reads as XML, and
    /// any file in the other folders, which stands for an asset in the engine's own format and is
    /// neither read nor written here. Messages sent: ProjectChange (a project was loaded or closed,
    /// or a file was made), CurrentCharacterChange, DataChanged (a file was read again).
    /// </summary>
    public static partial class hkDataStore
    {
        private const string RecentProjectsKey = "General.RecentProjects";
        private static string s_projectFile;
        private static bool s_assetViewIgnoreRefMessages;
        // When each file was last written on disk, as it was when read or written here.
        private static readonly Dictionary<hkRefFile, DateTime> s_diskTimes = new Dictionary<hkRefFile, DateTime>();

        /// <summary>
        /// The project file that LoadProject("", true) makes, as the new project dialog chose it.
        /// </summary>
        internal static string NewProjectPath { get; set; }

        public static bool ProjectLoaded
        {
            get { return s_projectFile != null; }
        }

        /// <summary>
        /// Where the loaded project is, or null.
        /// </summary>
        public static hkAssetLocationInfo AssetLocationInfo
        {
            get { return ProjectLoaded ? new hkAssetLocationInfo(s_projectFile, FolderPath(s_scripts)) : null; }
        }

        /// <summary>
        /// A project has one folder for each kind of asset, so there is never a search path to pick.
        /// </summary>
        public static bool MultipleSearchPathsEnabled
        {
            get { return false; }
        }

        /// <summary>
        /// Set while the graphs are rebuilt before an export.
        /// </summary>
        public static bool RebuildingForSave { get; set; }

        /// <summary>
        /// Loads the project file at path (with createNew, makes a project there, or at
        /// NewProjectPath when path is empty): its folders' files join the project, which goes first
        /// in the recent projects. A project file that can't be read is logged, dropped from the
        /// recent projects, and the loaded project stays.
        /// </summary>
        public static bool LoadProject(string path, bool createNew)
        {
            if (createNew && string.IsNullOrEmpty(path))
            {
                path = NewProjectPath;
            }
            string[] folders;
            try
            {
                path = Path.GetFullPath(path);
                folders = createNew ? Root.ChildDirectories.Select(folder => folder.Name).ToArray() :
                    XElement.Load(path).Elements("folder").Select(folder => (string)folder.Attribute("name")).ToArray();
            }
            catch (Exception e) when (e is IOException || e is XmlException || e is ArgumentException || e is UnauthorizedAccessException)
            {
                Log.AddError("Could not load project " + path + ": " + e.Message);
                SetRecentProjects(GetRecentProjects().Where(recent => recent != path).ToList());
                return false;
            }
            CloseProject();
            s_projectFile = path;
            foreach (hkRefDirectory folder in Root.ChildDirectories.Where(folder => folders.Contains(folder.Name)))
            {
                Directory.CreateDirectory(FolderPath(folder));
                RefreshFolder(folder);
            }
            CurrentCharacter = AllCharacters().FirstOrDefault();
            UpdateFromSourceControl(AllFiles());
            List<string> recentProjects = GetRecentProjects();
            recentProjects.Remove(path);
            recentProjects.Insert(0, path);
            SetRecentProjects(recentProjects.Take(10).ToList());
            Log.AddMessage("Loaded project " + path);
            hkMessagePump.Send(null, "ProjectChange");
            return true;
        }

        /// <summary>
        /// Asks for a project file and loads it.
        /// </summary>
        public static void OpenProject()
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Title = "Open Project";
                dialog.Filter = "Projects (*.hkp)|*.hkp";
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    LoadProject(dialog.FileName, false);
                }
            }
        }

        /// <summary>
        /// Writes the project file and the files (every changed file when null).
        /// </summary>
        public static void SaveProject(List<hkRefFile> files)
        {
            if (!ProjectLoaded)
            {
                return;
            }
            new XElement("project", Root.ChildDirectories.Select(folder => new XElement("folder", new XAttribute("name", folder.Name)))).Save(s_projectFile);
            foreach (hkRefFile file in files ?? DirtyFiles())
            {
                if (!IsToolFile(file))
                {
                    file.Dirty = false;
                }
                else if (MaybeChangeToReadWrite(file.LongFilename))
                {
                    file.Save(file.LongFilename);
                    s_diskTimes[file] = File.GetLastWriteTimeUtc(file.LongFilename);
                }
                else
                {
                    Log.AddWarning(file.LongFilename + " is read-only and was not saved.");
                }
            }
        }

        /// <summary>
        /// Closes the project, unsaved changes and undo steps and all.
        /// </summary>
        public static void CloseProject()
        {
            Selection.SelectFromScratch(new List<hkBaseNode>(), new List<hkBaseNode>());
            CurrentCharacter = null;
            ToolEnvironment.RemoveAllTerrains();
            foreach (hkRefDirectory folder in Root.ChildDirectories)
            {
                folder.ChildFiles.ClearRefs();
            }
            s_diskTimes.Clear();
            hkUndoSystem.Flush();
            s_projectFile = null;
            hkMessagePump.Send(null, "ProjectChange");
        }

        /// <summary>
        /// The recently loaded project files, newest first, as kept in the settings.
        /// </summary>
        public static List<string> GetRecentProjects()
        {
            return new List<string>((string[])Config.GetValue(RecentProjectsKey) ?? new string[0]);
        }

        public static void SetRecentProjects(List<string> projects)
        {
            Config.SetValue(RecentProjectsKey, projects.ToArray());
        }

        /// <summary>
        /// The single search path: includePath is the Behaviors folder and newPath a new file name
        /// in it, so there is nothing to ask.
        /// </summary>
        public static bool PromptForAndUpdateAssetIncludePath(hkClassEnum classType, out string includePath, out string newPath, object owner)
        {
            includePath = FolderPath(s_behaviors);
            newPath = Path.GetFileName(NewFilePath(s_behaviors, "Behavior"));
            return true;
        }

        public static hkRefFile CreateBehaviorFile(bool select)
        {
            string includePath, newPath;
            PromptForAndUpdateAssetIncludePath(hkClassEnum.hkbBehaviorGraph, out includePath, out newPath, null);
            return CreateBehaviorFile(includePath, newPath, select);
        }

        /// <summary>
        /// Makes a behavior file at newPath in the folder includePath, with a root state machine
        /// (Priority 1), selected if select. It is saved with the other changed files.
        /// </summary>
        public static hkRefFile CreateBehaviorFile(string includePath, string newPath, bool select)
        {
            hkRefFile file = new hkRefFile(Path.GetFullPath(Path.Combine(includePath, newPath)), new hkFileBaseNode());
            hkStateMachine root = (hkStateMachine)CreateObject(typeof(hkStateMachine), file, (int)hkPositionedBaseNode.Size.MEDIUM);
            root.Priority = 1;
            s_behaviors.ChildFiles.AddRef(file.RefEntryPoint);
            FixGraphOnNewNodesAdded(false, file);
            hkMessagePump.Send(null, "ProjectChange");
            if (select)
            {
                Selection.SelectFromScratch(root);
            }
            return file;
        }

        /// <summary>
        /// Makes a character file, the current character if makeCurrent. It is saved with the other
        /// changed files.
        /// </summary>
        public static void CreateCharacter(bool makeCurrent)
        {
            hkCharacter character = new hkCharacter();
            hkRefFile file = new hkRefFile(NewFilePath(s_characters, "Character"), character);
            file.Dirty = true;
            s_characters.ChildFiles.AddRef(file.RefEntryPoint);
            hkMessagePump.Send(null, "ProjectChange");
            if (makeCurrent)
            {
                CurrentCharacter = character;
                hkMessagePump.Send(null, "CurrentCharacterChange");
            }
        }

        public static void RefreshAllAnimations()
        {
            RefreshFolder(s_animations);
        }

        public static void RefreshAllBehaviors()
        {
            RefreshFolder(s_behaviors);
        }

        public delegate void ScriptsChangedHandler();

        /// <summary>
        /// Raised when the scripts folder has been read again.
        /// </summary>
        public static event ScriptsChangedHandler ScriptsChanged = delegate { };

        public static void RefreshAllScripts()
        {
            RefreshFolder(s_scripts);
            ScriptsChanged();
        }

        public static void RefreshAllCharacterAssets(hkRefDirectory folder)
        {
            RefreshFolder(folder);
        }

        public static bool RefreshAllTerrains()
        {
            return RefreshFolder(s_terrains);
        }

        /// <summary>
        /// Brings the folder in line with its folder on disk: files gone from there leave the
        /// project, new ones join it, and changed ones are read again. False when there is no such
        /// folder on disk.
        /// </summary>
        private static bool RefreshFolder(hkRefDirectory folder)
        {
            if (!ProjectLoaded || !Directory.Exists(FolderPath(folder)))
            {
                return false;
            }
            foreach (hkRefFile gone in folder.ChildFiles.SafeDerefAllToList().Where(file => s_diskTimes.ContainsKey(file) && !File.Exists(file.LongFilename)))
            {
                RemoveFile(gone);
            }
            foreach (string path in Directory.GetFiles(FolderPath(folder), FilePattern(folder)).OrderBy(path => path))
            {
                RefreshFile(path, false, true);
            }
            return true;
        }

        /// <summary>
        /// Reads the project's file at filename again from disk if it changed there or here (or
        /// anyway, if evenIfUnchanged). A file not in the project joins it if joinIfNew and it is in
        /// one of the project's folders.
        /// </summary>
        public static void RefreshFile(string filename, bool evenIfUnchanged, bool joinIfNew)
        {
            hkRefFile file = FindFile(filename);
            if (file == null)
            {
                string path = Path.GetFullPath(filename);
                hkRefDirectory folder = Root.ChildDirectories.FirstOrDefault(f => ProjectLoaded && FolderPath(f) == Path.GetDirectoryName(path));
                if (joinIfNew && folder != null && File.Exists(path))
                {
                    JoinFile(folder, path);
                }
            }
            else if (File.Exists(file.LongFilename) && (evenIfUnchanged || file.Dirty || !s_diskTimes.ContainsKey(file) || s_diskTimes[file] != File.GetLastWriteTimeUtc(file.LongFilename)))
            {
                ReadFile(file);
                hkMessagePump.Send(null, "DataChanged", file.ChildItems.QuickDeref(0), null, null);
            }
        }

        public static void RefreshFiles(string[] filenames, bool evenIfUnchanged)
        {
            foreach (string filename in filenames)
            {
                RefreshFile(filename, evenIfUnchanged, false);
            }
        }

        /// <summary>
        /// Asks whether to go on when files (every file of the project when none are given) have
        /// changes that reading them again from disk, or from the server if fromServer, would lose.
        /// </summary>
        public static bool PromptForFileRefresh(List<hkRefFile> files, bool fromServer)
        {
            List<hkRefFile> dirty = (files.Count > 0 ? files : AllFiles()).Where(file => file.Dirty).ToList();
            return dirty.Count == 0 || MessageBox.Show("These files have changes that will be lost:\r\n" + string.Join("\r\n", dirty.Select(file => file.LongFilename)) +
                "\r\nRead them again from " + (fromServer ? "the server" : "disk") + "?", "Refresh", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes;
        }

        /// <summary>
        /// Gives file the name name (its extension replaced by extension), asking for it first if
        /// promptForName. With keepOriginal, a copy is written under the new name and joins the
        /// project; else hkRenameFileCommand renames the file. False when nothing was done.
        /// </summary>
        public static bool RenameFile(hkRefFile file, string name, string extension, bool promptForName, bool keepOriginal)
        {
            string path = Path.Combine(Path.GetDirectoryName(file.LongFilename), Path.GetFileNameWithoutExtension(name) + extension);
            if (promptForName)
            {
                using (SaveFileDialog dialog = new SaveFileDialog())
                {
                    dialog.InitialDirectory = Path.GetDirectoryName(path);
                    dialog.FileName = Path.GetFileName(path);
                    dialog.Filter = "*" + extension + "|*" + extension;
                    if (dialog.ShowDialog() != DialogResult.OK)
                    {
                        return false;
                    }
                    path = Path.ChangeExtension(dialog.FileName, extension);
                }
            }
            if (FindFile(path) != null)
            {
                Log.AddError(path + " is already in the project.");
                return false;
            }
            if (!keepOriginal)
            {
                hkRenameFileCommand command = new hkRenameFileCommand(file, path);
                command.Execute();
                return command.OperationSuccessful;
            }
            if (IsToolFile(file))
            {
                File.WriteAllText(path, file.WriteToString());
            }
            else
            {
                File.Copy(file.LongFilename, path);
            }
            RefreshFile(path, false, true);
            hkRefFile copy = FindFile(path);
            if (copy != null)
            {
                copy.UseFilenameForNamespace();
                SaveProject(new List<hkRefFile> { copy });
            }
            return true;
        }

        /// <summary>
        /// Deletes the file from disk and from the project, with every use of its nodes and
        /// pointer to it. A read-only file is deleted only if the user makes it writable; false
        /// when it was not deleted.
        /// </summary>
        public static bool DeleteFile(hkRefFile file)
        {
            if (File.Exists(file.LongFilename))
            {
                if (!MaybeChangeToReadWrite(file.LongFilename))
                {
                    return false;
                }
                File.Delete(file.LongFilename);
            }
            RemoveFile(file);
            hkMessagePump.Send(null, "ProjectChange");
            return true;
        }

        /// <summary>
        /// True when the file can be written: it is missing, not read-only, or the user made it
        /// writable when asked.
        /// </summary>
        public static bool MaybeChangeToReadWrite(string filename)
        {
            if (!IsReadOnly(filename))
            {
                return true;
            }
            hkRefFile file = FindFile(filename);
            hkChangeRWForm.DoChangeRWForm(file == null ? new List<hkRefFile>() : new List<hkRefFile> { file }, file == null ? new List<string> { filename } : new List<string>());
            return !IsReadOnly(filename);
        }

        public static void ChangeToReadWrite(string filename)
        {
            File.SetAttributes(filename, File.GetAttributes(filename) & ~FileAttributes.ReadOnly);
        }

        public static bool OnGetAssetViewIgnoreRefMessages()
        {
            return s_assetViewIgnoreRefMessages;
        }

        public static void OnSetAssetViewIgnoreRefMessages(bool ignore)
        {
            s_assetViewIgnoreRefMessages = ignore;
        }

        /// <summary>
        /// Compiling graphs for the runtime is the engine's; there is nothing to rebuild here.
        /// </summary>
        public static void RebuildAllGraphs()
        {
        }

        /// <summary>
        /// Writes the export of each file (every behavior and character when null) into the Exports
        /// folder as its name plus ".xml", where it joins the project. The runtime's binary format
        /// belongs to the game engine: the export here is the file's content in the tool's own XML,
        /// which carries the gamepad configs with the rest. A target newer than its saved, unchanged
        /// file is left unless overwriteNewer, a read-only one unless overwriteReadOnly.
        /// </summary>
        public static void Export(List<hkRefFile> files, hkGamepadConfig gamepadConfig, bool silent, bool overwriteNewer, bool overwriteReadOnly)
        {
            foreach (hkRefFile file in files ?? AllFiles().Where(IsToolFile).ToList())
            {
                string target = Path.Combine(FolderPath(s_exports), file.ItemName + ".xml");
                bool newer = File.Exists(target) && File.Exists(file.LongFilename) && !file.Dirty && File.GetLastWriteTimeUtc(target) > File.GetLastWriteTimeUtc(file.LongFilename);
                bool readOnly = IsReadOnly(target);
                if ((newer && !overwriteNewer) || (readOnly && !overwriteReadOnly))
                {
                    if (!silent)
                    {
                        Log.AddWarning("Not exported: " + target + (newer ? " is newer than " + file.ItemName : " is read-only"));
                    }
                    continue;
                }
                if (readOnly)
                {
                    ChangeToReadWrite(target);
                }
                File.WriteAllText(target, file.WriteToString());
                RefreshFile(target, true, true);
                if (!silent)
                {
                    Log.AddMessage("Exported " + target);
                }
            }
            hkMessagePump.Send(null, "ProjectChange");
        }

        /// <summary>
        /// A scope for loading work. Files are read at once on the calling thread here, so no task
        /// waits for the end of the scope.
        /// </summary>
        public class QueueLoadingTasks : IDisposable
        {
            public QueueLoadingTasks(bool queue)
            {
            }

            public void Dispose()
            {
            }
        }

        /// <summary>
        /// The project's files with unsaved changes.
        /// </summary>
        internal static List<hkRefFile> DirtyFiles()
        {
            return AllFiles().Where(file => file.Dirty).ToList();
        }

        /// <summary>
        /// The project's files, folder by folder.
        /// </summary>
        internal static List<hkRefFile> AllFiles()
        {
            List<hkRefFile> files = new List<hkRefFile>();
            Root.EnumerateFiles(files);
            return files;
        }

        private static string FolderPath(hkRefDirectory folder)
        {
            return Path.Combine(Path.GetDirectoryName(s_projectFile), folder.Name);
        }

        private static string FilePattern(hkRefDirectory folder)
        {
            return folder == s_behaviors ? "*.hkb" : folder == s_characters ? "*.hkc" : "*";
        }

        /// <summary>
        /// Whether the file is one the tool writes and reads (a behavior or a character).
        /// </summary>
        private static bool IsToolFile(hkRefFile file)
        {
            return s_behaviors.ChildFiles.ContainsRef(file.RefEntryPoint) || s_characters.ChildFiles.ContainsRef(file.RefEntryPoint);
        }

        private static bool IsReadOnly(string filename)
        {
            return File.Exists(filename) && (File.GetAttributes(filename) & FileAttributes.ReadOnly) != 0;
        }

        /// <summary>
        /// A path in the folder, named name (then name1, name2, ...) and the folder's extension,
        /// that no file has yet.
        /// </summary>
        private static string NewFilePath(hkRefDirectory folder, string name)
        {
            string extension = FilePattern(folder).Substring(1);
            string path = Path.Combine(FolderPath(folder), name + extension);
            for (int i = 1; File.Exists(path) || FindFile(path) != null; i++)
            {
                path = Path.Combine(FolderPath(folder), name + i + extension);
            }
            return path;
        }

        /// <summary>
        /// Adds the file at path on disk to the folder, with a root item of the folder's kind.
        /// </summary>
        private static void JoinFile(hkRefDirectory folder, string path)
        {
            hkFileBaseNode root = folder == s_characters ? new hkCharacter() : folder == s_animations ? new hkAnimation() :
                folder == s_terrains ? new hkTerrainHKX { HKXFilename = Path.GetFileName(path) } : new hkFileBaseNode { IsOutputOnly = folder == s_exports };
            hkRefFile file = new hkRefFile(path, root);
            folder.ChildFiles.AddRef(file.RefEntryPoint);
            if (!ReadFile(file))
            {
                RemoveFile(file);
            }
        }

        /// <summary>
        /// Reads the file from disk if it is a tool file; false (and logged) when it can't be read.
        /// </summary>
        private static bool ReadFile(hkRefFile file)
        {
            try
            {
                if (IsToolFile(file))
                {
                    file.Load(file.LongFilename);
                }
                s_diskTimes[file] = File.GetLastWriteTimeUtc(file.LongFilename);
                return true;
            }
            catch (Exception e) when (e is IOException || e is XmlException || e is UnauthorizedAccessException)
            {
                Log.AddError("Could not read " + file.LongFilename + ": " + e.Message);
                return false;
            }
        }

        /// <summary>
        /// Takes the file out of the project: its nodes are deleted, and pointers to it removed.
        /// </summary>
        private static void RemoveFile(hkRefFile file)
        {
            foreach (hkBaseNode node in file.Items.ToArray().Where(node => node.GetRefFile() == file))
            {
                DeleteObject(node);
            }
            file.RefEntryPoint.RemoveReferrers();
            s_diskTimes.Remove(file);
        }
    }

    /// <summary>
    /// Where the loaded project keeps its assets.
    /// </summary>
    public class hkAssetLocationInfo
    {
        public hkAssetLocationInfo(string projectPath, string scriptsFolderAbs)
        {
            ProjectPath = projectPath;
            ScriptsFolderAbs = scriptsFolderAbs;
        }

        /// <summary>
        /// The project file.
        /// </summary>
        public string ProjectPath { get; private set; }

        public string ScriptsFolderAbs { get; private set; }
    }
}
