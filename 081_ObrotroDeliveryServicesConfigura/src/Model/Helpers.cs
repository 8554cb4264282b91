/*
 * Does string-level path handling for the provider and looks up a named feature instance. The
 * platform's volume separator marks the drive and its directory separator splits segments, so a
 * path is an optional drive prefix followed by separator-delimited names. SplitPath and
 * RemoveDrivePrefix strip the prefix. GetParentPath and GetChildName split a path into its
 * container and last segment, and MakePath builds child paths.
 */
using System;
using System.Text.RegularExpressions;
using System.IO;
using System.Collections.Generic;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;

namespace Obrotro.DeliveryServices.ConfigurationProvider.Model
{
    public static class Helpers
    {
        /// <summary>
        /// Matches letters, a colon and one trailing backslash, such as 'cfg:\', ignoring case.
        /// </summary>
        private const string DriveRootRegexPattern = @"^[a-z]+:\\$";

        private static readonly string DriveSeparator = new string(Path.VolumeSeparatorChar, 1);
        private static readonly char PathSeparator = Path.DirectorySeparatorChar;
        private static readonly char[] PathSeparators = {PathSeparator};

        private const string FeatureInstanceNameProperty = "Name";

        /// <summary>
        /// Make a path by using the PathSeparator to combine a parent path with child item. Ensures
        /// that provider root format is os safe. e.g in windows C:
        /// </summary>
        public static string MakePath(string parent, string leaf)
        {
            // Separators are trimmed from the leaf so Path.Combine does not treat it as rooted and
            // drop the parent. A leaf ending in the drive separator, such as 'X:', becomes empty,
            // and Path.Combine then returns the parent unchanged.
            leaf = leaf.Trim(PathSeparator);
            if (leaf.EndsWith(DriveSeparator))
            {
                leaf = string.Empty;
            }

            return Path.Combine(parent, leaf);
        }

        public static string GetParentPath(string path, string root)
        {
            // A path not starting with root is rebuilt under root after its drive prefix is
            // removed. For example, root 'X:\' and 'a\b' give 'X:\a\b', whose parent is 'X:\a'.
            if (!string.IsNullOrEmpty(root))
            {
                if (!path.StartsWith(root))
                {
                    var chilePath = RemoveDrivePrefix(path).TrimStart(PathSeparator);
                    path = Path.Combine(root, chilePath);
                }
            }

            var parentPath = Path.GetDirectoryName(path);
            // For the root itself GetDirectoryName gives null, and a result ending in the drive
            // separator, such as 'X:', is also replaced by root.
            if (parentPath == null || parentPath.EndsWith(DriveSeparator))
            {
                parentPath = root;
            }

            return parentPath;
        }

        public static string GetChildName(string path)
        {
            return Path.GetFileName(path);
        }

        public static bool IsValidRoot(string root)
        {
            return Regex.IsMatch(root, DriveRootRegexPattern, RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
        }

        public static bool IsValidDriveNameAndRoot(string driveName, string driveRoot)
        {
            // The root fails when it has no drive separator or starts with one (index -1 or 0).
            // Otherwise the text before the separator must equal driveName ignoring case, so 'Cfg'
            // and 'cfg:\' match.
            var index = driveRoot.IndexOf(DriveSeparator);
            if (index < 1)
            {
                return false;
            }

            var driveRootName = driveRoot.Substring(0, index);

            return (driveName.Equals(driveRootName, StringComparison.OrdinalIgnoreCase));
        }

        public static string NormalizePath(string path)
        {
            return path.Replace('/', PathSeparator);
        }

        public static string[] SplitPath(string path)
        {
            path = RemoveDrivePrefix(path);

            return path.Split(PathSeparators, StringSplitOptions.RemoveEmptyEntries);
        }

        public static string RemoveDrivePrefix(string path)
        {
            // Only a path that splits into exactly two non-empty pieces loses its prefix. 'X:\a'
            // becomes '\a', while 'X:' or a path with two drive separators is returned as is.
            var splited = path.Split(DriveSeparator.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            if (splited.Length == 2) // Remove the Drive Prefix
            {
                return splited[1];
            }
            
            return path;
        }

        /// <summary>
        /// Returns the first instance whose ParentInstance equals Guid.Empty, that is an
        /// IConfigurableFeatureInstance, and whose Name data entry equals featureName ignoring
        /// case. It returns null when instances is null, the name is null or empty, or nothing
        /// matches.
        /// </summary>
        public static IFeatureInstance GetNamedConfigurableFeature(string featureName, IList<IFeatureInstance> instances)
        {
            if (instances != null && !string.IsNullOrEmpty(featureName))
            {
                foreach (var instance in instances)
                {
                    if (Guid.Empty.Equals(instance.ParentInstance) 
                        && instance is IConfigurableFeatureInstance 
                        && instance.Data.ContainsKey(FeatureInstanceNameProperty))
                    {
                        var instanceName = instance.Data[FeatureInstanceNameProperty];
                        if (featureName.Equals(instanceName, StringComparison.OrdinalIgnoreCase))
                        {
                            return instance;
                        }
                    }
                }
            }

            return null;
        }
    }
}
