using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Obrotro.DeliveryServices.Framework.Utilities;

namespace Obrotro.DeliveryServices.InstallController.Utilities
{
    /// <summary>
    /// Local group membership and file access rules as a backup keeps them.
    /// </summary>
    internal static class AccountUtils
    {
        /// <summary>
        /// The members ("domain\account") of the local group; none when the group does not exist.
        /// The full name is the group's name qualified by this machine's name.
        /// </summary>
        public static List<string> GetAccountsForGroup(string groupName, out string fullName)
        {
            fullName = string.Format(@"{0}\{1}", Environment.MachineName, groupName);
            return LocalGroupManager.GetMembers(groupName).ToList();
        }

        /// <summary>
        /// Gives the destination file the access rules of the source file.
        /// </summary>
        public static void CopyFilePermissions(FileInfo source, FileInfo destination)
        {
            destination.SetAccessControl(source.GetAccessControl());
        }
    }
}
