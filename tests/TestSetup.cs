using System;
using System.IO;
using Xunit;

// The tests share static state (data store, message pump, render-state stack) and WinForms, which
// is not safe on several threads at once under Mono: run them one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LanroRen.Tests
{
    /// <summary>
    /// The settings files of a test, in a folder of their own that is removed afterwards, read-only
    /// files included.
    /// </summary>
    public abstract class SettingsFiles : IDisposable
    {
        protected readonly string m_dir = Path.Combine(Path.GetTempPath(), "tests-" + Guid.NewGuid().ToString("N"));
        protected string UserFile { get { return Path.Combine(m_dir, "user.xml"); } }
        protected string MachineFile { get { return Path.Combine(m_dir, "machine.xml"); } }

        public virtual void Dispose()
        {
            if (!Directory.Exists(m_dir))
                return;
            foreach (string file in Directory.GetFiles(m_dir, "*", SearchOption.AllDirectories))
                File.SetAttributes(file, FileAttributes.Normal);
            Directory.Delete(m_dir, true);
        }
    }

    /// <summary>
    /// Settings files the data store uses while the test runs; afterwards the project is closed and
    /// the data store's own settings are put back.
    /// </summary>
    public abstract class DataStoreSettings : SettingsFiles
    {
        private readonly hkDataStoreConfig m_savedConfig = hkDataStore.Config;

        protected DataStoreSettings()
        {
            hkDataStore.Config = new hkDataStoreConfig(UserFile, MachineFile);
        }

        public override void Dispose()
        {
            hkDataStore.CloseProject();
            hkDataStore.Config = m_savedConfig;
            base.Dispose();
        }
    }
}
