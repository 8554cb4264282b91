namespace com.obrotro.wing.util
{
    /// <summary>
    /// A folder path made of backslash separated parts. The path is held in its
    /// normalized form, which starts and ends with a separator.
    /// </summary>
    public sealed class FolderPath
    {
        private const char FolderSeparatorChar = '\\';

        /// <summary>
        /// The separator is also kept as a string for LastIndexOf and concatenation.
        /// </summary>
        private static readonly string FolderSeparator = new string(FolderSeparatorChar, 1);

        private readonly string name;
        private readonly string parentPath;
        private readonly string stringRepresentation;

        public FolderPath(string path)
        {
            // After normalizing, the path always starts and ends with a backslash.
            string normalized = normalize(path);
            if (normalized.Length > 1)
            {
                // Searches from before the trailing separator, for example "\a\b\" finds the
                // backslash at index 2, giving parent "\a\" and name "b".
                int separatorIdx = normalized.LastIndexOf(FolderSeparator, normalized.Length - 2);
                parentPath = normalized.Substring(0, separatorIdx + 1);
                name = normalized.Substring(ParentPath.Length, normalized.Length - ParentPath.Length - 1);
            }
            else
            {
                // The root "\" has no name and no parent.
                name = "";
                parentPath = "";
            }
            // Rebuilt from the parts, so the result equals the normalized path.
            stringRepresentation = ParentPath + Name + FolderSeparator;
        }

        /// <summary>
        /// Returns the parent folder, or null if this is the root folder.
        /// </summary>
        public FolderPath getParent()
        {
            // Only the root has an empty parent path, so walking getParent always ends at the root
            // and then null.
            if (ParentPath.Length != 0)
            {
                return new FolderPath(ParentPath);
            }
            return null;
        }

        public string ParentPath
        {
            get { return parentPath; }
        }

        public string Name
        {
            get { return name; }
        }

        public override string ToString()
        {
            return stringRepresentation;
        }

        /// <summary>
        /// Makes sure the path starts and ends with a separator.
        /// An empty path becomes the root folder.
        /// </summary>
        public static string normalize(string inPath)
        {
            if (string.IsNullOrEmpty(inPath))
            {
                return FolderSeparator;
            }
            string result = inPath;
            if (result[0] != FolderSeparatorChar)
            {
                result = FolderSeparator + result;
            }
            if (result[result.Length - 1] != FolderSeparatorChar)
            {
                result += FolderSeparator;
            }
            return result;
        }
    }
}
