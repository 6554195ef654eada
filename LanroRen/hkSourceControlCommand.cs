using System.Collections.Generic;
using System.Windows.Forms;

namespace LanroRen
{
    /// <summary>
    /// A base class for commands acting upon RefFiles and involving source control.
    /// </summary>
    public abstract class hkSourceControlCommand : hkCommand
    {
        protected List<hkRefFile> m_refFiles;

        #region - ICommand -
        /// <summary>
        ///  Overridden to implement the name of the command.
        /// </summary>
        public abstract string Name{get;}

        /// <summary>
        /// Override to implement the execution of this command.
        /// </summary>
        public abstract void Execute();
        #endregion

        /// <summary>
        /// The constructor for a command acting on multiple RefFiles.
        /// </summary>
        protected hkSourceControlCommand(List<hkRefFile> refFiles)
        {
            // The list is stored by reference. Subclass Enabled checks loop over it without a null
            // check.
            m_refFiles = refFiles;
        }
        /// <summary>
        /// The constructor for a command acting on a single RefFile.
        /// </summary>
        protected hkSourceControlCommand(hkRefFile refFile)
        {
            m_refFiles = new List<hkRefFile>();
            // A single file is wrapped in a one-item list.
            m_refFiles.Add( refFile );
        }

        public virtual bool Enabled
        {
            // Always enabled by default. Subclasses narrow this based on each file's
            // source-control state.
            get { return true; }
        }

        /// <summary>
        /// Records whether the command succeeded.
        /// </summary>
        public bool OperationSuccessful { get; protected set; }
    }
}
