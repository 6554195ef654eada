using System.Collections.Generic;
using System.Threading;

namespace LanroRen
{
    /// <summary>
    /// What a crash report names beside the crash: the threads the tool keeps running.
    /// </summary>
    public static class hkCrashReporter
    {
        /// <summary>
        /// The long-running threads, added by those who start them.
        /// </summary>
        public static List<Thread> m_runningThreads = new List<Thread>();
    }
}
