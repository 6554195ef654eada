namespace LanroRen
{
    /// <summary>
    /// A menu entry that opens a sub-menu of other commands (hkCommand or hkCommandMenuItem
    /// objects, "-" commands becoming separators). Choosing the entry itself does nothing.
    /// </summary>
    public class hkFlyoutCommand : hkCommand
    {
        private string m_name;
        private string m_toolTip;
        private object[] m_childCommands;
        private bool m_enabled;

        public hkFlyoutCommand(string name, string toolTip, object[] childCommands, bool enabled)
        {
            m_name = name;
            m_toolTip = toolTip;
            m_childCommands = childCommands;
            m_enabled = enabled;
        }

        /// <summary>
        /// The commands of the sub-menu, in menu order.
        /// </summary>
        public object[] ChildCommands
        {
            get { return m_childCommands; }
        }

        /// <summary>
        /// Read by hkMenuFactoryUtils.GetToolTipTextFromCommand.
        /// </summary>
        public string ToolTip
        {
            get { return m_toolTip; }
        }

        public bool Enabled
        {
            get { return m_enabled; }
        }

        public string Name
        {
            get { return m_name; }
        }

        public void Execute()
        {
            // The sub-menu holds the commands; the entry opening it has nothing to run.
        }
    }
}
