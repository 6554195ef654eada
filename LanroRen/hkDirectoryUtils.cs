using System.Collections.Generic;
using System.IO;

namespace LanroRen
{
    public static class hkDirectoryUtils
    {
        /// <summary>
        /// Takes the "." and "folder\.." parts out of a path, so that two paths of one file
        /// compare equal; a relative path stays relative.
        /// </summary>
        public static void CompressPath(ref string path)
        {
            List<string> parts = new List<string>();
            foreach (string part in path.Split(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar))
            {
                if (part == "." && parts.Count > 0)
                {
                    continue;
                }
                if (part == ".." && parts.Count > 0 && parts[parts.Count - 1] != ".." && parts[parts.Count - 1] != string.Empty)
                {
                    parts.RemoveAt(parts.Count - 1);
                    continue;
                }
                parts.Add(part);
            }
            path = string.Join(Path.DirectorySeparatorChar.ToString(), parts.ToArray());
        }
    }
}
