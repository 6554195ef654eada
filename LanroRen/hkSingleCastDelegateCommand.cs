/*
 * A command assembled from a name, an optional tooltip, an execute callback and an optional
 * enabled callback, all supplied through constructors. Execute calls the callback inside an undo
 * group named after the command when undoable was set, and calls it directly otherwise.
 */
namespace LanroRen
{
    [hkNonUndoableCommand]
    public class hkSingleCastDelegateCommand : hkCommand
    {
        //The idea is that you can specify the name, execute, and isEnabled
        //delegates yourself by constructor
        private string m_name;
        private DoCommandCallback m_callback;
        /// <summary>
        /// Only the (name, callback, bool) constructor sets this. All other constructors leave it
        /// false, so their callbacks run outside any undo group.
        /// </summary>
        private bool m_undoable;
        /// <summary>
        /// A null callback means the command is always enabled.
        /// </summary>
        private IsCommandEnabledCallback m_isCommandEnabledCallback;

        /// <summary>
        /// Set only by the two constructors that take a toolTip; otherwise it stays null.
        /// </summary>
        public string ToolTip { get; private set; }

        #region hkRightClickMenu.ICommand implementation
        public string Name
        {
            get
            {
                return m_name;
            }
        }

        public bool Enabled
        {
            get
            {
                // The enabled callback is called again on every read of this property.
                return (m_isCommandEnabledCallback == null || m_isCommandEnabledCallback());
            }
        }
        #endregion hkRightClickMenu.ICommand implementation

        #region Constructors
        public hkSingleCastDelegateCommand(string name, DoCommandCallback callback)
        {
            m_name = name;
            m_callback = callback;
            m_isCommandEnabledCallback = null;
        }

        public hkSingleCastDelegateCommand(string name, DoCommandCallback callback, bool undoable)
        {
            m_name = name;
            m_callback = callback;
            m_isCommandEnabledCallback = null;
            m_undoable = undoable;
        }

        public hkSingleCastDelegateCommand(string name, DoCommandCallback callback, IsCommandEnabledCallback isEnabledCallback)
        {
            m_name = name;
            m_callback = callback;
            m_isCommandEnabledCallback = isEnabledCallback;
        }

        public hkSingleCastDelegateCommand(string name, string toolTip, DoCommandCallback callback, IsCommandEnabledCallback isEnabledCallback)
        {
            m_name = name;
            ToolTip = toolTip;
            m_callback = callback;
            m_isCommandEnabledCallback = isEnabledCallback;
        }

        public hkSingleCastDelegateCommand(string name, string toolTip, DoCommandCallback callback)
        {
            m_name = name;
            ToolTip = toolTip;
            m_callback = callback;
        }
        #endregion Constructors

        #region ICommand implementation

        public void Execute()
        {
            // With a null callback, Execute does nothing and no undo group is opened.
            if (m_callback != null)
            {
                if (m_undoable)
                {
                    // The group is begun and ended with the same name around the callback.
                    hkUndoSystem.BeginGroup(m_name);
                    m_callback();
                    hkUndoSystem.EndGroup(m_name);
                }
                else
                {
                    m_callback();
                }
            }
        }

        /// <summary>
        /// These delegate types are nested in the class, so callers refer to them as
        /// hkSingleCastDelegateCommand.DoCommandCallback and
        /// hkSingleCastDelegateCommand.IsCommandEnabledCallback.
        /// </summary>
        public delegate void DoCommandCallback();
        public delegate bool IsCommandEnabledCallback();
        #endregion ICommand implementation
    }
}
