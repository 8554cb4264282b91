/*
 * Creates a folder under an IIS web application's root as a deployment step and, when asked, lets
 * the application pool account write to it. The constructor checks and normalizes its inputs.
 * Execute finds the application by site id and virtual path, joins its folder with the relative
 * path, creates the folder if it is missing, and records that in CreatedFolder. RollBack depends
 * on that record, so it deletes a folder only when this step's Execute created it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Security.AccessControl;
using Obrotro.DeliveryServices.Framework.Deployment;
using Obrotro.DeliveryServices.Framework.Web.Deployment.Exceptions;
using Obrotro.DeliveryServices.Web.IISInterfaces;

namespace Obrotro.DeliveryServices.Features.WebReceiver.Installer
{
    public class CreateWebFolderStep : DeploymentStep
    {
        protected bool AllowWrite { get; set; }
        protected String PathUnderRoot { get; set; }
        protected long SiteId { get; set; }
        protected String VirtualPath { get; set; }
        protected IIISManager IISManager { get; set; }
        protected String CreatedFolder { get; set; }

        public CreateWebFolderStep(long siteId, String virtualPath, IIISManager iisManager, 
                String pathUnderRoot, bool allowWrite)
        {
            // A null or empty pathUnderRoot is rejected before trimming, and both cases raise
            // ArgumentOutOfRangeException.
            if (pathUnderRoot == null)
            {
                throw new ArgumentOutOfRangeException("pathUnderRoot");
            }

            if (iisManager == null)
            {
                throw new ArgumentNullException("iisManager");
            }

            if (pathUnderRoot.Equals(String.Empty))
            {
                throw new ArgumentOutOfRangeException("pathUnderRoot");
            }

            // Leading separators are stripped so that Execute joins the path with exactly one
            // backslash; for example "\clients" becomes "clients".
            pathUnderRoot = pathUnderRoot.TrimStart(new[] { '\\', '/' });

            if (!virtualPath.IsWellFormedVirtualPath())
            {
                throw new MalformedVirtualPathException("virtualPath");
            }

            SiteId = siteId;
            VirtualPath = virtualPath;
            IISManager = iisManager;
            PathUnderRoot = pathUnderRoot;
            AllowWrite = allowWrite;
        }

        public override void Execute(IDictionary<String, Object> propertyBag)
        {
            IWebApplication webApp = IISManager.FindApplication(SiteId, VirtualPath);

            if (webApp == null)
            {
                throw new WebApplicationNotFoundException("Could not find web app to add folder for site " +
                        SiteId + " and virtual path \"" + VirtualPath + "\"");
            }

            String appFolder = webApp.Folder;

            Trace.WriteLine("Found web app with folder \"" + appFolder + "\"");

            // Trailing separators on the app folder are dropped first; for example
            // "C:\inetpub\app\" with "clients" gives "C:\inetpub\app\clients".
            String fullPath = appFolder.TrimEnd(new[] { '\\', '/' }) + "\\" + PathUnderRoot;

            if (!Directory.Exists(fullPath))
            {
                Trace.WriteLine("Creating folder \"" + fullPath + "\"");

                Directory.CreateDirectory(fullPath);
                // This is set only when this step made the folder, so RollBack leaves a folder
                // that already existed in place.
                CreatedFolder = fullPath;

                Trace.WriteLine("Created folder \"" + fullPath + "\"");
            }
            else
            {
                Trace.WriteLine("Folder \"" + fullPath + "\" already exists!");
            }

            // Without write access requested, the folder keeps the permissions it inherited or
            // already had.
            if (!AllowWrite)
            {
                return;
            }

            // grant the IIS app pool account write access so the app can write to the directory
            IAppPool appPool = IISManager.FindAppPool(webApp.AppPool);
            Trace.WriteLine("AppPool " + webApp.AppPool + " account is " + appPool.Account.Value);

            DirectorySecurity security = Directory.GetAccessControl(fullPath);
            Trace.WriteLine("Current security descriptor for file \"" + fullPath + "\" is (" + 
                    security.GetSecurityDescriptorSddlForm(AccessControlSections.All) + ")");

            // The rule grants append, write data, write attributes and delete of children to the
            // pool account, but not delete of the folder itself.
            FileSystemAccessRule accessRule = new FileSystemAccessRule(appPool.Account,
                FileSystemRights.AppendData | FileSystemRights.DeleteSubdirectoriesAndFiles |
                FileSystemRights.WriteAttributes | FileSystemRights.WriteData | FileSystemRights.WriteExtendedAttributes,
                AccessControlType.Allow);

            // AddAccessRule merges the rule into the descriptor read above, so existing entries
            // are kept.
            security.AddAccessRule(accessRule);

            Trace.WriteLine("Setting security descriptor on file \"" + fullPath + "\" to (" +
                    security.GetSecurityDescriptorSddlForm(AccessControlSections.All) + ")");

            // Nothing changes on disk until the edited descriptor is written back here.
            Directory.SetAccessControl(fullPath, security);

            Trace.WriteLine("Security descriptor has been set");
        }

        public override void RollBack()
        {
            try
            {
                if (!String.IsNullOrEmpty(CreatedFolder) && Directory.Exists(CreatedFolder))
                {
                    System.Diagnostics.Trace.WriteLine("CreateWebFolderStep:Rollback deleting folder \"" +
                            CreatedFolder + "\"");
                    // The delete is recursive, so anything written into the folder after it was
                    // created is removed too.
                    Directory.Delete(CreatedFolder, true);
                }
            }
            catch (Exception e)
            {
                // A failed delete never escapes RollBack; it is only traced.
                System.Diagnostics.Trace.WriteLine("CreateWebFolderStep:Rollback caught exception which " +
                        "is being ignored:" + e);
            }
        }
    }
}
