using System.Windows.Forms;

namespace LanroRen
{
    /// <summary>
    /// A base class for standard commands, ones which can be enqueued for rebuilding on the undo stack.
    /// </summary>
    public abstract class hkRebuildCommand : hkCommand
    {
        /// <summary>
        /// The name of the rebuild command. Derived classes must fill this in.
        /// </summary>
        public abstract string Name
        {
            get;
        }

        /// <summary>
        /// This method is called to execute the command and possibly do enqueue it for rebuild later.
        /// </summary>
        public abstract void Execute();

        /// <summary>
        /// This rebuild command is enabled at this time if its conditions are satisfied.
        /// </summary>
        public virtual bool Enabled
        {
            // By default a rebuild command is always enabled. Subclasses narrow this by checking
            // their own target type.
            get { return true; }
        }

        /// <summary>
        /// Override this to specify whether the command will need a rebuild to be completed.
        /// </summary>
        public virtual bool RequiresRebuild
        {
            // Defaults to true. Commands that finish their own graph fixup override this to return
            // false.
            get { return true; }
        }
    }
}
