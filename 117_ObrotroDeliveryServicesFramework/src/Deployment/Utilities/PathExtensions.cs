using System;
using System.IO;
using System.Linq;

namespace Obrotro.DeliveryServices.Framework.Deployment.Utilities
{
    /// <summary>
    /// Checks and clean-ups of file system paths given as strings.
    /// </summary>
    public static class PathExtensions
    {
        /// <summary>
        /// Whether the path is a rooted path on a local drive (not a network share).
        /// </summary>
        public static bool IsFullLocalPath(this string path)
        {
            if (string.IsNullOrEmpty(path) || path.IndexOfAny(Path.GetInvalidPathChars()) != -1 || !Path.IsPathRooted(path))
            {
                return false;
            }

            return !new Uri(Path.GetFullPath(path)).IsUnc;
        }

        /// <summary>
        /// Replaces each character that a file name may not hold with the replacement.
        /// </summary>
        public static string ReplaceIllegalPathCharacters(this string name, string replacement)
        {
            return Path.GetInvalidFileNameChars().Aggregate(name, (current, c) => current.Replace(c.ToString(), replacement));
        }
    }
}
