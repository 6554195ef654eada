/*
 * Empties the stored recent-projects list by writing a new empty list back to the data store. It
 * is enabled only while that list has entries, and it is marked as not undoable.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace LanroRen
{
    [hkToolTip("Clears the recently opened projects list.")]
    [hkNonUndoableCommand]
    public class hkClearRecentProjectsCommand : hkCommand
    {
        public bool Enabled
        {
            get
            {
                List<string> recentProjects = hkDataStore.GetRecentProjects();
                return recentProjects.Count > 0;
            }
        }

        public string Name
        {
            get { return "Clear Recent Projects List"; }
        }

        public void Execute()
        {
            List<string> recentProjects = new List<string>();
            hkDataStore.SetRecentProjects(recentProjects);
        }
    }
}
