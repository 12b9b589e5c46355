/*
 * Replaces every character that Path.GetInvalidFileNameChars lists with replace; for example, a/b
 * with '_' gives a_b.
 */
using System.IO;

namespace ObveRix.Utilities
{
    internal sealed class PathHelper
    {
        public static string RemoveInvalidFileNameChars(string filename, char replace)
        {
            foreach (char item in Path.GetInvalidFileNameChars()) { filename = filename.Replace(item, replace); }
            return filename;
        }
    }
}
