using System.IO;

namespace ObveRix.Utilities
{
    /// <summary>
    /// String helpers used by the service's replies and logs.
    /// </summary>
    internal static class MyExtensions
    {
        /// <summary>
        /// The first length characters of value, or all of it when it is shorter.
        /// </summary>
        public static string Left(this string value, int length)
        {
            return value.Substring(0, System.Math.Min(value.Length, length));
        }

        /// <summary>
        /// Shortens a path for display: only the last folder and the file name are kept, e.g.
        /// "/opt/app/bin/digiCentral.exe" gives ".../bin/digiCentral.exe" (with the platform's
        /// separator).
        /// </summary>
        public static string ShortenFilenames(this string path)
        {
            if (string.IsNullOrEmpty(path))
                return path;
            string folder = Path.GetFileName(Path.GetDirectoryName(path));
            if (string.IsNullOrEmpty(folder))
                return path;
            return "..." + Path.DirectorySeparatorChar + folder + Path.DirectorySeparatorChar + Path.GetFileName(path);
        }
    }
}
