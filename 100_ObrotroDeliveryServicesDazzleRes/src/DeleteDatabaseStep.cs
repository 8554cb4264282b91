/*
 * Deployment step that removes a recorded database and its data folder without ever failing the
 * retract. Execute first tries the full delete. On any error, and only when no compatible SQL
 * Server instance remains, it deletes the folder directly, then logs the error and continues.
 * Rollback cannot restore anything and only traces.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Obrotro.DeliveryServices.DazzleResources.Installer.DatabaseSetup;
using Obrotro.DeliveryServices.Framework.Deployment;
using Obrotro.DeliveryServices.Framework.Administration.Commands.Database;

namespace Obrotro.DeliveryServices.DazzleResources.Installer
{
    public class DeleteDatabaseStep : DeploymentStep
    {
        public DeleteDatabaseStep(DatabaseData databaseData)
        {
            this.DatabaseData = databaseData;
        }

        private DatabaseData DatabaseData { get; set; }

        public override void Execute(IDictionary<string, object> parameters)
        {
            Trace.WriteLine("DeleteDatabaseStep:Execute starts...");

            // A null DatabaseData makes the step do nothing beyond tracing.
            if (this.DatabaseData != null)
            {
                try
                {
                    DatabaseUtilities.DeleteDatabaseAndFolder(this.DatabaseData);
                }
                catch (Exception ex)
                {
                    // SQL SERVER instance may have been removed since, so attempt to delete the data folder
                    if (SqlServerUtilities.GetCompatibleSqlServerInstances().Count == 0)
                    {
                        // The folder fallback runs only when no compatible instance is found.
                        // Otherwise the failure is only logged and the files stay in place.
                        DeleteDatabaseFolder(this.DatabaseData.FolderName);
                    }

                    Trace.WriteLine("Failed to delete database, ignoring error:");
                    Trace.WriteLine(ex);
                }
            }

            Trace.WriteLine("DeleteDatabaseStep:Execute ends");
        }

        /// <summary>
        /// Returns at once for an empty or missing path. Each file is deleted on its own so one
        /// locked file does not stop the rest, then the folder is deleted recursively.
        /// </summary>
        private static void DeleteDatabaseFolder(string folderName)
        {
            if (string.IsNullOrEmpty(folderName) || !Directory.Exists(folderName))
            {
                return;
            }

            Trace.WriteLine(string.Format("Attempting to delete database folder '{0}'", folderName));

            DirectoryInfo subscriptionsFolder = new DirectoryInfo(folderName);

            foreach (FileInfo file in subscriptionsFolder.GetFiles())
            {
                try
                {
                    file.Delete();
                }
                catch (Exception e)
                {
                    Trace.WriteLine(string.Format("Failed to delete file '{0}'", file.FullName));
                    Trace.WriteLine(e);
                }
            }

            try
            {
                subscriptionsFolder.Delete(true);
            }
            catch (Exception e)
            {
                Trace.WriteLine(string.Format("Failed to delete folder '{0}'", folderName));
                Trace.WriteLine(e);
            }

            // Refresh is needed because DirectoryInfo.Exists keeps the value it cached before the
            // delete.
            subscriptionsFolder.Refresh();
            if (!subscriptionsFolder.Exists)
            {
                Trace.WriteLine("Database folder deleted");
            }
            else
            {
                Trace.WriteLine("Failed to delete database folder");
            }
        }

        public override void RollBack()
        {
            Trace.WriteLine("DeleteDatabaseStep:Rollback Unable to restore database");
        }
    }
}
