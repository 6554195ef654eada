using System.IO;
using System.IO.Compression;
using System.Threading;

namespace LanroRen
{
    /// <summary>
    /// Saves a file as a zip archive holding that one file (a movie).
    /// </summary>
    public class hkFileCompressor
    {
        private string m_zipFile;
        private string m_file;

        /// <summary>
        /// The constructor, with the zip file to write and the file to put in it.
        /// </summary>
        public hkFileCompressor(string zipFile, string file)
        {
            m_zipFile = zipFile;
            m_file = file;
        }

        /// <summary>
        /// Writes the zip file on a new thread, which it returns. A failure is written to the log.
        /// </summary>
        public Thread CompressThreaded()
        {
            Thread thread = new Thread(Compress);
            thread.Name = "Movie Compression";
            thread.Start();
            return thread;
        }

        private void Compress()
        {
            try
            {
                using (FileStream stream = new FileStream(m_zipFile, FileMode.Create))
                using (ZipArchive archive = new ZipArchive(stream, ZipArchiveMode.Create))
                {
                    archive.CreateEntryFromFile(m_file, Path.GetFileName(m_file));
                }
            }
            catch (IOException e)
            {
                hkDataStore.Log.AddError("Failed to save movie " + m_zipFile + ": " + e.Message);
            }
        }
    }

    /// <summary>
    /// Reads back a file saved by hkFileCompressor.
    /// </summary>
    public class hkFileDecompressor
    {
        private string m_zipFile;
        private string m_outFile;

        /// <summary>
        /// The constructor, with the zip file to read and the file to write.
        /// </summary>
        public hkFileDecompressor(string zipFile, string outFile)
        {
            m_zipFile = zipFile;
            m_outFile = outFile;
        }

        /// <summary>
        /// Writes the first file of the zip file to the out file, replacing it. False when the zip
        /// file can't be read or holds no file.
        /// </summary>
        public bool Decompress()
        {
            try
            {
                using (ZipArchive archive = ZipFile.OpenRead(m_zipFile))
                {
                    if (archive.Entries.Count == 0)
                    {
                        return false;
                    }
                    archive.Entries[0].ExtractToFile(m_outFile, true);
                    return true;
                }
            }
            catch (InvalidDataException)
            {
                return false;
            }
            catch (IOException)
            {
                return false;
            }
        }
    }
}
