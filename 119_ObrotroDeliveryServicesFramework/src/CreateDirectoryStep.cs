/*
 * Creates a fresh directory during deployment and removes it again on rollback when this step made
 * it. Execute refuses a directory that already has content by throwing
 * DirectoryAlreadyExistsException, but it deletes and recreates an existing empty one. Either way
 * it sets createdHere, which RollBack checks before deleting the directory with everything in it.
 */
using System;
using System.IO;
using Obrotro.DeliveryServices.Framework.Install.Exceptions;
using Obrotro.DeliveryServices.Framework.Utilities;

namespace Obrotro.DeliveryServices.Framework.Deployment.Steps
{
    public class CreateDirectoryStep : DeploymentStep
    {
        protected DirectoryInfo directory;

        /// <summary>
        /// True once Execute has created the directory, including when it replaced an empty one
        /// that was already there. RollBack deletes only when this is set.
        /// </summary>
        protected bool createdHere;

        public CreateDirectoryStep(string directoryPath)
        {
            if (String.IsNullOrEmpty(directoryPath))
            {
                throw new ArgumentNullException("directoryPath");
            }
            this.directory = new DirectoryInfo(directoryPath);
            this.createdHere = false;
        }


        #region DeploymentStep Members 

        public override void Execute(System.Collections.Generic.IDictionary<string, object> notUsed)
        {
            System.Diagnostics.Trace.WriteLine("CreateDirectoryStep:Execute starts");

            // refresh the info
            directory.Refresh();

            // delete the folder if it exists but is empty
            if (directory.Exists)
            {
                System.Diagnostics.Trace.WriteLine(string.Format("CreateDirectoryStep: {0} already exists, attempting to delete", this.directory.FullName));
                // A directory with content is never deleted or reused here; the step fails
                // instead.
                if (!this.directory.IsEmpty())
                {
                    System.Diagnostics.Trace.WriteLine(string.Format("CreateDirectoryStep: {0} not empty, cannot reuse", this.directory.FullName));
                    throw new DirectoryAlreadyExistsException { DirectoryName = this.directory.FullName };
                }

                // we "lock down" when the directory exists so delete it if it is empty so that we can redo the permissions
                this.directory.Delete();
                // Without this second Refresh, the cached Exists would still read true after the
                // delete.
                this.directory.Refresh();   // refresh the info again
            }

            System.Diagnostics.Trace.WriteLine(string.Format("CreateDirectoryStep: {0} does not exist, attempting to create", this.directory.FullName));
            this.directory.Create();
            this.createdHere = true;

            System.Diagnostics.Trace.WriteLine("CreateDirectoryStep:Execute ends");
        }

        
        public override void RollBack()
        {
            System.Diagnostics.Trace.WriteLine("CreateDirectoryStep:Rollback starts");

            if (this.createdHere)
            {
                try
                {
                    // Refresh first, because the cached state dates from Execute and the directory
                    // may have been removed since.
                    this.directory.Refresh();
                    if (this.directory.Exists)
                    {
                        System.Diagnostics.Trace.WriteLine(string.Format("CreateDirectoryStep: Directory: {0} was created here. Attempting to Delete.", this.directory.FullName));
                        // Recursive delete: anything placed in the directory after Execute is
                        // removed with it.
                        this.directory.Delete(true);
                    }
                }
                catch (Exception exc)
                {
                    // Errors are traced, not rethrown, so RollBack does not throw.
                    System.Diagnostics.Trace.WriteLine(string.Format("CreateDirectoryStep:Rollback Error: {0}", exc));
                }
            }
            else
            {
                System.Diagnostics.Trace.WriteLine(string.Format("CreateDirectoryStep: Directory: {0} was not created here, do nothing", this.directory.FullName));
            }

            System.Diagnostics.Trace.WriteLine("CreateDirectoryStep:Rollback ends");
        }

        #endregion


    }
}
