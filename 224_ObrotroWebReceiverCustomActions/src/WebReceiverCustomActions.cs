/*
 * Provides two Windows Installer custom actions that keep a "Receiver Clients" folder under the
 * DeliveryServices install directory in step with that product's replicated-folder list. Each
 * static entry point wraps the session in a new instance and calls a private worker, which logs
 * the custom action data and then acts. Both workers build the folder path from the InstallDir
 * value under HKLM\Software\Obrotro\DeliveryServices, load the framework controller, change its
 * folder list only when needed, and then save. Install adds the folder to the list; uninstall
 * deletes it from disk and then removes it from the list. Exceptions are logged and never
 * rethrown, so both actions report success.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using Obrotro.DeliveryServices.Framework.Interfaces;
using Microsoft.Deployment.WindowsInstaller;
using Microsoft.Win32;

namespace Obrotro.WebReceiver.CustomActions
{
    public class WebReceiverCustomActions
    {
        /// <summary>
        /// The placeholder gets the DeliveryServices install directory with its trailing slashes
        /// trimmed, so "C:\Program Files\DS\" becomes "C:\Program Files\DS\Receiver Clients".
        /// </summary>
        public const string TARGET_CLIENTS_FOLDER_FORMATTER = @"{0}\Receiver Clients";

        /// <summary>
        /// Set once by the constructor; every log line written by the worker methods goes through
        /// this session.
        /// </summary>
        Session Session { get; set; }

        public WebReceiverCustomActions(Session session)
        {
            this.Session = session;
        }

        [CustomAction]
        public static ActionResult AddClientPackageReplication(Session session)
        {
            // A fresh instance per call ties the Session property to this one installer
            // invocation.
            WebReceiverCustomActions customActions = new WebReceiverCustomActions(session);
            return customActions.AddClientPackageReplicationInternal();
        }

        [CustomAction]
        public static ActionResult UninstallClientPackages(Session session)
        {
            WebReceiverCustomActions customActions = new WebReceiverCustomActions(session);
            return customActions.UninstallClientPackagesInternal();
        }

        private ActionResult AddClientPackageReplicationInternal()
        {
            try
            {
                Session.Log("AddClientPackageReplication: Started");
                LogCustomActionData();
                AddClientsFolderToReplicationList();
                Session.Log("AddClientPackageReplication: Completed okay.");
            }
            catch (Exception ex)
            {
                // Logs the exception type, its full text, message and stack trace, then falls
                // through instead of rethrowing.
                Session.Log("AddClientPackageReplication FAILED due to exception: " + ex.GetType() + "\r\n" + ex + "\r\n" + ex.Message + "\r\n" + ex.StackTrace);
            }

            Session.Log("AddClientPackageReplication: Finished");
            // Success is returned even after a logged failure, so a replication error never aborts
            // the install.
            return ActionResult.Success;
        }

        private void AddClientsFolderToReplicationList()
        {
            string targetClientsFolder = GetTargetClientsFolder();

            Session.Log("AddClientsFolderToReplicationList: Adding clients target folder ('" + targetClientsFolder + "') to the set of folders to replicate");

            // The same SetRegistry(null) then GetRegistry pair comes before each framework access
            // in this class.
            Obrotro.DeliveryServices.Framework.Install.DSRegistry.SetRegistry(null);
            Obrotro.DeliveryServices.Framework.Install.DSRegistry registry = Obrotro.DeliveryServices.Framework.Install.DSRegistry.GetRegistry();

            IFrameworkController frameworkController = registry.FrameworkController;
            // Load runs before ReplicatedFolderNames is read, so the check below sees the stored
            // list.
            frameworkController.Load();
            
            // Because the check ignores case, a differently cased copy of the folder is never
            // added, and Save runs only when the list actually changed.
            if(!IsFolderPresent(frameworkController.ReplicatedFolderNames, targetClientsFolder))
            {
                Session.Log("AddClientsFolderToReplicationList: Adding folder to the replicated folders list.");
                frameworkController.SetReplicatedFolder(targetClientsFolder);
                frameworkController.Save();
            }
            else
                Session.Log("AddClientsFolderToReplicationList: The folder was already present in the replicated folders list.");
        }

        private void RemoveClientsFolderFromReplicationList()
        {
            string targetClientsFolder = GetTargetClientsFolder();

            Session.Log("RemoveClientsFolderForReplicationList: Removing clients target folder ('" + targetClientsFolder + "') to the set of folders to replicate");

            Obrotro.DeliveryServices.Framework.Install.DSRegistry.SetRegistry(null);
            Obrotro.DeliveryServices.Framework.Install.DSRegistry registry = Obrotro.DeliveryServices.Framework.Install.DSRegistry.GetRegistry();

            IFrameworkController frameworkController = registry.FrameworkController;
            frameworkController.Load();
            
            // The folder is removed only when the check finds it; otherwise nothing is saved.
            if (IsFolderPresent(frameworkController.ReplicatedFolderNames, targetClientsFolder))
            {
                Session.Log("RemoveClientsFolderForReplicationList: Removing folder form replicated folders list.");
                frameworkController.RemoveReplicatedFolder(targetClientsFolder);
                frameworkController.Save();
            }
            else
                Session.Log("RemoveClientsFolderForReplicationList: The folder was not found in the relicated folders list.");
        }

        static private bool IsFolderPresent(ReadOnlyCollection<string> readOnlyCollection, string clientsFolder)
        {
            // A null or empty list counts as absent, so the add path adds the folder and the
            // remove path leaves the list alone.
            if(readOnlyCollection == null || readOnlyCollection.Count == 0)
                return false;
            foreach(string folder in readOnlyCollection)
            {
                // The comparison is ordinal and case-insensitive, so "C:\DS\Receiver Clients"
                // matches "c:\ds\receiver clients". No path normalisation is done, so a stored
                // copy with a trailing slash does not match.
                if(String.Equals(clientsFolder, folder, StringComparison.OrdinalIgnoreCase))
                    return true;
            }
            return false;
        }

        private ActionResult UninstallClientPackagesInternal()
        {
            try
            {
                Session.Log("UninstallClientPackages: Started");
                LogCustomActionData();
                string clientsFolderToRemove = GetTargetClientsFolder();
                Session.Log("UninstallClientPackages: The folder to delete has the path \"" + clientsFolderToRemove + "\"");

                // The path is null when the registry key or value is missing, and this check skips
                // the deletion in that case. The recursive flag also removes all of the folder's
                // contents.
                if (!String.IsNullOrEmpty(clientsFolderToRemove) && Directory.Exists(clientsFolderToRemove))
                {
                    Directory.Delete(clientsFolderToRemove, true);
                }

                // This runs only after the deletion succeeds; if Delete throws, the catch skips
                // this step and the folder stays in the replicated list.
                RemoveClientsFolderFromReplicationList();                

                Session.Log("UninstallClientPackages: Okay");
            }
            catch (Exception ex)
            {
                Session.Log("UninstallClientPackages FAILED due to exception: " + ex.GetType() + "\r\n" + ex + "\r\n" + ex.Message + "\r\n" + ex.StackTrace);
            }

            Session.Log("UninstallClientPackages: Finished");
            return ActionResult.Success;
        }

        private string GetTargetClientsFolder()
        {
            using (RegistryKey deliveryServicesKey = Registry.LocalMachine.OpenSubKey(@"Software\Obrotro\DeliveryServices"))
            {
                if (deliveryServicesKey == null)
                    return null;
                // The "as string" cast returns null when InstallDir is stored as a non-string
                // value, so the method returns null for it as well.
                string installDir = deliveryServicesKey.GetValue("InstallDir") as string;
                if (installDir == null)
                    return null;

                // Trailing backslashes are trimmed first, then trailing forward slashes. For
                // example, "C:\DS\\" becomes "C:\DS", which formats to "C:\DS\Receiver Clients".
                installDir = installDir.TrimEnd(new char[] {'\\'}).TrimEnd(new char[] {'/'});

                return String.Format(TARGET_CLIENTS_FOLDER_FORMATTER, installDir);
            }
        }

        private void LogCustomActionData()
        {
            Session.Log("Listing custom properties data...");
            // Writes every key and value from CustomActionData to the log; the folder logic reads
            // only the registry, not these values.
            foreach (var item in Session.CustomActionData)
            {
                Session.Log("Key is '" + item.Key + "' value is '" + item.Value + "'");
            }
            Session.Log("Finished listing custom properties.");
        }
    }
}
