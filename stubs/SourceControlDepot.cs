// A plain stand-in for the source-control server that the tool's file commands go through, which
// can't be had here: a depot in a folder on this machine. Every submitted revision of a file is a
// copy, <depot>/files/<depot path>/<n> (n = 1, 2, ...), where a revision that deletes the file is an
// empty "<n>.deleted"; each change made is a line of <depot>/changes.txt (time, workspace,
// description, path#revision ...). A workspace is a folder whose files have depot paths relative
// to it; <depot>/workspaces/<the folder, made a name>.txt lists per depot path the revision the
// workspace has and how it is opened (add or edit). Workspace files not opened are read-only.
// Renames and deletions are submitted at once. There is no merging: a file is submitted, renamed
// or synced only from the head revision.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace SourceControl
{
    /// <summary>
    /// How a workspace file is opened.
    /// </summary>
    public enum Opened { None, Add, Edit }

    /// <summary>
    /// A depot seen from one workspace. Files are named by their full paths in the workspace.
    /// Refused operations throw InvalidOperationException, with the reason.
    /// </summary>
    public class Depot
    {
        private class Entry
        {
            public int Have;
            public Opened Opened;
        }

        private readonly string m_folder;
        private readonly string m_root;
        private readonly string m_workspaceFile;
        private readonly Dictionary<string, Entry> m_entries = new Dictionary<string, Entry>();

        /// <summary>
        /// The depot in folder (made if missing), for the workspace at workspaceRoot.
        /// </summary>
        public Depot(string folder, string workspaceRoot)
        {
            m_folder = Path.GetFullPath(folder);
            m_root = Path.GetFullPath(workspaceRoot).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            m_workspaceFile = Path.Combine(m_folder, "workspaces", Regex.Replace(m_root, "[^A-Za-z0-9]+", "_").Trim('_') + ".txt");
            Directory.CreateDirectory(Path.GetDirectoryName(m_workspaceFile));
            if (File.Exists(m_workspaceFile))
            {
                foreach (string[] fields in File.ReadAllLines(m_workspaceFile).Select(line => line.Split('\t')))
                {
                    m_entries[fields[0]] = new Entry { Have = int.Parse(fields[1]), Opened = (Opened)Enum.Parse(typeof(Opened), fields[2]) };
                }
            }
        }

        /// <summary>
        /// True when the file has a head revision that doesn't delete it.
        /// </summary>
        public bool IsOnServer(string file)
        {
            bool deleted;
            return Head(DepotPath(file), out deleted) > 0 && !deleted;
        }

        public Opened OpenedAs(string file)
        {
            return Get(DepotPath(file)).Opened;
        }

        /// <summary>
        /// Opens a file on disk that is not in the depot for add.
        /// </summary>
        public void Add(string file)
        {
            if (!File.Exists(file))
            {
                throw new InvalidOperationException(file + " is not on disk.");
            }
            if (IsOnServer(file))
            {
                throw new InvalidOperationException(file + " is already in the depot.");
            }
            Get(DepotPath(file)).Opened = Opened.Add;
            Save();
        }

        /// <summary>
        /// Opens a file of the depot for edit and makes it writable; nothing when it is opened.
        /// </summary>
        public void Edit(string file)
        {
            Entry entry = Get(DepotPath(file));
            if (entry.Opened != Opened.None)
            {
                return;
            }
            if (!IsOnServer(file))
            {
                throw new InvalidOperationException(file + " is not in the depot.");
            }
            entry.Opened = Opened.Edit;
            SetReadOnly(file, false);
            Save();
        }

        /// <summary>
        /// Undoes the opening of a file: one opened for edit gets back the revision the workspace
        /// has, read-only (with onlyIfUnchanged, only when its content is that revision's: else it
        /// stays opened and false is returned); one opened for add stays on disk as it is.
        /// </summary>
        public bool Revert(string file, bool onlyIfUnchanged)
        {
            string path = DepotPath(file);
            Entry entry = Get(path);
            if (entry.Opened == Opened.Edit)
            {
                string have = RevisionFile(path, entry.Have);
                if (onlyIfUnchanged && (!File.Exists(file) || !File.ReadAllBytes(file).SequenceEqual(File.ReadAllBytes(have))))
                {
                    return false;
                }
                WriteWorkspaceFile(file, have);
            }
            entry.Opened = Opened.None;
            Save();
            return true;
        }

        /// <summary>
        /// Brings a file that is not opened to its head revision, read-only, or takes it off disk
        /// when the head deletes it.
        /// </summary>
        public void Sync(string file)
        {
            string path = DepotPath(file);
            Entry entry = Get(path);
            bool deleted;
            int head = Head(path, out deleted);
            if (entry.Opened != Opened.None)
            {
                throw new InvalidOperationException(file + " is opened for " + entry.Opened.ToString().ToLowerInvariant() + ": check it in or revert it first.");
            }
            if (head == entry.Have)
            {
                return;
            }
            if (deleted)
            {
                DeleteWorkspaceFile(file);
            }
            else
            {
                WriteWorkspaceFile(file, RevisionFile(path, head));
            }
            entry.Have = head;
            Save();
        }

        /// <summary>
        /// Submits the files among files that are opened, as one change with the description: each
        /// gets a new head revision, a copy of it, and is left not opened and read-only. Nothing is
        /// submitted when one of them has a head revision newer than the workspace has.
        /// </summary>
        public void Submit(IEnumerable<string> files, string description)
        {
            List<string> opened = files.Where(file => OpenedAs(file) != Opened.None).ToList();
            if (opened.Count == 0)
            {
                throw new InvalidOperationException("None of the files is opened for add or edit.");
            }
            foreach (string file in opened)
            {
                if (!File.Exists(file))
                {
                    throw new InvalidOperationException(file + " is not on disk.");
                }
                bool deleted;
                Entry entry = Get(DepotPath(file));
                int head = Head(DepotPath(file), out deleted);
                if (entry.Opened == Opened.Edit ? head != entry.Have || deleted : head > 0 && !deleted)
                {
                    throw new InvalidOperationException(file + " has a newer revision in the depot than the workspace has.");
                }
            }
            List<string> revisions = new List<string>();
            foreach (string file in opened)
            {
                string path = DepotPath(file);
                Entry entry = Get(path);
                entry.Have = NewRevision(path);
                entry.Opened = Opened.None;
                File.Copy(file, RevisionFile(path, entry.Have));
                SetReadOnly(file, true);
                revisions.Add(path + "#" + entry.Have);
            }
            Save();
            LogChange(description, revisions);
        }

        /// <summary>
        /// Submits at once a revision deleting a file of the depot, and takes it off disk and out of
        /// the workspace.
        /// </summary>
        public void Delete(string file)
        {
            string path = DepotPath(file);
            if (!IsOnServer(file))
            {
                throw new InvalidOperationException(file + " is not in the depot.");
            }
            int revision = NewRevision(path);
            File.WriteAllText(RevisionFile(path, revision) + ".deleted", "");
            m_entries.Remove(path);
            DeleteWorkspaceFile(file);
            Save();
            LogChange("Deleted " + path, new List<string> { path + "#" + revision });
        }

        /// <summary>
        /// Moves a workspace file to newFile. For a file of the depot, the move is submitted at
        /// once: the revision it has becomes a new revision of the new path and the old path gets a
        /// deleting one; it stays opened for edit if it was. A file opened for add stays so.
        /// </summary>
        public void Move(string file, string newFile)
        {
            string path = DepotPath(file);
            string newPath = DepotPath(newFile);
            Entry entry = Get(path);
            bool deleted;
            int head = Head(path, out deleted);
            bool onServer = head > 0 && !deleted;
            if (File.Exists(newFile) || (onServer && IsOnServer(newFile)))
            {
                throw new InvalidOperationException(newFile + " exists already.");
            }
            if (onServer && entry.Have != head)
            {
                throw new InvalidOperationException(file + " has a newer revision in the depot than the workspace has.");
            }
            File.Move(file, newFile);
            m_entries.Remove(path);
            m_entries[newPath] = entry;
            if (onServer)
            {
                int newRevision = NewRevision(newPath);
                File.Copy(RevisionFile(path, head), RevisionFile(newPath, newRevision));
                File.WriteAllText(RevisionFile(path, head + 1) + ".deleted", "");
                entry.Have = newRevision;
                SetReadOnly(newFile, entry.Opened == Opened.None);
                LogChange("Moved " + path + " to " + newPath, new List<string> { newPath + "#" + newRevision, path + "#" + (head + 1) });
            }
            Save();
        }

        // The file's path in the depot: relative to the workspace, with forward slashes.
        private string DepotPath(string file)
        {
            string full = Path.GetFullPath(file);
            if (!full.StartsWith(m_root, StringComparison.Ordinal))
            {
                throw new InvalidOperationException(file + " is not in the workspace " + m_root);
            }
            return full.Substring(m_root.Length).Replace('\\', '/');
        }

        private Entry Get(string path)
        {
            Entry entry;
            if (!m_entries.TryGetValue(path, out entry))
            {
                m_entries[path] = entry = new Entry();
            }
            return entry;
        }

        private string RevisionFile(string path, int revision)
        {
            return Path.Combine(m_folder, "files", path, revision.ToString());
        }

        // The newest revision number of the path (0 when none), and whether it deletes the file.
        private int Head(string path, out bool deleted)
        {
            string folder = Path.GetDirectoryName(RevisionFile(path, 0));
            string[] names = Directory.Exists(folder) ? Directory.GetFiles(folder).Select(Path.GetFileName).ToArray() : new string[0];
            int head = names.Select(name => int.Parse(name.Split('.')[0])).DefaultIfEmpty(0).Max();
            deleted = names.Contains(head + ".deleted");
            return head;
        }

        // The number of the path's next revision; its folder is made.
        private int NewRevision(string path)
        {
            bool deleted;
            int revision = Head(path, out deleted) + 1;
            Directory.CreateDirectory(Path.GetDirectoryName(RevisionFile(path, revision)));
            return revision;
        }

        private void Save()
        {
            File.WriteAllLines(m_workspaceFile, m_entries.Where(pair => pair.Value.Have > 0 || pair.Value.Opened != Opened.None)
                .Select(pair => pair.Key + "\t" + pair.Value.Have + "\t" + pair.Value.Opened));
        }

        private void LogChange(string description, List<string> revisions)
        {
            File.AppendAllText(Path.Combine(m_folder, "changes.txt"), DateTime.Now.ToString("s") + "\t" + m_root + "\t" +
                Regex.Replace(description, "\\s+", " ") + "\t" + string.Join(" ", revisions) + Environment.NewLine);
        }

        private static void WriteWorkspaceFile(string file, string revisionFile)
        {
            DeleteWorkspaceFile(file);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.Copy(revisionFile, file);
            SetReadOnly(file, true);
        }

        private static void DeleteWorkspaceFile(string file)
        {
            if (File.Exists(file))
            {
                SetReadOnly(file, false);
                File.Delete(file);
            }
        }

        private static void SetReadOnly(string file, bool readOnly)
        {
            FileAttributes attributes = File.GetAttributes(file) & ~FileAttributes.ReadOnly;
            File.SetAttributes(file, readOnly ? attributes | FileAttributes.ReadOnly : attributes);
        }
    }
}
