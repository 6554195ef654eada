using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SourceControl;

namespace LanroRen
{
    /// <summary>
    /// The source-control system that the file commands go through. Each operation goes to the
    /// depot in the folder named by the setting VersionControl.DepotFolder, with the loaded
    /// project's folder as the workspace; then the files' status is read back from the depot.
    /// What fails is logged, and the operation returns false; with no depot folder set, nothing is
    /// done and the log says so.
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
            return Run(files, (depot, file) => depot.Add(file.LongFilename));
        }

        public bool CheckOutFile(List<hkRefFile> files)
        {
            return Run(files, (depot, file) => depot.Edit(file.LongFilename));
        }

        public bool RevertFile(List<hkRefFile> files)
        {
            return Run(files, (depot, file) => depot.Revert(file.LongFilename, false));
        }

        /// <summary>
        /// Reverts the files checked out whose content is still the revision's; the others stay
        /// checked out.
        /// </summary>
        public bool RevertFileIfUnchanged(List<hkRefFile> files)
        {
            return Run(files, (depot, file) =>
            {
                if (depot.OpenedAs(file.LongFilename) == Opened.Edit && !depot.Revert(file.LongFilename, true))
                {
                    hkDataStore.Log.AddMessage(file.LongFilename + " has changes and stays checked out.");
                }
            });
        }

        public bool SyncFilesToHead(List<hkRefFile> files)
        {
            return Run(files, (depot, file) => depot.Sync(file.LongFilename));
        }

        public bool UndoAddFile(List<hkRefFile> files)
        {
            return Run(files, (depot, file) =>
            {
                if (depot.OpenedAs(file.LongFilename) == Opened.Add)
                {
                    depot.Revert(file.LongFilename, false);
                }
            });
        }

        /// <summary>
        /// Deletes the files from the depot, from disk and from the project.
        /// </summary>
        public bool DeleteFromDepot(List<hkRefFile> files)
        {
            return Run(files, (depot, file) =>
            {
                depot.Delete(file.LongFilename);
                hkDataStore.DeleteFile(file);
            });
        }

        /// <summary>
        /// Submits the files checked out or added among files, with the description.
        /// </summary>
        public bool Submit(List<hkRefFile> files, string description)
        {
            Depot depot = OpenDepot();
            if (depot == null)
            {
                return false;
            }
            bool done = Try(() => depot.Submit(files.Select(file => file.LongFilename), description));
            Update(depot, files);
            return done;
        }

        /// <summary>
        /// Renames the file on disk and in the depot; where the depot can't, on disk alone.
        /// </summary>
        public void RenameFile(hkRefFile file, string newFilename)
        {
            Depot depot = OpenDepot();
            if (depot == null || !Try(() => depot.Move(file.LongFilename, newFilename)))
            {
                File.Move(file.LongFilename, newFilename);
            }
            else
            {
                Try(() => SetStatus(depot, file, newFilename));
            }
        }

        /// <summary>
        /// Reads the files' status from the depot.
        /// </summary>
        internal void Update(List<hkRefFile> files)
        {
            Depot depot = OpenDepot();
            if (depot != null)
            {
                Update(depot, files);
            }
        }

        private static bool Run(List<hkRefFile> files, Action<Depot, hkRefFile> operation)
        {
            Depot depot = OpenDepot();
            if (depot == null)
            {
                return false;
            }
            bool done = true;
            foreach (hkRefFile file in files)
            {
                done &= Try(() => operation(depot, file));
            }
            Update(depot, files);
            return done;
        }

        private static void Update(Depot depot, List<hkRefFile> files)
        {
            foreach (hkRefFile file in files)
            {
                Try(() => SetStatus(depot, file, file.LongFilename));
            }
        }

        private static void SetStatus(Depot depot, hkRefFile file, string filename)
        {
            Opened opened = depot.OpenedAs(filename);
            file.SourceControlData.IsOnServer = depot.IsOnServer(filename);
            file.SourceControlData.OpenedForAdd = opened == Opened.Add;
            file.SourceControlData.OpenedForEdit = opened == Opened.Edit;
        }

        // The depot named by the setting, with the project's folder as the workspace; null, logged,
        // when none is set or it can't be opened.
        private static Depot OpenDepot()
        {
            string folder = (string)hkDataStore.Config.GetValue("VersionControl.DepotFolder");
            if (string.IsNullOrEmpty(folder))
            {
                hkDataStore.Log.AddError("No source-control depot is set: name its folder in the options (VersionControl, Depot Folder).");
                return null;
            }
            Depot depot = null;
            Try(() => depot = new Depot(folder, Path.GetDirectoryName(hkDataStore.AssetLocationInfo.ProjectPath)));
            return depot;
        }

        // Runs the action; false, with the reason logged, when the depot or the disk refused it.
        private static bool Try(Action action)
        {
            try
            {
                action();
                return true;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is InvalidOperationException || e is ArgumentException)
            {
                hkDataStore.Log.AddError(e.Message);
                return false;
            }
        }
    }

    /// <summary>
    /// What the source-control system knows of a file, as the depot last said.
    /// </summary>
    public class hkSourceControlData
    {
        public bool IsOnServer { get; internal set; }

        public bool OpenedForEdit { get; internal set; }

        public bool OpenedForAdd { get; internal set; }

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
        /// Reads the files' status from the depot when version control is on.
        /// </summary>
        public static void UpdateFromSourceControl(List<hkRefFile> files)
        {
            if ((bool)Config.GetValue("VersionControl.EnableVersionControl"))
            {
                hkSourceControlSystem.GetSourceControlSystem().Update(files);
            }
        }
    }
}
