using System.Collections.Generic;
using System.Windows.Forms;

namespace LanroRen
{
    /// <summary>
    /// A base class for commands acting upon RefFiles.
    /// </summary>
    public abstract class hkFileCommand : hkCommand
    {
        protected List<hkRefFile> m_refFiles;

        #region - ICommand -
        /// <summary>
        ///  Overridden to implement the name of the command.
        /// </summary>
        public abstract string Name
        {
            get;
        }

        /// <summary>
        /// Override to implement the execution of this command.
        /// </summary>
        public abstract void Execute();
        #endregion

        /// <summary>
        /// The constructor for a command acting on a single RefFile.
        /// </summary>
        public hkFileCommand(hkRefFile refFile)
        {
            // The single-file constructor wraps the file in a one-item list, so subclasses always
            // work with a list.
            m_refFiles = new List<hkRefFile>();
            m_refFiles.Add(refFile);
        }

        /// <summary>
        /// The constructor for a command acting on multiple RefFiles.
        /// </summary>
        public hkFileCommand(List<hkRefFile> refFiles)
        {
            // The list is stored by reference and not copied, so later changes by the caller show
            // up here.
            m_refFiles = refFiles;
        }

        public virtual bool Enabled
        {
            get
            {
                // Only a null list disables the command. An empty list still counts as enabled.
                return !(m_refFiles == null);
            }
        }
    }
}
