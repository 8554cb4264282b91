// --------------------------------------------------------------------------------------------------------------------
// <summary>
//   Defines the LocalGroupManager type.
// </summary>
// --------------------------------------------------------------------------------------------------------------------

namespace Obrotro.DeliveryServices.Framework.Utilities
{
    using System;
    using System.Collections.Generic;
    using System.DirectoryServices.AccountManagement;
    using System.Diagnostics;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Security.Principal;

    /// <summary>
    /// The local group manager.
    /// </summary>
    public static class LocalGroupManager
    {
        #region Constants and Fields

        /// <summary>
        /// The ne r_ success.
        /// </summary>
        public const int NERR_Success = 0; // Success

        /// <summary>
        /// The ne r_ group not found.
        /// </summary>
        public const int NERR_GroupNotFound = 2220; // Group not found

        /// <summary>
        /// The erro r_ access denied.
        /// </summary>
        public const int ERROR_ACCESS_DENIED = 5;

        /// <summary>
        /// The ne r_ invalid computer.
        /// </summary>
        public const int NERR_InvalidComputer = 2351;

        /// <summary>
        /// The ne r_ not primary.
        /// </summary>
        public const int NERR_NotPrimary = 2226; // Operation is allowed only on the primary domain controller of the domain.

        /// <summary>
        /// The error n o_ suc h_ alias.
        /// </summary>
        public const int ERROR_NO_SUCH_ALIAS = 1376;

        /// <summary>
        /// The erro r_ membe r_ no t_ i n_ alias.
        /// </summary>
        public const int ERROR_MEMBER_NOT_IN_ALIAS = 1377;

        /// <summary>
        /// The erro r_ memb e r_ i n_ alias.
        /// </summary>
        public const int ERROR_MEMBER_IN_ALIAS = 1378;

        /// <summary>
        /// The erro r_ alia s_ exists.
        /// </summary>
        public const int ERROR_ALIAS_EXISTS = 1379;

        /// <summary>
        /// The erro r_ n o_ suc h_ member.
        /// </summary>
        public const int ERROR_NO_SUCH_MEMBER = 1387;

        /// <summary>
        /// The erro r_ inval i d_ member.
        /// </summary>
        public const int ERROR_INVALID_MEMBER = 1388;

        #endregion

        #region Public Methods

        /// <summary>
        /// The net local group add.
        /// </summary>
        /// <param name="servername">
        /// The servername.
        /// </param>
        /// <param name="level">
        /// The level.
        /// </param>
        /// <param name="buf">
        /// The buf.
        /// </param>
        /// <param name="param_err">
        /// The param_err.
        /// </param>
        /// <returns>
        /// The NetLocalGroupAdd result
        /// </returns>
        [DllImport("NetAPI32.dll", CharSet = CharSet.Unicode)]
        public static extern int NetLocalGroupAdd(
            [MarshalAs(UnmanagedType.LPWStr)] string servername, int level, ref LOCALGROUP_INFO_1 buf, out uint param_err);

        [DllImport("NetAPI32.dll", CharSet = CharSet.Unicode)]
        public static extern int NetLocalGroupDel([MarshalAs(UnmanagedType.LPWStr)] string servername, [MarshalAs(UnmanagedType.LPWStr)] string groupname);

        [DllImport("NetAPI32.dll", CharSet = CharSet.Unicode)]
        public static extern int NetLocalGroupAddMembers(
            [MarshalAs(UnmanagedType.LPWStr)] string servername,
            [MarshalAs(UnmanagedType.LPWStr)] string groupname, 
            int level,
            ref LOCALGROUP_MEMBERS_INFO_3 buf, 
            int totalentries);

        [DllImport("NetAPI32.dll", CharSet = CharSet.Unicode)]
        public static extern int NetLocalGroupDelMembers(
            [MarshalAs(UnmanagedType.LPWStr)] string servername,
            [MarshalAs(UnmanagedType.LPWStr)] string groupname, 
            int level,
            ref LOCALGROUP_MEMBERS_INFO_3 buf, 
            int totalentries);

        [DllImport("NetAPI32.dll", CharSet = CharSet.Unicode)]
        public static extern int NetLocalGroupGetMembers(
            [MarshalAs(UnmanagedType.LPWStr)] string servername,
            [MarshalAs(UnmanagedType.LPWStr)] string localgroupname,
            int level,
            out IntPtr bufptr,
            int prefmaxlen,
            out int entriesread,
            out int totalentries,
            ref int resume_handle);

        [DllImport("NetAPI32.dll", SetLastError = true)]
        public static extern int NetApiBufferFree(IntPtr Buffer);

