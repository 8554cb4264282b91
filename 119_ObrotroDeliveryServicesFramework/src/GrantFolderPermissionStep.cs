/*
 * Grants an account an allow rule with the given file system rights on an existing folder. Execute
 * checks that the folder exists and that the account verifies. It then reads the folder's access
 * control list, adds the rule and writes the list back, so existing rules stay in place. RollBack
 * does nothing, so a granted permission remains after a rollback.
 */
using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using Obrotro.DeliveryServices.Framework.Deployment.Utilities;

namespace Obrotro.DeliveryServices.Framework.Deployment.Steps
{
    public class GrantFolderPermissionStep : DeploymentStep
    {
        #region properties

        /// <summary>
        /// The account to verify exists...
        /// </summary>
        protected NTAccount Account { get; set; }

        protected DirectoryInfo Directory { get; set; }

        protected FileSystemRights Rights { get; set; }

        #endregion properties

        #region constructor
        public GrantFolderPermissionStep(NTAccount account, string directory, FileSystemRights rights)
        {
            if (account == null)
            {
                throw new ArgumentNullException("account");
            }
            if (String.IsNullOrEmpty(directory))
            {
                throw new ArgumentOutOfRangeException("directory");
            }
            Rights = rights;
            Account = account;
            Directory = new DirectoryInfo(directory);
        }

        #endregion constructor

        #region DeploymentStep Members

        public override void Execute(System.Collections.Generic.IDictionary<string, object> notUsed)
        {
            System.Diagnostics.Trace.WriteLine(string.Format("[GrantFolderAccessPermission] Execute granting: {0} permission on folder: {1} for account {2}", Rights, Directory.FullName, Account));

            // Refresh drops the Exists value cached when the constructor built the DirectoryInfo,
            // since the folder may have been created after construction.
            Directory.Refresh();
            if (!Directory.Exists)
            {
                System.Diagnostics.Trace.WriteLine(String.Concat("Folder not found to grant permission on: \"" + Directory.FullName + "\""));
                throw new DirectoryNotFoundException(Directory.FullName);
            }

            Account.Verify();

            // Both inheritance flags with PropagationFlags.None make the rule apply to the folder
            // itself, its subfolders and its files, including items created in it later.
            var accessRule = new FileSystemAccessRule(Account,
                                                       Rights,
                                                       InheritanceFlags.ObjectInherit | InheritanceFlags.ContainerInherit,
                                                       PropagationFlags.None,
                                                       AccessControlType.Allow);

            // Read, add and write back: AddAccessRule merges the new rule into the current rules
            // instead of replacing them.
            DirectorySecurity dSecurity = Directory.GetAccessControl();
            dSecurity.AddAccessRule(accessRule);
            Directory.SetAccessControl(dSecurity);

            System.Diagnostics.Trace.WriteLine("GrantFolderAccessPermission:Install ends");
        }

        public override void RollBack()
        {
            // no rollback
        }

        #endregion deploymentstep members
    }
}
