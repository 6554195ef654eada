using System.Collections.Generic;
using System.IO;

namespace LanroRen
{
    /// <summary>
    /// The source-control system that the file commands go through. No depot is joined to it yet
    /// (the depot is the source-control issue's): no file is on a server, an operation that needs
    /// the depot logs that there is none and reports failure, and a rename is done on disk alone.
    /// </summary>
    public class hkSourceControlSystem
    {
        private static readonly hkSourceControlSystem s_system = new hkSourceControlSystem();

        public static hkSourceControlSystem GetSourceControlSystem()
        {
            return s_system;
        }

        public bool AddFile(List<hkRefFile> files)
        {
            return NoDepot("add", files);
        }

        public bool CheckOutFile(List<hkRefFile> files)
        {
            return NoDepot("check out", files);
        }

        public bool RevertFile(List<hkRefFile> files)
        {
            return NoDepot("revert", files);
        }

        public bool RevertFileIfUnchanged(List<hkRefFile> files)
        {
            return NoDepot("revert", files);
        }

        public bool SyncFilesToHead(List<hkRefFile> files)
        {
            return NoDepot("get the latest version of", files);
        }

        public bool UndoAddFile(List<hkRefFile> files)
        {
            return NoDepot("undo the add of", files);
        }

        public bool DeleteFromDepot(List<hkRefFile> files)
        {
            return NoDepot("delete", files);
        }

        /// <summary>
        /// Renames the file on disk; there is no depot to record the rename in.
        /// </summary>
        public void RenameFile(hkRefFile file, string newFilename)
        {
            File.Move(file.LongFilename, newFilename);
        }

        private static bool NoDepot(string operation, List<hkRefFile> files)
        {
            hkDataStore.Log.AddError("Could not " + operation + " " + files.Count + " file(s): no source-control depot is set up.");
            return false;
        }
    }

    /// <summary>
    /// What the source-control system knows of a file; with no depot, the file is on no server.
    /// </summary>
    public class hkSourceControlData
    {
        public bool IsOnServer { get; private set; }

        public bool OpenedForEdit { get; private set; }

        public bool OpenedForAdd { get; private set; }

        /// <summary>
        /// Forgets the status, so that it is read from the depot again.
        /// </summary>
        public void Reset()
        {
            IsOnServer = false;
            OpenedForEdit = false;
            OpenedForAdd = false;
        }
    }

    public static partial class hkDataStore
    {
        /// <summary>
        /// Reads the files' status from the depot; with no depot there is none to read.
        /// </summary>
        public static void UpdateFromSourceControl(List<hkRefFile> files)
        {
        }
    }
}
