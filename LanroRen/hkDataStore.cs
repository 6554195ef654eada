using System;

namespace LanroRen
{
    /// <summary>
    /// The data store of the tool. This part holds the settings, the log and the options dialog.
    /// </summary>
    public static partial class hkDataStore
    {
        private static hkDataStoreConfig m_config;
        private static hkLog m_log;

        /// <summary>
        /// The settings of the tool, read from the user's and the machine's settings files on first
        /// use. Setting it (tests do) registers the data store's own keys in the new config.
        /// </summary>
        public static hkDataStoreConfig Config
        {
            get { return m_config ?? (Config = new hkDataStoreConfig()); }
            internal set
            {
                // Keys read by the menus, commands and debugger options without registering them.
                value.SetAttributes("General.UserGuideLanguage", new Attribute[] {
                    new hkExposeToUserAttrib("User Guide Language"),
                    new hkDescriptionAttrib("The language of the user guide opened from a context menu."),
                    new hkDefaultAttrib("English"),
                    new hkEnumAttrib(new string[] { "English", "Japanese" }) });
                value.SetAttributes("VersionControl.EnableVersionControl", new Attribute[] {
                    new hkExposeToUserAttrib("Enable Version Control"),
                    new hkDescriptionAttrib("Adds the source control commands to the context menus of files and folders."),
                    new hkDefaultAttrib(false) });
                value.SetAttributes("VersionControl.DepotFolder", new Attribute[] {
                    new hkExposeToUserAttrib("Depot Folder"),
                    new hkDescriptionAttrib("The folder of the source-control depot, which holds the files' submitted revisions and which files are checked out or added."),
                    new hkDefaultAttrib("") });
                value.SetAttributes("General.ReverseZoomDirection", new Attribute[] {
                    new hkExposeToUserAttrib("Reverse Zoom Direction"),
                    new hkDescriptionAttrib("Reverses the direction in which the mouse wheel zooms the viewport camera."),
                    new hkDefaultAttrib(false) });
                m_config = value;
            }
        }

        /// <summary>
        /// The log of the tool.
        /// </summary>
        public static hkLog Log
        {
            get { return System.Threading.LazyInitializer.EnsureInitialized(ref m_log); }
        }

        /// <summary>
        /// Sets up and ends the engine's per-thread state for a thread that uses the data store
        /// besides the main one. Only the engine has such state: here there is nothing to do.
        /// </summary>
        public static void InitThreadForBaseSystem(string threadName)
        {
        }

        public static void QuitThreadForBaseSystem()
        {
        }

        /// <summary>
        /// Shows the options dialog, on the page of the given key's category if there is one.
        /// </summary>
        public static void DoConfigForm(string key)
        {
            using (hkOptionsForm form = new hkOptionsForm(Config, key))
            {
                form.ShowDialog();
            }
        }
    }
}
