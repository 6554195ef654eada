using System.Windows.Forms;

namespace LanroRen
{
    /// <summary>
    /// The hkRenameFileCommand handles the renaming of RefFiles on disk.
    /// </summary>
    public class hkRenameFileCommand : hkFileCommand
    {
        /// <summary>
        /// The name for the new file.
        /// </summary>
        public string NewFileName = "";

        /// <summary>
        /// The constructor.
        /// </summary>
        public hkRenameFileCommand(hkRefFile refFile, string newFileName)
            : base(refFile)
        {
            // The new name is stored as given and used later as both the move target and the
            // file's LongFilename.
            NewFileName = newFileName;
        }

        public override bool Enabled
        {
            // Rename applies to exactly one file. A multi-file list disables it.
            get { return (m_refFiles != null && m_refFiles.Count == 1); }
        }

        #region - hkRenameFileCommand -
        /// <summary>
        /// The name of the command.
        /// </summary>
        public override string Name
        {
            get { return "Rename File"; }
        }

        /// <summary>
        /// Records whether the command succeeded.
        /// </summary>
        public bool OperationSuccessful { get; protected set; }

        /// <summary>
        /// Execute the command.
        /// </summary>
        public override void Execute()
        {
            hkRefFile refFile = m_refFiles[0];
            if (refFile != null)
            {
                string oldFilename = refFile.LongFilename;
                // A file that was never written to disk is renamed only in memory. There is no
                // disk or source-control step, and the operation always reports success.
                if (!System.IO.File.Exists(oldFilename))
                {
                    // change filenames
                    refFile.LongFilename = NewFileName;
                    refFile.UseFilenameForNamespace();
                    OperationSuccessful = true;
                    return;
                }
                // The file must be made writable first. If that fails, nothing on disk or in
                // memory is renamed.
                OperationSuccessful = hkDataStore.MaybeChangeToReadWrite(oldFilename);
                if (OperationSuccessful)
                {
                    // Casts the config value straight to bool, so the key must exist and hold a
                    // bool.
                    bool usingVersionControl = (bool)hkDataStore.Config.GetValue("VersionControl.EnableVersionControl");
                    if (usingVersionControl)
                    {
                        // use source control operation to work with source control system
                        // this operation will also handle the hkDataStore.ChangeToReadWrite() operation.
                        hkSourceControlSystem.GetSourceControlSystem().RenameFile(refFile, NewFileName);
                    }
                    else
                    {
                        System.IO.File.Move(oldFilename, NewFileName);
                    }
                    // change filenames
                    refFile.LongFilename = NewFileName;
                    refFile.UseFilenameForNamespace();
                }
            }
        }
        #endregion        
    }
}
