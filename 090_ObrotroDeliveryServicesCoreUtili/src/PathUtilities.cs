namespace Obrotro.DeliveryServices.CoreUtilities
{
    /// <summary>
    /// Checks names that become part of a file or folder path.
    /// </summary>
    public static class PathUtilities
    {
        private const string InvalidNameCharacters = "<>:\"/\\|?*";

        /// <summary>
        /// False for an empty or blank name, one with a character that Windows paths refuse, or one
        /// that ends in a dot or a space.
        /// </summary>
        public static bool IsPathNameValid(string name)
        {
            if (string.IsNullOrEmpty(name) || name.Trim().Length == 0)
                return false;

            foreach (var c in name)
            {
                if (c < ' ' || InvalidNameCharacters.IndexOf(c) >= 0)
                    return false;
            }

            return !name.EndsWith(".") && !name.EndsWith(" ");
        }
    }
}
