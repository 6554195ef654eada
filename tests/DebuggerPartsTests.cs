using System;
using System.IO;
using CustomControls;
using Xunit;

namespace LanroRen.Tests
{
    /// <summary>
    /// The debugger's pieces that run without the game client: zip movies and the spinner.
    /// </summary>
    public class DebuggerPartsTests : IDisposable
    {
        private readonly string m_dir = Path.Combine(Path.GetTempPath(), "movies-" + Guid.NewGuid());

        public DebuggerPartsTests()
        {
            Directory.CreateDirectory(m_dir);
        }

        public void Dispose()
        {
            Directory.Delete(m_dir, true);
        }

        [Fact]
        public void MovieSavedAsZipLoadsBackIntoTheCacheFile()
        {
            string cache = Path.Combine(m_dir, "cache.hkm");
            string zip = Path.Combine(m_dir, "movie.zip");
            string loaded = Path.Combine(m_dir, "loaded.hkm");
            byte[] movie = { 3, 0, 0, 0, 1, 2, 3, 250, 251, 252 };
            File.WriteAllBytes(cache, movie);
            File.WriteAllBytes(loaded, new byte[] { 9, 9, 9, 9, 9, 9, 9, 9, 9, 9, 9, 9, 9, 9, 9, 9 });

            new hkFileCompressor(zip, cache).CompressThreaded().Join();

            Assert.True(new hkFileDecompressor(zip, loaded).Decompress());
            Assert.Equal(movie, File.ReadAllBytes(loaded));
        }

        [Fact]
        public void FileThatIsNotAZipIsNotLoaded()
        {
            string notZip = Path.Combine(m_dir, "movie.zip");
            File.WriteAllBytes(notZip, new byte[] { 3, 0, 0, 0, 1, 2 });
            Assert.False(new hkFileDecompressor(notZip, Path.Combine(m_dir, "loaded.hkm")).Decompress());
        }

        [Theory]
        [InlineData(2.5, 2.5)]
        [InlineData(100, 50)]
        [InlineData(0, 0.01)]
        public void SpinnerValueStaysWithinItsRange(double set, double expected)
        {
            using (hkSpinnerControl spinner = new hkSpinnerControl())
            {
                spinner.Minimum = 0.01m;
                spinner.Maximum = 50;
                spinner.Value = (decimal)set;
                Assert.Equal((decimal)expected, spinner.Value);
            }
        }
    }
}
