/*
 * Keeps one file path in static state shared by all callers and reports whether it exists.
 */
using System.IO;

namespace eWarehouse.Common
{
    public static class CheckString
    {
        public static string filePath { get; set; }

        public static bool FileExists()
        {
            return File.Exists(filePath);
        }
    }
}