        /// <summary>
        /// The get local group members.
        /// </summary>
        /// <param name="groupName">
        /// The group name.
        /// </param>
        /// <returns>
        /// The domain and user names of the group's members.
        /// </returns>
        public static IList<string> GetMembers(string groupName)
        {
            // Every failure path returns this empty list and never null. A missing group and a
            // group with no members look the same to the caller.
            var groupMembers = new List<string>();

            // Obtain the group's members.
            IntPtr bufPtr = IntPtr.Zero;
            try
            {
                int entriesRead, totalEntries;
                var resumeHandle = 0;
                var ret = NetLocalGroupGetMembers(null, groupName, 3, out bufPtr, -1, out entriesRead, out totalEntries, ref resumeHandle);
                if (ret != NERR_Success)
                {
                    Trace.WriteLine(
                        string.Format("[GetLocalGroupMembers] NetLocalGroupGetMembers returned: {0}", ret));
                    return groupMembers;
                }

                if (entriesRead > 0)
                {
                    var relativeMembers = new LOCALGROUP_MEMBERS_INFO_3[entriesRead];
                    var currentBufPtr = bufPtr;
                    for (var index = 0; index < entriesRead; index++)
                    {
                        relativeMembers[index] =
                            (LOCALGROUP_MEMBERS_INFO_3)
                            Marshal.PtrToStructure(currentBufPtr, typeof(LOCALGROUP_MEMBERS_INFO_3));
                        // Entries are laid out one after another in the buffer, so the pointer
                        // moves on by the size of one struct. Each struct holds only one string
                        // pointer.
                        currentBufPtr = currentBufPtr + Marshal.SizeOf(typeof(LOCALGROUP_MEMBERS_INFO_3));
                        groupMembers.Add(relativeMembers[index].DomainAndUser);
                    }
                }

                return groupMembers;
            }
            finally
            {
                // The buffer is allocated by NetAPI and must be freed with NetApiBufferFree,
                // including on the early-return path.
                if (bufPtr != IntPtr.Zero)
                {
                    NetApiBufferFree(bufPtr);
                }
            }
        }

        /// <summary>
        /// Public method to check for membership of a user in a group.
        /// </summary>
        /// <param name="account">User name.</param>
        /// <param name="groupName">Group name.</param>
        /// <returns>True if the specified account is a member of the named local group, false if not.</returns>
        public static bool IsMemberOfLocalGroup(string account, string groupName)
        {
            if (string.IsNullOrEmpty(account))
            {
                // An empty account also throws ArgumentNullException, not ArgumentException.
                throw new ArgumentNullException("account");
            }

            // Convert the requested AccountName to a sid.
            IdentityReference sid = new NTAccount(account).Translate(typeof(SecurityIdentifier));
            
            Trace.WriteLine(string.Format("[IsMemberOfLocalGroup] Searching Group: {0} for member: {1} [{2}]", groupName, account, sid));

            var members = GetMembers(groupName);

            if (members == null)
            {
                return false;
            }

            // Accounts are compared by SID, not by name, so different spellings of the same
            // account still match.
            return members.Any(member => new NTAccount(member).Translate(typeof(SecurityIdentifier)) == sid);
        }

        /// <summary>
        /// Creates the group in the local machine, with the given name and description,
        /// optionally suppressing any error arising from the group already existing.
        /// </summary>
        /// <param name="groupName">Name of the group to create.</param>
        /// <param name="description">Description to provide the group.</param>
        /// <param name="ignoreAlreadyExists">True to consider it a success if the group already exists in the local machine.</param>
        /// <returns>True on success or if the request was ignored.</returns>
        public static bool CreateGroup(string groupName, string description, bool ignoreAlreadyExists)
        {
            if (string.IsNullOrEmpty(groupName))
            {
                throw new ArgumentNullException("groupName");
            }

            description = description ?? string.Empty;

            LOCALGROUP_INFO_1 lgroupInfo1 = new LOCALGROUP_INFO_1();
            lgroupInfo1.Name = groupName;
            lgroupInfo1.Comment = description;
            uint errParm;

            // A null server name means the local machine. Level 1 matches the name plus comment
            // layout of LOCALGROUP_INFO_1.
            int res = NetLocalGroupAdd(null, 1, ref lgroupInfo1, out errParm);
            Trace.WriteLine(string.Format("[CreateGroup] NetLocalGroupAdd returned: {0}", res));
            // ERROR_ALIAS_EXISTS is what NetLocalGroupAdd returns for a local group that already
            // exists. Any other non-zero code gives false, and the code is only written to the
            // trace.
            return res == NERR_Success || (ignoreAlreadyExists && res == ERROR_ALIAS_EXISTS);
        }

