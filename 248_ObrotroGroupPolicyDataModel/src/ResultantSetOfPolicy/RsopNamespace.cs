namespace Obrotro.GroupPolicy.DataModel.ResultantSetOfPolicy
{
    using System;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Provides some small namespace parsing utilities.
    /// </summary>
    [SuppressMessage("Microsoft.Globalization", "CA1307:SpecifyStringComparison", MessageId = "System.String.EndsWith(System.String)")]
    public static class RsopNamespace
    {
        /// <summary>
        /// Changes the server the namespace is pointed at.
        /// </summary>
        /// <param name="nameSpace">Namespace to change.</param>
        /// <param name="newServerName">DNS, NETBIOS or IP address of the target server.</param>
        /// <returns>New name space.</returns>
        [SuppressMessage("Microsoft.Naming", "CA1702:CompoundWordsShouldBeCasedCorrectly", MessageId = "nameSpace")]
        public static string ChangeServer(string nameSpace, string newServerName)
        {
            // Only UNC-style namespaces are accepted; anything else throws ArgumentException.
            if (!nameSpace.StartsWith(@"\\", StringComparison.Ordinal))
            {
                throw new ArgumentException("nameSpace must start with \\\\", nameSpace);
            }
            
            // The server name ends at the first backslash after the leading two; with none, the
            // whole remainder is the server and the tail is empty.
            var serverNameEndIndex = nameSpace.IndexOf('\\', 2);
            
            if (serverNameEndIndex == -1)
            {
                serverNameEndIndex = nameSpace.Length;
            }
            
            var serverNameRemainder = nameSpace.Substring(serverNameEndIndex);
            
            // A separator is inserted only when neither side supplies one, e.g. \\old\root with
            // "new" gives \\new\root.
            return @"\\" + newServerName + (serverNameRemainder.StartsWith(@"\", StringComparison.Ordinal) || newServerName.EndsWith(@"\", StringComparison.Ordinal) ? string.Empty : @"\") + serverNameRemainder;
        }
        
        /// <summary>
        /// Correctly appends the namespace to the new item
        /// </summary>
        /// <param name="nameSpace">Namespace to append to.</param>
        /// <param name="suffix">Data to append onto nameSpace.</param>
        /// <returns>New name space.</returns>
        [SuppressMessage("Microsoft.Naming", "CA1702:CompoundWordsShouldBeCasedCorrectly", MessageId = "nameSpace")]
        public static string Append(string nameSpace, string suffix)
        {
            // Joins with exactly one inserted backslash when neither side has one, e.g. "a" and
            // "b" give "a\b"; it does not collapse doubled separators already present.
            return nameSpace + (suffix.StartsWith(@"\", StringComparison.Ordinal) || nameSpace.EndsWith(@"\", StringComparison.Ordinal) ? string.Empty : @"\") + suffix;
        }
    }
}
