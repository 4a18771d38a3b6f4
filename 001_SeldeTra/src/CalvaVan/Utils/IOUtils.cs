using System.IO;
using System.Linq;

namespace CalvaVan.Utils
{
    public static class IOUtils
    {
        /// <summary>
        /// Total size in bytes of every file under the directory, subfolders included.
        /// </summary>
        public static long GetDirectorySize(string path)
        {
            return new DirectoryInfo(path).EnumerateFiles("*", SearchOption.AllDirectories).Sum(f => f.Length);
        }
    }
}