        /// <summary>
        /// Deletes the group in the local machine from the given name, optionally suppressing
        /// any error arising from the group not existing.
        /// </summary>
        /// <param name="groupName">Name of the group to delete.</param>
        /// <param name="ignoreNotExists">True to consider it a success if the group does not exist in the local machine.</param>
        /// <returns>True on success or if the request was ignored.</returns>
        public static bool DeleteGroup(string groupName, bool ignoreNotExists)
        {
            if (string.IsNullOrEmpty(groupName))
            {
                throw new ArgumentNullException("groupName");
            }

            int res = NetLocalGroupDel(null, groupName);
            Trace.WriteLine(string.Format("[DeleteGroup] NetLocalGroupDel returned: {0}", res));
            // Only ERROR_NO_SUCH_ALIAS is ignored. NERR_GroupNotFound is also defined, but that
            // code returns false.
            return res == NERR_Success || (ignoreNotExists && res == ERROR_NO_SUCH_ALIAS);
        }

        /// <summary>
        /// Adds a member to a local group, optionally ignoring the error if the
        /// member is already in the group.
        /// </summary>
        /// <param name="account">Account name to add.</param>
        /// <param name="groupName">Name of the group to add it to.</param>
        /// <param name="ignoreAlreadyPresent">If the account is already a group member, do not return false or throw an exception.</param>
        /// <returns>True on success or if an error was ignored, false otherwise.</returns>
        public static bool AddMember(string account, string groupName, bool ignoreAlreadyPresent)
        {
            if (string.IsNullOrEmpty(account))
            {
                throw new ArgumentNullException("account");
            }

            if (string.IsNullOrEmpty(groupName))
            {
                throw new ArgumentNullException("groupName");
            }

            LOCALGROUP_MEMBERS_INFO_3 member = new LOCALGROUP_MEMBERS_INFO_3();
            member.DomainAndUser = account;
            int res = NetLocalGroupAddMembers(null, groupName, 3, ref member, 1);
            Trace.WriteLine(string.Format("[AddMember] NetLocalGroupAddMembers returned: {0}", res));
            return res == NERR_Success || (ignoreAlreadyPresent && res == ERROR_MEMBER_IN_ALIAS);
        }

        /// <summary>
        /// Removes a member from a local group, optionally ignoring the error if the
        /// member is not already in the group.
        /// </summary>
        /// <param name="account">Account name to remove.</param>
        /// <param name="groupName">Name of the group to remove it from.</param>
        /// <param name="ignoreNotPresent">If the account is not a group member, do not return false or throw an exception.</param>
        /// <returns>True on success or if an error was ignored, false otherwise.</returns>
        public static bool RemoveMember(string account, string groupName, bool ignoreNotPresent)
        {
            if (string.IsNullOrEmpty(account))
            {
                throw new ArgumentNullException("account");
            }

            if (string.IsNullOrEmpty(groupName))
            {
                throw new ArgumentNullException("groupName");
            }

            LOCALGROUP_MEMBERS_INFO_3 member = new LOCALGROUP_MEMBERS_INFO_3();
            member.DomainAndUser = account;
            var res = NetLocalGroupDelMembers(null, groupName, 3, ref member, 1);
            Trace.WriteLine(string.Format("NetLocalGroupDelMembers returned: {0}", res));
            // If ignoreNotPresent is true, ERROR_MEMBER_NOT_IN_ALIAS counts as success. Any other
            // failure code only goes to the trace and gives false.
            return res == NERR_Success || (ignoreNotPresent && res == ERROR_MEMBER_NOT_IN_ALIAS);
        }

        /// <summary>
        /// Determines whether the group exists.
        /// </summary>
        /// <param name="groupName">Name of the group to look for.</param>
        /// <returns>True if the group exists on the local machine, false otherwise.</returns>
        public static bool GroupExists(string groupName)
        {
            using (var contextMachine = new PrincipalContext(ContextType.Machine))
            {
                // This looks the group up through AccountManagement, not NetAPI, using only the
                // local machine context.
                return GroupPrincipal.FindByIdentity(contextMachine, IdentityType.Name, groupName) != null;
            }
        }

        #endregion

        #region Structures

        /// <summary>
        /// The local group_ info_1.
        /// </summary>
        public struct LOCALGROUP_INFO_1
        {
            /// <summary>
            /// The name.
            /// </summary>
            [MarshalAs(UnmanagedType.LPWStr)]
            public string Name;

            /// <summary>
            /// The comment.
            /// </summary>
            [MarshalAs(UnmanagedType.LPWStr)]
            public string Comment;
        }

        /// <summary>
        /// The local group_member s_ info_3.
        /// </summary>
        public struct LOCALGROUP_MEMBERS_INFO_3
        {
            /// <summary>
            /// The domain and user.
            /// </summary>
            [MarshalAs(UnmanagedType.LPWStr)]
            public string DomainAndUser;
        }

        #endregion
    }
}
