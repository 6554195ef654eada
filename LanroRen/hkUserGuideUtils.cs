using System.Diagnostics;
using System.IO;

namespace LanroRen
{
    /// <summary>
    /// The user guide: a page per topic under UserGuide/language/ beside the program, opened in
    /// the system's viewer. No guide ships with the tool, so a page that isn't there is named in
    /// the log instead.
    /// </summary>
    public static class hkUserGuideUtils
    {
        /// <summary>
        /// The menu text for the guide in the language.
        /// </summary>
        public static string GetHelpTopicName(string language)
        {
            return "User Guide (" + language + ")";
        }

        /// <summary>
        /// Opens the guide's page on the object's type (a node's class, a dialog's form); the
        /// guide's first page for null.
        /// </summary>
        public static void DisplayUserGuideForObject(object forHelp, string language)
        {
            string topic = forHelp == null ? "index" : forHelp.GetType().Name;
            string page = Path.Combine(Path.Combine(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "UserGuide"), language), topic + ".html");
            if (File.Exists(page))
            {
                Process.Start(page);
            }
            else
            {
                hkDataStore.Log.AddWarning("No user guide is installed: " + page + " was asked for.");
            }
        }
    }
}
