using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Security;
using Obrotro.DeliveryServices.Security.Certificates.Configuration;
using Obrotro.DeliveryServices.Web.IIS8.Properties;
using Obrotro.DeliveryServices.Web.IISInterfaces;
using Obrotro.DeliveryServices.Web.IISInterfaces.Abstractions;
using Obrotro.DeliveryServices.Web.IISInterfaces.Diagnostics;
using Obrotro.DeliveryServices.Web.IISInterfaces.Exceptions;
using Obrotro.DeliveryServices.Framework.Utilities;
using Microsoft.Web.Administration;
using Microsoft.Win32;
using Environment = System.Environment;
using Process = System.Diagnostics.Process;
using StoreName = System.Security.Cryptography.X509Certificates.StoreName;
using SystemException = System.SystemException;
using Thread = System.Threading.Thread;

namespace Obrotro.DeliveryServices.Web.IIS8.Impl
{
    public class WebManager8 : IISManagerBase
    {
        #region Constants

        private const int AppPoolWorkerProcessStopRetryWaitTime = 60000; //60 seconds in ms

        private const int AppPoolStopRetryWaitTime = 10000; //10 seconds in ms

        private const int AppPoolStopRetryCount = 6; //60 seconds

        // Used to turn AlwaysRunning mode on/off
        private const string AppPoolStartMode = "startMode";

        private const string AlwaysRunning = "AlwaysRunning";

        private const string PreLoadEnabled = "preloadEnabled";

        private const string PathSeparator = "/";

        private const string ApplicationPoolIdentityFormat = @"IIS APPPOOL\{0}";

        #endregion

        /// <summary>
        ///     Sets the application pool for a specific application.
        /// </summary>
        /// <param name="application">Web application to manipulate.</param>
        /// <param name="pool">Application pool to set.</param>
        public override void SetApplicationPool(IWebApplication application, IAppPool pool)
        {
            // Validate application.
            if (application == null)
            {
                IisTracer.Tracer.WriteError("[IIS8.WebManager8.SetApplicationPool] Web application was not specified.");
                throw new ArgumentNullException("application");
            }

            if (pool == null)
            {
                IisTracer.Tracer.WriteError("[IIS8.WebManager8.SetApplicationPool] Application pool was not specified.");
                throw new ArgumentNullException("pool");
            }

            if (application.WebSite == null)
            {
                IisTracer.Tracer.WriteError(
                    "[IIS8.WebManager8.SetApplicationPool] Web application did not have a web site specified.");
                throw new ArgumentOutOfRangeException(
                    "application", String.Format(Resources.ExMsgImproperApplication, "WebSite"));
            }

            // FindApplication reads the cached site list. The application is then looked up again
            // in a fresh ServerManager, because the cache can be stale.
            var app = FindApplication(application.WebSite.Id, application.VirtualPath);
            if (app == null)
            {
                IisTracer.Tracer.WriteError(
                    "[IIS8.WebManager8.SetApplicationPool] Web application not found in Server Manager. Virtual Path: {0} Web Site Name: {1}",
                    application.VirtualPath, application.WebSite.Name);
                throw new ArgumentOutOfRangeException(
                    "application",
                    String.Format(Resources.ExMsgAppNotFound, application.VirtualPath, application.WebSite.Name));
            }

            // Validate the specified app pool
            var foundAppPool = FindAppPool(pool.Name);
            if (foundAppPool == null)
            {
                IisTracer.Tracer.WriteError(
                    "[IIS8.WebManager8.SetApplicationPool] Application Pool: {0} not found in the Server Manager", pool.Name);
                throw new AppPoolNotFoundException(pool.Name);
            }

            using (var mgr = new ServerManager())
            {
                var iisApplication = mgr.GetIisApplication(app);

                if (iisApplication == null)
                {
                    IisTracer.Tracer.WriteError(
                        "[IIS8.WebManager8.SetApplicationPool] IIS application at virtual path: {0} in site named: {1} not found in the Server Manager",
                        application.VirtualPath, application.WebSite.Name);
                    throw new ArgumentOutOfRangeException(
                        "application",
                        String.Format(Resources.ExMsgAppNotFound, application.VirtualPath, application.WebSite.Name));
                }


                iisApplication.ApplicationPoolName = foundAppPool.Name;
                // The change is committed before the cache reload, so the reload sees the new pool
                // assignment.
                mgr.CommitChanges();
            }
            Reload();
        }

        /// <summary>
        ///     Starts an application pool.
        /// </summary>
        /// <param name="pool">Name of the application pool to start.</param>
        public override void StartApplicationPool(string pool)
        {
            if (pool == null)
            {
                IisTracer.Tracer.WriteError(
                    "[IIS8.WebManager8.StartApplicationPool] Application pool was not specified.");
                throw new ArgumentNullException("pool");
            }

            var foundAppPool = FindAppPool(pool);
            if (foundAppPool == null)
            {
                IisTracer.Tracer.WriteError(
                    "[IIS8.WebManager8.StartApplicationPool] Application Pool: {0} not found in the Server Manager",
                    pool);
                throw new AppPoolNotFoundException(pool);
            }

            using (var mgr = new ServerManager())
            {
                var ap = mgr.ApplicationPools[pool];

                var ps = ap.State;

                // Start pool only if needed
                if (ps != ObjectState.Started && ps != ObjectState.Starting)
                {
                    IisTracer.Tracer.WriteVerbose(
                        "[IIS8.WebManager8.StartApplicationPool] Starting Application Pool {0} - State {1}", pool, ps);
                    ap.Start();
                }
            }
        }

        /// <summary>
        ///     Stops an application pool.
        /// </summary>
        /// <param name="pool">Name of the application pool to stop.</param>
        public override void StopApplicationPool(string pool)
        {
            if (pool == null)
            {
                IisTracer.Tracer.WriteError(
                    "[IIS8.WebManager8.StopApplicationPool] Application pool was not specified.");
                throw new ArgumentNullException("pool");
            }

            var foundAppPool = FindAppPool(pool);
            if (foundAppPool == null)
            {
                IisTracer.Tracer.WriteError(
                    "[IIS8.WebManager8.StopApplicationPool] Application Pool: {0} not found in the Server Manager",
                    pool);
                throw new AppPoolNotFoundException(pool);
            }

            using (var mgr = new ServerManager())
            {
                var ap = mgr.ApplicationPools[pool];

                var ps = ap.State;

                // Stop pool only if needed
                if (ps != ObjectState.Stopped && ps != ObjectState.Stopping)
                {
                    IisTracer.Tracer.WriteVerbose(
                        "[IIS8.WebManager8.StopApplicationPool] Stopping Application Pool {0} - State {1}", pool, ps);

                    // Stop async
                    var retries = AppPoolStopRetryCount;
                    // Stop() only starts the stop and returns the state at that moment. A pool
                    // that reports Stopping counts as done, so the loop polls only while it is
                    // neither Stopped nor Stopping. That is at most 6 waits of 10 seconds each, so
                    // about 60 seconds in all.
                    ps = ap.Stop();

                    // Wait until the application pool reports it is stopping or stopped
                    while (ps != ObjectState.Stopped && ps != ObjectState.Stopping && retries-- > 0)
                    {
                        IisTracer.Tracer.WriteVerbose(
                            "[IIS8.WebManager8.StopApplicationPool] Waiting for Application Pool {0} to stop {1}",
                            pool, ap.State);
                        Thread.Sleep(AppPoolStopRetryWaitTime);
                        ps = ap.State;
                    }

                    // retries < 0 is true only if the loop left because its budget ran out. A pool
                    // that reached Stopped or Stopping on the last poll leaves retries at 0 and
                    // does not throw.
                    if (ps != ObjectState.Stopped && ps != ObjectState.Stopping && retries < 0)
                    {
                        IisTracer.Tracer.WriteVerbose(
                            "[IIS8.WebManager8.StopApplicationPool] Unable to stop Application Pool {0}, State {1}",
                            pool, ap.State);
                        throw new TimeoutException(String.Format(Resources.ExMsgUnableToStopAppPool, pool));
                    }

                    // Make sure worker process is gone now
                    foreach (WorkerProcess process in ap.WorkerProcesses)
                    {
                        // The retry budget is reset for each worker, so one slow worker does not
                        // shorten the wait for the next.
                        retries = AppPoolStopRetryCount;
                        Process worker = null;

                        try
                        {
                            IisTracer.Tracer.WriteVerbose(
                                "[IIS8.WebManager8.StopApplicationPool] Application Pool {0}, wait for worker {1} to stop",
                                pool, process.ProcessId);
                            // GetProcessById throws if the process has already exited and its id
                            // is gone. The catch below treats that as a stopped worker.
                            worker = Process.GetProcessById(process.ProcessId);
                            worker.WaitForExit(AppPoolWorkerProcessStopRetryWaitTime);

                            while (!worker.HasExited && retries-- > 0)
                            {
                                IisTracer.Tracer.WriteVerbose(
                                    "[IIS8.WebManager8.StopApplicationPool] Waiting for Application Pool {0} worker {1} to stop",
                                    pool, worker.Id);
                                worker.WaitForExit(AppPoolWorkerProcessStopRetryWaitTime);
                            }
                        }
                        catch
                        {
                            IisTracer.Tracer.WriteWarning(
                                "[IIS8.WebManager8.StopApplicationPool] Application Pool {0} worker process {1} not available",
                                pool, process.ProcessId);
                            // It's gone already!
                        }

                        // If the lookup failed, worker stays null and the worker counts as gone.
                        // Only a process that was found and is still running after every wait
                        // makes the method throw.
                        if (worker == null || worker.HasExited)
                            continue;

                        IisTracer.Tracer.WriteVerbose(
                            "[IIS8.WebManager8.StopApplicationPool] Unable to stop Application Pool {0}, worker {1} still running",
                            pool, worker.Id);
                        throw new TimeoutException(String.Format(Resources.ExMsgUnableToStopAppPool, pool));
                    }
                }
            }
        }

        /// <summary>
        ///     Sets the application path to use a wildcard mapping to the aspnet_isapi.dll.
        ///     This is necessary to avoid a 404 error when running under an integrated
        ///     security context (in other words, when using Windows authentication).
        /// </summary>
        /// <param name="application">Application whose path should be set.</param>
        [Obsolete("This Method should not be used as it holds no significance in IIS8.")]
        public override void SetAspNetWildcardMapping(IWebApplication application)
        {
            // No operation required here for IIS 8
        }

        /// <summary>
        ///     Reloads the Application Pools and Websites configuration.
        /// </summary>
        public override void Reload()
        {
            ReloadApplicationPools();
            ReloadWebSites();
        }

        /// <summary>
        ///     Create the application default file path and folder structure
        /// </summary>
        /// <param name="site">A website that contains the virtual directory at folder path</param>
        /// <param name="virtualPath">The full virtual path to the physical folder</param>
        /// <returns> The file physical path</returns>
        public override string GetDefaultFilePath(IWebSite site, string virtualPath)
        {
            List<string> list; string rootPath; string parentPhysicalPath;
            return WebSite8.GetDefaultFolderStructure(site, virtualPath, out list, out rootPath, out parentPhysicalPath);
        }

        /// <summary>
        ///     Create a new application using the specified folder path.
        /// </summary>
        /// <param name="site">
        ///     The virtual directory at that will be associated with the
        ///     <see cref="IVirtualDirectory.PhysicalPath"/> property of the new application.
        /// </param>
        /// <param name="virtualPath">
        ///     The virtual path of the administrative web application will be created at - starts with leading slash.
        /// </param>
        /// <param name="folderPath">
        ///     The folder path to create the application.
        /// </param>
        /// <returns>
        ///     The <see cref="IWebApplication"/> created as a result of this operation.
        /// </returns>
        public override IWebApplication CreateApplication(IWebSite site, string virtualPath, string folderPath)
        {
            if (site == null)
            {
                IisTracer.Tracer.WriteError("[IIS8.WebManager8.CreateApplication] The web site was not specified.");
                throw new ArgumentNullException("site");
            }

            // Physical folder structure to create under site's root physical folder
            var list = new List<string>();

            string parentPhysicalPath = string.Empty;

            string parentVirtualpath = string.Empty;

            // Application path
            string rootPath = string.Empty;


            // This fills list, the parent paths and rootPath from the virtual path. rootPath
            // becomes the folder used when folderPath is not given.
            if (!WebSite8.CheckIfVirtualPathIsFree(site, virtualPath, ref list, ref parentPhysicalPath,
                                                    ref parentVirtualpath, ref rootPath))
            {
                throw new InvalidOperationException(String.Format(Resources.ExMsgUnavailableApplication, virtualPath,
                                                                    folderPath, site.Name));
            }
            if (String.IsNullOrEmpty(folderPath))
            {
                folderPath = rootPath;
            }
            // An existing folder is refused even when it is empty. The same check happens in both
            // cases: when the caller passes a folder, and when rootPath is used as the default.
            if (Directory.Exists(folderPath))
            {
                IisTracer.Tracer.WriteError(
                    "[IIS8.WebManager8.CreateApplication] Specified physical path: {0} already exists.", folderPath);
                throw new InvalidOperationException(String.Format(Resources.ExMsgUnavailablePhysicalPath, rootPath,
                                                                    virtualPath));
            }

            // The folder structure always has a virtual directory as the last one which is 
            // the new virtual directory we want to create, and all the virtual directories 
            // above it are dummy ones.

            list.RemoveAt(list.Count - 1);
            // Create dummy folders
            if (list.Count > 0)
            {
                // The dummy paths are virtual ("/a/b") and become physical by swapping "/" for "\"
                // and appending to parentPhysicalPath. For example, "C:\site" with "/a" gives
                // "C:\site\a". Folders that already exist are skipped.
                var listToCreate = list.Select(path => String.Format("{0}{1}", parentPhysicalPath, (path.Replace("/", @"\")))).Where(dummyFolderName => !Directory.Exists(dummyFolderName));
                foreach (string path in listToCreate)
                {
                    Directory.CreateDirectory(path);
                }
            }
            
            // Update site directory
            using (var mgr = new ServerManager())
            {
                var iisSite = mgr.GetIisSite(site.Id);
                if (iisSite == null)
                {
                    IisTracer.Tracer.WriteError(
                        "[IIS8.WebManager8.CreateApplication] Web Site: {0} was not found.", site.Id);
                    throw new ArgumentOutOfRangeException("site", String.Format(Resources.ExMsgWebSiteNotFound, site.Id));
                }

                // The folder is created only after the application is added, but before the
                // commit. If the commit fails, the folder is left behind.
                var newApp = iisSite.Applications.Add(virtualPath, folderPath);

                // Set the application pool to use base on the site value.
                if (site is WebSite8)
                {
                    newApp.ApplicationPoolName = ((WebSite8)site).DefaultApplPoolName;
                }

                // Preload makes the application start as soon as its pool starts. This pairs with
                // the AlwaysRunning start mode set on pools created here.
                newApp.SetAttributeValue(PreLoadEnabled, true);
                IisTracer.Tracer.WriteVerbose(
                    "[IIS8.WebManager8.CreateApplication] Web application created at: {0}", virtualPath);

                if (!Directory.Exists(folderPath))
                {
                    Directory.CreateDirectory(folderPath);
                }

                mgr.SetApplicationDefaultAttributes(String.Format("{0}{1}", site.Name, virtualPath));
                
                // Now set AuthFlags for Dummy Virtual Directories to allow anonymous authentication.
                foreach (string virtualDirectoryPath in list.Select(path => String.Format("{0}{1}", site.Name, ((parentVirtualpath.Equals("/")) ? path : String.Format("{0}{1}", parentVirtualpath, path)))))
                {
                    mgr.SetAuthFlags(virtualDirectoryPath, AuthFlags.AnonymousAuth);
                }


                mgr.CommitChanges();
            }

            // The cache is reloaded first so that FindApplication returns the new application. The
            // result can still be null if the site is not running, because the reload skips sites
            // that are not running.
            Reload();
            var newApplication = FindApplication(site.Id, virtualPath);
            return newApplication;
        }

        /// <summary>
        ///     Destroys the specified application.
        /// </summary>
        /// <param name="application">
        ///     The <see cref="IWebApplication"/> to be destroyed.
        ///     References to this object and it's state on the server are no longer valid after calling this method.
        /// </param>
        public override void DestroyApplication(IWebApplication application)
        {
            if (application == null)
            {
                IisTracer.Tracer.WriteError(
                    "[IIS8.WebManager8.DestroyApplication] The application to be destroyed must be specified.");
                throw new ArgumentNullException("application");
            }

            if (application.WebSite == null)
            {
                IisTracer.Tracer.WriteError(
                    "[IIS8.WebManager8.DestroyApplication] The applications web site property must be specified.");
                throw new ArgumentOutOfRangeException(
                    "application", String.Format(Resources.ExMsgImproperApplication, "Website"));
            }

            IisTracer.Tracer.WriteVerbose("[IIS8.WebManager8.DestroyApplication] Site: '{0}' Application: '{1}'.",
                                            (application.WebSite == null) ? "(null)" : application.WebSite.Name,
                                            application.VirtualPath);

            // Refresh the local cache and refetch the application
            Reload();

            // Validate the application
            WebApplication8.Validate(application);

            application = FindApplication(application.WebSite.Id, application.VirtualPath);

            // Validate the application
            WebApplication8.Validate(application);

            // Ensure there are no virtual directories under this application. We can't delete the application whilst there are still virtual directories.
            if (application.VirtualDirectories.Count > 1)
            {
                IisTracer.Tracer.WriteError(
                    "[IIS8.WebManager8.DestroyApplication] Cannot destroy application at: {0} as it has virtual directories.",
                    application.VirtualPath);
                throw new ArgumentOutOfRangeException(
                    "application", String.Format(Resources.ExMsgCannotDeleteApplication, application.VirtualPath));
            }

            // Do not allow deletion of an application which (partially) lies at the virtual path of another application - this could have a bad effect on the site and the other app. Don't check if it's the ROOT application at '/', in case an app with the same name is created at the same path.
            if (application.WebSite.Applications.Any(otherApp => IsVirtualPathChild(application.VirtualPath, otherApp.VirtualPath) && !otherApp.VirtualPath.Equals(application.VirtualPath, StringComparison.OrdinalIgnoreCase)))
            {
                IisTracer.Tracer.WriteError(
                    "[IIS8.WebManager8.DestroyApplication] Cannot destroy application at: {0} as it overlaps another web application.",
                    application.VirtualPath);
                throw new ArgumentOutOfRangeException(
                    "application", String.Format(Resources.ExMsgCannotDeleteApplication, application.VirtualPath));
            }

            // Hold on to the folder/virtualpath so we can attempt to remove the configuration later
            var webApplicationFolder = application.Folder;
            var webApplicationVirtualPath = application.VirtualPath;




            // Delete the application
            using (var mgr = new ServerManager())
            {
                // Grab the Site.
                Site site = mgr.GetIisSite(application.WebSite.Id);
                if (site == null)
                {
                    IisTracer.Tracer.WriteError(
                        "[IIS8.WebManager8.DestroyApplication] Web Site: {0} not found in the Server Manager.",
                        application.VirtualPath);
                    throw new ArgumentOutOfRangeException(
                        "application", String.Format(Resources.ExMsgWebSiteNotFound, application.WebSite.Id));
                }
                // Find the application and remove.
                for (int i = site.Applications.Count - 1; i >= 0; i--)
                {
                    if (site.Applications[i].Path.Equals(application.VirtualPath, StringComparison.OrdinalIgnoreCase))
                    {
                        site.Applications.RemoveAt(i);
                        break;
                    }
                }

                //  Remove any attribute locations with a location path starting with /{site_name}/{web_app_path}
                var siteName = String.Format("{0}{1}", application.WebSite.Name, application.VirtualPath);
                Configuration config = mgr.GetApplicationHostConfiguration();
                string[] paths = config.GetLocationPaths();
                // ContainsLocation selects every location path under "site/app", not just an exact
                // match. This way no configuration is left behind for sub-paths.
                foreach (var path in paths.Where(siteName.ContainsLocation))
                {
                    // Not interested in return value, we don't want to leave bad configuration lying about.
                    mgr.DeleteLocationPath(path);
                }

                mgr.CommitChanges();

                IisTracer.Tracer.WriteVerbose(
                    "[IIS8.WebManager8.DestroyApplication] Application at: '{0}' has been deleted from site '{1}'.",
                    application.VirtualPath, application.WebSite.Name);
            }

            // Reload the cache
            Reload();

            // Remove the page "folder structure" that was created when this app was created
            var site1 = FindSite(application.WebSite.Id);
            RemovePhysicalFoldersForApplication(site1, webApplicationFolder, webApplicationVirtualPath);
        }

        /// <summary>
        ///     This method is to be used as a part of clean up operation for web applications.
        /// </summary>
        /// <param name="webSite">Site under which the web applications was created.</param>
        /// <param name="applicationFolder">Folder where the Application code was stored (or is stored).</param>
        /// <param name="applicationVirtualPath">Virtual Path under which the Web Application will be (or was) accessible.</param>
        public override void RemovePhysicalFoldersForApplication(IWebSite webSite, string applicationFolder, string applicationVirtualPath)
        {
            // The keys are physical folders and the values are virtual paths. The application
            // folder is added first, so a dummy folder at the same path keeps the application's
            // virtual path.
            var directories = new Dictionary<string, string>();
            directories.Add(applicationFolder, applicationVirtualPath);
            // Dummy Folders can exist across multiple applications
            List<string> dummyFoldersStructure;
            string parentPhysicalPath;
            string siteRootPath;
            WebSite8.GetDefaultFolderStructure(webSite, applicationVirtualPath, out dummyFoldersStructure, out siteRootPath, out parentPhysicalPath);

            // The trailing backslash is removed because every dummy path already starts with "\"
            // after the slash swap, and this avoids a doubled separator.
            if (parentPhysicalPath.EndsWith(@"\")) parentPhysicalPath = parentPhysicalPath.TrimEnd('\\');
            foreach (var dummyFolderPath in dummyFoldersStructure)
            {
                var dummyFolder = String.Format(@"{0}{1}", parentPhysicalPath, dummyFolderPath.Replace("/", @"\"));
                string dummyFolderVirtualPath;
                if (!directories.TryGetValue(dummyFolder, out dummyFolderVirtualPath))
                {
                    directories.Add(dummyFolder, dummyFolderPath);
                }
            }

            // Remove from the folder list those directories that are not required anymore.
            // Either due to their use by other applications or to retain their hierarchical functionality.
            var unusedDirectories = this.RemoveUnusedPhysicalFolders(directories);
            using (var mgr = new ServerManager())
            {
                foreach (var applicationLocationPath in unusedDirectories.Select(unusedDirectory => String.Format("{0}{1}", webSite.Name, unusedDirectory)))
                {
                    // Not interested in return value, we don't want to leave bad configuration lying about.
                    mgr.DeleteLocationPath(applicationLocationPath);
                }
                mgr.CommitChanges();
            }
        }

        /// <summary>
        ///     Create an Application Pool.
        /// </summary>
        /// <param name="appPoolName"> Name of the Application Pool to create.</param>
        /// <param name="ntAccountName"> Account Name of the Identity for the Application Pool.</param>
        /// <param name="password"> Password of the Identity for the Application Pool.</param>
        /// <returns>
        ///     The <see cref="IAppPool" /> representing the Application Pool which is created.
        /// </returns>
        public override IAppPool CreateAppPool(string appPoolName, string ntAccountName, string password)
        {
            if (String.IsNullOrEmpty(appPoolName))
            {
                IisTracer.Tracer.WriteError(
                    "[IIS8.WebManager8.CreateAppPool] The app pool name must be specified.");
                throw new ArgumentNullException("appPoolName", Resources.ExMsgUnspecifiedPoolName);
            }

            // Make sure we have a fresh list of app pools
            ReloadApplicationPools();

            var foundAppPool = FindAppPool(appPoolName);
            if (foundAppPool != null)
            {
                IisTracer.Tracer.WriteError(
                    "[IIS8.WebManager8.CreateAppPool] An app pool with name: {0} already exists.", appPoolName);
                throw new AppPoolAlreadyExistsException(appPoolName);
            }

            using (var mgr = new ServerManager())
            {
                var ap = mgr.CreateAppPool(appPoolName, ntAccountName, password);

                // Turn AlwaysRunning mode on - we don't want app pools to restart
                ap.SetAttributeValue(AppPoolStartMode, AlwaysRunning);

                mgr.CommitChanges();
                // The start happens after CommitChanges, so the pool exists on the server before
                // anything tries to start it.
                mgr.EnsureAppPoolStarted(appPoolName);
            } //mgr.Dispose() is called here

            ReloadApplicationPools();

            return FindAppPool(appPoolName);
        }

        /// <summary>
        ///     Checks if the given virtual path is free under the specified IIS Site
        /// </summary>
        /// <param name="siteId">The Site Id at which the virtual directory is to be created</param>
        /// <param name="virtualPath">The virtual path to be used.</param>
        /// <returns>
        ///     A boolean value on check of whether the virtual directory can be created at the specified site.
        /// </returns>
        public override bool CheckIfVirtualPathIsFree(long siteId, string virtualPath)
        {
            // Zero is refused too; only positive ids pass.
            if (siteId <= 0)
            {
                IisTracer.Tracer.WriteError(
                    "[IIS8.WebManager8.CheckIfVirtualPathIsFree] The site id must be >= 0.");
                throw new ArgumentOutOfRangeException("siteId", Resources.ExMsgWebSiteIdGtZero);
            }

            if (String.IsNullOrEmpty(virtualPath))
            {
                IisTracer.Tracer.WriteError(
                    "[IIS8.WebManager8.CheckIfVirtualPathIsFree] The virtual path must be specified");
                throw new ArgumentOutOfRangeException("virtualPath", Resources.ExMsgVirtualPathMustBeSpecified);
            }

            // root path is not allowed
            if (virtualPath.Equals("/", StringComparison.OrdinalIgnoreCase))
            {
                IisTracer.Tracer.WriteError(
                    "[IIS8.WebManager8.CheckIfVirtualPathIsFree] '/' is not allowed for the virtual path parameter.");
                throw new ArgumentOutOfRangeException("virtualPath", Resources.ExMsgRootInUse);
            }

            var site = FindSite(siteId);
            if (site == null)
            {
                IisTracer.Tracer.WriteError(
                    "[IIS8.WebManager8.CheckIfVirtualPathIsFree] The site {0} does not exist.", siteId);
                // An unknown site gives false and not an exception. A site that exists but is not
                // running also gives false here, because the cache skips such sites.
                return false;
            }

            // Physical folder structure to create under site's root physical folder
            var list = new List<string>();

            // Parent application physical path
            string parentPhysicalPath = string.Empty;

            // Parent application virtual path
            string parentVirtualpath = string.Empty;

            // Application path
            string rootPath = string.Empty;

            if (WebSite8.CheckIfVirtualPathIsFree(site, virtualPath, ref list, ref parentPhysicalPath, ref parentVirtualpath,
                                                    ref rootPath))
            {
                // The virtual path can be free while rootPath already exists on disk. That also
                // counts as not free, the same as in CreateApplication.
                if (Directory.Exists(rootPath))
                {
                    IisTracer.Tracer.WriteError(
                        "[IIS8.WebManager8.CheckIfVirtualPathIsFree] The physical path: {0} is in use", rootPath);
                    return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        ///     Returns bool value determining whether Asp.Net Configuration has been enabled by the user
        /// </summary>
        public override bool GetAspNetEnabled()
        {
             // The key is opened read-only. If it is missing, ASP.NET is reported as not installed
             // rather than causing an error.
             using (RegistryKey regKey =  Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\InetStp\Components", false))
             {
                 if (regKey == null)
                 {
                     IisTracer.Tracer.WriteError("[IIS8.WebManager8.GetAspNetEnabled] The IIS 8 components registry key could not be found!");
                     return false;
                 }
                 // The "as int?" cast returns null for a missing value or one that is not a DWORD,
                 // and such a value counts as not installed.
                 int? aspNetRegValue = regKey.GetValue("ASPNET") as int?;
                 int? aspNet45RegValue = regKey.GetValue("ASPNET45") as int?;

                 // Determine whether each specific Asp.Net component regvalue is truthy
                 bool net20 = (aspNetRegValue.HasValue && aspNetRegValue != 0);
                 bool net45 = (aspNet45RegValue.HasValue && aspNet45RegValue != 0);
                 bool aspNetEnabled = (net20 || net45);

                 IisTracer.Tracer.WriteVerbose("[IIS8.WebManager8.GetAspNetEnabled] ASP Net installed: {0}", aspNetEnabled);
                 return aspNetEnabled;
             }
        }

        /// <summary>
        ///     This method removes the location path specified from the given web server.
        /// </summary>
        /// <param name="webSite">Web Site object from where the location path needs to be removed.</param>
        /// <param name="paths">Paths being required to be removed from the web server.</param>
        public override void RemoveLocationPaths(IWebSite webSite, IList<string> paths)
        {
            if (webSite == null) throw new ArgumentNullException("webSite");
            if (paths == null) throw new ArgumentNullException("paths");
            IisTracer.Tracer.WriteError("[IIS8.WebManager8.RemoveLocationPaths] Removing {0} paths", paths.Count);
            using (var mgr = new ServerManager())
            {
                Configuration configuration = mgr.GetApplicationHostConfiguration();
                string[] existingPaths = configuration.GetLocationPaths();
                foreach (string path in paths)
                {
                    // Validation happens inside the loop. A bad path in the middle throws before
                    // CommitChanges, so deletions already queued are not saved.
                    if (!path.IsWellFormedVirtualPath())
                    {
                        IisTracer.Tracer.WriteError(
                            "[IIS8.WebManager8.RemoveLocationPaths] Path: '{0}' is not well formed.", path);
                        throw new ArgumentOutOfRangeException("paths", String.Format(Resources.ExMsgIllFormedVirtualPath, path));
                    }
                    var siteName = String.Format("{0}{1}", webSite.Name, path);
                    // Only exact location paths are removed, compared without case. This differs
                    // from RemoveLocationPathsForVirtualPath, which also removes sub-paths.
                    if (existingPaths.Contains(siteName, StringComparer.OrdinalIgnoreCase))
                    {
                        IisTracer.Tracer.WriteError(
                            "[IIS8.WebManager8.RemoveLocationPaths] Removing path: '{0}'", siteName);
                        mgr.DeleteLocationPath(siteName);
                    }
                }
                mgr.CommitChanges();
            }
            IisTracer.Tracer.WriteVerbose("[IIS8.WebManager8.RemoveLocationPaths] Completed");
        }

        /// <summary>
        ///     This method removes the location paths for the specified virtual path on a given site.
        /// </summary>
        /// <param name="webSite">The site in which the virtual path is located.</param>
        /// <param name="virtualPath">The virtual path whose related location paths are to be removed.</param>
        public override void RemoveLocationPathsForVirtualPath(IWebSite webSite, string virtualPath)
        {
            if (webSite == null) throw new ArgumentNullException("webSite");
            if (virtualPath == null) throw new ArgumentNullException("virtualPath");
            if (!virtualPath.IsWellFormedVirtualPath())
            {
                IisTracer.Tracer.WriteError(
                    "[IIS8.WebManager8.RemoveLocationPathsForVirtualPath] Path: '{0}' is not well formed.", virtualPath);
                throw new ArgumentOutOfRangeException("virtualPath", String.Format(Resources.ExMsgIllFormedVirtualPath, virtualPath));
            }
            var siteNameWithVirtualPath = String.Format("{0}{1}", webSite.Name, virtualPath);
            using (var mgr = new ServerManager())
            {
                Configuration configuration = mgr.GetApplicationHostConfiguration();
                string[] existingPaths = configuration.GetLocationPaths();
                // Every location path at or under site/virtualPath is deleted.
                foreach (var path in existingPaths.Where(siteNameWithVirtualPath.ContainsLocation))
                {
                    // Not interested in return value, we don't want to leave bad configuration lying about.
                    mgr.DeleteLocationPath(path);
                }
                mgr.CommitChanges();
            }
        }

        /// <summary>
        ///     Create a new virtual directory.
        /// </summary>
        /// <param name="webApp">The Web Application to create the virtual directory under.</param>
        /// <param name="virtualPath">The virtual path to create the new virtual directory at the web application path.</param>
        /// <param name="physicalPath">The physical path to associate with the new virtual directory.</param>
        /// <returns>
        ///     The <see cref="IVirtualDirectory" /> created as a result of this operation.
        /// </returns>
        public override IVirtualDirectory CreateVirtualDirectory(IWebApplication webApp, string virtualPath, string physicalPath)
        {
            if (webApp == null)
            {
                IisTracer.Tracer.WriteError(
                    "[IIS8.WebManager8.CreateVirtualDirectory] The web application must be specified");
                throw new ArgumentNullException("webApp");
            }
            if (!virtualPath.IsWellFormedVirtualPath())
            {
                IisTracer.Tracer.WriteError(
                    "[IIS8.WebManager8.CreateVirtualDirectory] The virtual path: {0} is not well formed", virtualPath);
                throw new ArgumentOutOfRangeException("virtualPath");
            }
            if ("/".Equals(virtualPath))
            {
                IisTracer.Tracer.WriteError(
                    "[IIS8.WebManager8.CreateVirtualDirectory] The virtual path: '/' is not allowed");
                throw new ArgumentOutOfRangeException("virtualPath");
            }
            if (String.IsNullOrEmpty(physicalPath) || !Path.IsPathRooted(physicalPath))
            {
                IisTracer.Tracer.WriteError(
                    "[IIS8.WebManager8.CreateVirtualDirectory] The physical path: {0} in invalid", physicalPath);
                throw new ArgumentOutOfRangeException("physicalPath");
            }
            // The cache is reloaded first so that the application check sees the current server
            // state.
            ReloadWebSites();
            var application = FindApplication(webApp.WebSite.Id, webApp.VirtualPath);
            if (application == null)
            {
                IisTracer.Tracer.WriteError(
                    "[IIS8.WebManager8.CreateVirtualDirectory] Could not find web application at: {0} in site: {1}",
                    webApp.VirtualPath, webApp.WebSite.Name);
                throw new ArgumentOutOfRangeException(
                    "webApp", String.Format(Resources.ExMsgAppNotFound, webApp.VirtualPath, webApp.WebSite.Name));
            }
            using (var mgr = new ServerManager())
            {
                mgr.CreateVirtualDirectory(webApp, virtualPath, physicalPath);
                mgr.CommitChanges();
            }
            ReloadWebSites();
            var updatedApp = FindApplication(webApp.WebSite.Id, webApp.VirtualPath);
            // The match is exact and case-sensitive. First throws if the server stored the path
            // with different casing.
            var newVirtualDir = updatedApp.VirtualDirectories.First(x => x.VirtualPath.Equals(virtualPath));
            webApp.VirtualDirectories.Add(newVirtualDir);
            return newVirtualDir;
        }

        /// <summary>
        ///     Destroy a virtual directory.
        /// </summary>
        /// <param name="webApp">The web application where the virtual directory belongs.</param>
        /// <param name="virtualPath">The virtual path within the web application of the virtual directory to be destroyed.</param>
        public override void DestroyVirtualDirectory(IWebApplication webApp, string virtualPath)
        {
            if (webApp == null)
            {
                IisTracer.Tracer.WriteError(
                    "[IIS8.WebManager8.DestroyVirtualDirectory] The web application must be specified");
                throw new ArgumentNullException("webApp");
            }
            if (webApp.WebSite == null)
            {
                IisTracer.Tracer.WriteError(
                    "[IIS8.WebManager8.DestroyVirtualDirectory] The web application site property must be specified");
                throw new ArgumentOutOfRangeException("webApp");
            }
            if (!virtualPath.IsWellFormedVirtualPath())
            {
                IisTracer.Tracer.WriteError(
                    "[IIS8.WebManager8.DestroyVirtualDirectory] The virtual path: {0} is not well formed", virtualPath);
                throw new ArgumentOutOfRangeException("virtualPath");
            }
            if ("/".Equals(virtualPath))
            {
                IisTracer.Tracer.WriteError(
                    "[IIS8.WebManager8.DestroyVirtualDirectory] The virtual path: '/' is not allowed");
                throw new ArgumentOutOfRangeException("virtualPath");
            }
            ReloadWebSites();
            var application = FindApplication(webApp.WebSite.Id, webApp.VirtualPath);
            if (application == null)
            {
                IisTracer.Tracer.WriteError(
                    "[IIS8.WebManager8.DestroyVirtualDirectory] The web application could not be found at: {0} in site {1}",
                    webApp.VirtualPath, webApp.WebSite.Name);
                throw new ArgumentOutOfRangeException(
                    "webApp", String.Format(Resources.ExMsgAppNotFound, webApp.VirtualPath, webApp.WebSite.Name));
            }
            // First throws if no match exists, so the null check below never helps. The directory
            // must be in the caller's cached list.
            var virtualDir = webApp.VirtualDirectories.First(x => x.VirtualPath.Equals(virtualPath));
            using (var mgr = new ServerManager())
            {
                mgr.DestroyVirtualDirectory(webApp, virtualPath);
                mgr.CommitChanges();
            }
            ReloadWebSites();
            if (virtualDir != null)
            {
                webApp.VirtualDirectories.Remove(virtualDir);
            }
        }

        #region Static Private Methods

        /// <summary>
        ///     Check if a child virtual path is a child of parent virtual path
        /// </summary>
        /// <param name="parentVirtualPath">Parent virtual path</param>
        /// <param name="childVirtualPath">Child virtual path</param>
        /// <returns> True or False</returns>
        private static bool IsVirtualPathChild(string parentVirtualPath, string childVirtualPath)
        {
            // The segments are compared without case. A child must have more segments than the
            // parent and share all of the parent's segments. For example, "/a" is a parent of
            // "/a/b" but not of "/ab".
            var parentTrimmedVirtualPath = parentVirtualPath.Trim('/');
            var parentVirtualpaths = parentTrimmedVirtualPath.Split(new[] { PathSeparator }, StringSplitOptions.RemoveEmptyEntries);
            var childTrimmedVirtualPath = childVirtualPath.Trim('/');
            var childVirtualpaths = childTrimmedVirtualPath.Split(new[] { PathSeparator }, StringSplitOptions.RemoveEmptyEntries);
            // The root is never treated as a parent. Because of that, the overlap check in
            // DestroyApplication skips "/".
            if (parentVirtualPath == PathSeparator)
            {
                return false;
            }
            if (childVirtualpaths.Length <= parentVirtualpaths.Length)
            {
                return false;
            }
            // Where with an index walks the parent's segments, so childVirtualpaths[i] stays in
            // range because the child is longer.
            return !(parentVirtualpaths.Where((t, i) => !t.Equals(childVirtualpaths[i], StringComparison.OrdinalIgnoreCase)).Any());
        }

        /// <summary>
        ///     This method deletes the folders which are not associated with other web applications and
        ///     are not needed to retain the integrity of the folder hierarchy
        /// </summary>
        /// <param name="directories">The list of folders which could possibly be deleted.</param>
        /// <returns>Virtual paths of the folders that were deleted</returns>
        private IEnumerable<string> RemoveUnusedPhysicalFolders(Dictionary<string, string> directories)
        {
            var dirsInUse = new List<string>();
            var successfullyDeletedDirs = new List<string>();
            bool switchOut;
            // A folder is kept if any application in any cached site has a virtual path starting
            // with the folder's virtual path, or if any virtual directory uses the folder's
            // physical or virtual path as a prefix. These are plain string prefixes and the match
            // is case-sensitive.
            foreach (var kvp in directories)
            {
                foreach (var site in WebSites)
                {
                    switchOut = false;
                    foreach (var app in site.Applications)
                    {
                        if (app.VirtualPath.StartsWith(kvp.Value))
                        {
                            dirsInUse.Add(kvp.Key);
                            switchOut = true;
                            break;
                        }
                        // A local copy is kept for the lambda.
                        var kvp1 = kvp;
                        if (app.VirtualDirectories.Any(virtualDirectory => virtualDirectory.PhysicalPath.StartsWith(kvp1.Key) || virtualDirectory.VirtualPath.StartsWith(kvp1.Value)))
                        {
                            dirsInUse.Add(kvp.Key);
                            switchOut = true;
                            break;
                        }
                    }
                    if (switchOut)
                    {
                        break;
                    }
                }
            }
            foreach (var item in dirsInUse)
            {
                directories.Remove(item);
            }

            // Rest of the folders in the directories list are just folders which in order to retain their 
            // hierarchy were created; but are not being used anymore, so they are to be purged from the 
            // system
            var removableDirs = directories.Keys.ToList();
            // Sorting and then reversing puts deeper paths before their parents. For example,
            // "c:\a\b" comes before "c:\a".
            removableDirs.Sort(CompareDirectoryNames);
            removableDirs.Reverse();

            // Delete directories, but only if there are no subdirectories present to preserve hierarchy of physical
            // folder structure and no files present to retain functionality of the other site.
            var directoriesToBeRemoved = removableDirs
                                            .Where(folder => Directory.Exists(folder))
                                            .Select(folder => new { folder, dirs = Directory.GetDirectories(folder) })
                                            .Select(@t => new { @t, files = Directory.GetFiles(@t.folder) })
                                            .Where(@t => @t.t.dirs.Length <= 0 && !(@t.files.Length > 0))
                                            .Select(@t => @t.t.folder);
            foreach (var folder in directoriesToBeRemoved)
            {
                IisTracer.Tracer.WriteVerbose("[IIS8.WebManager8.RemoveUnusedPhysicalFolders] Deleting directory: '{0}'.", folder);
                // Directory.Delete without recursion fails if something appears in the folder
                // after the check.
                Directory.Delete(folder);
                successfullyDeletedDirs.Add(directories[folder]);
            }
            IisTracer.Tracer.WriteVerbose("[IIS8.WebManager8.RemoveUnusedPhysicalFolders] Deleted all the unassociated unlinked physical folders");
            return successfullyDeletedDirs;
        }


        private static int CompareDirectoryNames(string dir1Name, string dir2Name)
        {
            // Lowercasing before the ordinal comparison makes the order ignore case, to match
            // case-insensitive file paths.
            dir1Name = dir1Name.ToLower(); // FS is CI
            dir2Name = dir2Name.ToLower();
            return String.CompareOrdinal(dir1Name, dir2Name);
        }

        /// <summary>
        ///     Get the accont name of the given application pool, based on the identity type.
        /// </summary>
        /// <param name="pool">The application pool to get the account name for</param>
        /// <returns>The account name normalized if builtin, or the actual domain and user name string.</returns>
        private static NTAccount ParseAppPoolAccount(ApplicationPool pool)
        {
            IisTracer.Tracer.WriteVerbose("[IIS8.WebManager8.ParseAppPoolAccount] Start...");

            try
            {
                if (pool == null)
                {
                    IisTracer.Tracer.WriteVerbose(
                        "[IIS8.WebManager8.ParseAppPoolAccount] Application pool is null, return null");
                    return null;
                }
                if (pool.ProcessModel == null)
                {
                    IisTracer.Tracer.WriteVerbose(
                        "[IIS8.WebManager8.ParseAppPoolAccount] Failed to find the ProcessModel for app pool: '{0}', return null", pool.Name);
                    return null;
                }
                var identityType = pool.ProcessModel.IdentityType;
                NTAccount account = null;
                switch (identityType)
                {
                    case ProcessModelIdentityType.LocalSystem:       //AppHost.Config says value=0
                    {
                        var securityId = new SecurityIdentifier(
                            WellKnownSidType.LocalSystemSid, null);
                        account = (NTAccount)securityId.Translate(typeof(NTAccount));
                        break;
                    }
                    case ProcessModelIdentityType.LocalService:      //AppHost.Config says value=1
                    {
                        var securityId = new SecurityIdentifier(
                            WellKnownSidType.LocalServiceSid, null);
                        account = (NTAccount)securityId.Translate(typeof(NTAccount));
                        break;
                    }
                    case ProcessModelIdentityType.NetworkService:    //AppHost.Config says value=2
                    {
                        var securityId = new SecurityIdentifier(
                            WellKnownSidType.NetworkServiceSid, null);
                        account = (NTAccount)securityId.Translate(typeof(NTAccount));
                        break;
                    }
                    case ProcessModelIdentityType.SpecificUser:       //AppHost.Config says value=3
                    {
                        var userName = pool.ProcessModel.UserName;
                        if (string.IsNullOrEmpty(userName))
                        {
                            IisTracer.Tracer.WriteVerbose(
                                "[IIS8.WebManager8.ParseAppPoolAccount] Unable to find user: '{0}'",
                                pool.ProcessModel.UserName);
                        }
                        else
                        {
                            account = new NTAccount(userName);
                        }

                        break;
                    }
                    case ProcessModelIdentityType.ApplicationPoolIdentity:       //AppHost.Config says value=4
                    {
                        // This is the virtual account name in the form "IIS APPPOOL\<pool name>".
                        account = new NTAccount(String.Format(ApplicationPoolIdentityFormat, pool.Name));
                        break;
                    }
                    default:
                    {
                        IisTracer.Tracer.WriteError(
                            "[IIS8.WebManager8.ParseAppPoolAccount] The AppPoolIdentityType with value: '{0}' is unknown!",
                            identityType);
                        break;
                    }
                }

                IisTracer.Tracer.WriteVerbose(
                    "[IIS8.WebManager8.ParseAppPoolAccount] The user account for \"{0}\" is \"{1}\"",
                    pool.Name, account == null ? "null" : account.Value);

                return account;
            }
            catch (Exception e)
            {
                IisTracer.Tracer.WriteError(
                    "[IIS8.WebManager8.ParseAppPoolAccount] Failed to parse the account name for an app pool due to the exception: \"{0}\"",
                    e.Message);
                // The error is logged and then rethrown, so one pool whose account cannot be
                // resolved stops ReloadApplicationPools.
                throw;
            }
        }

        /// <summary>
        /// Map ProcessModelIdentityType enum from Microsoft.Web.Administration to Obrotro.DeliveryServices.Web.IISInterfaces.Abstractions
        /// </summary>
        /// <param name="pmIdentityType">ProcessModelIdentityType value to be mapped</param>
        /// <returns>IdentityType </returns>
        private static IdentityType MapIdentityType(ProcessModelIdentityType pmIdentityType)
        {
            switch (pmIdentityType)
            {
                case ProcessModelIdentityType.SpecificUser:
                    return IdentityType.SpecificUser;
                case ProcessModelIdentityType.LocalSystem:
                    return IdentityType.LocalSystem;
                case ProcessModelIdentityType.ApplicationPoolIdentity:
                    return IdentityType.ApplicationPoolIdentity;
                case ProcessModelIdentityType.NetworkService:
                    return IdentityType.NetworkService;
                case ProcessModelIdentityType.LocalService:
                    return IdentityType.LocalService;
                default:
                    // Unknown identity types are treated as ApplicationPoolIdentity.
                    return IdentityType.ApplicationPoolIdentity;
            }
        }

        /// <summary>
        /// Retrieves the server certificate associated with an SSL binding.
        /// </summary>
        /// <param name="binding"> The web binding to be mapped.</param>
        /// <returns> Returns the server certificate associated with the binding, or null.</returns>
        private static X509Certificate2 GetServerCertificate(Binding binding)
        {
            if (binding.Protocol != Uri.UriSchemeHttps)
                return null;

            // Retrieve certificate.
            if (binding.CertificateHash == null)
                return null;

            StoreName storeName;
            // An unreadable store name falls back to the personal (My) store on the local machine.
            if (!Util.TryParseStoreName(binding.CertificateStoreName, out storeName))
                storeName = StoreName.My;

            // Up to here everything is fine, now use thumbprint to get cert.
            return Util.GetCertificate(storeName, StoreLocation.LocalMachine, Util.HashToThumbprint(binding.CertificateHash));
        }

        /// <summary>
        /// This function retrieves the informations from the machine and gets machine's FQDN. It 
        ///  then tries to replace asterisk (*) with the machine's FQDN
        /// </summary>
        /// <param name="wildcardhost">Name of wildcard host. * or *.mydomain.com</param>
        /// <returns>The machine based wildcard host name</returns>
        private static string GetWildcardHostname(string wildcardhost)
        {
            string hostname = ServerInfo.LocalServer.Hostname;

            if (String.IsNullOrEmpty(hostname))
            {
                return null;
            }

            // subtract "*" from wildcardhost, add it empty or add ".mydomain.com"
            return hostname + wildcardhost.Substring(1);
        }

        /// <summary>
        ///     Get an entry in the form "fqdn" string.
        /// </summary>
        /// <returns> The computer name, in the form of "fqdn".</returns>
        private static string GetMachineHostName()
        {
            var serverInfo = ServerInfo.LocalServer;
            if (!string.IsNullOrEmpty(serverInfo.Hostname))
                return serverInfo.Hostname;
            return serverInfo.MachineName;
        }

        /// <summary>
        /// Prepare an IWebSiteBinding object to represent the given binding. This method deals with all 
        /// the different permutations of bindings (eg: SSL, hostname asterisk, empty host etc) and can 
        /// resolve the hostname. It will make this determination when building the complete URI binding 
        /// and storing it in WebSiteBinding.
        /// </summary>
        /// <param name="binding">The web binding found in Iis Manager for the web site</param>
        /// <returns>The <see cref="IWebSiteBinding" /> object which represents the binding.</returns>
        private static IWebSiteBinding CreateHttpBinding(Binding binding)
        {
            if (binding == null)
            {
                IisTracer.Tracer.WriteError(
                    "[IIS8.WebManager8.CreateHttpBinding] The binding must be specified");
                throw new ArgumentNullException("binding");
            }
            if (binding.Protocol != Uri.UriSchemeHttp && binding.Protocol != Uri.UriSchemeHttps)
            {
                IisTracer.Tracer.WriteError(
                    "[IIS8.WebManager8.CreateHttpBinding] The binding protocol is invalid: {0}, must be http ot https",
                    binding.Protocol);
                throw new ArgumentOutOfRangeException("binding");
            }

            var protocol = binding.Protocol;

            // For certificate-based bindings, get the thumbprint and verify that we can find the cert
            X509Certificate2 certificate = (binding.Protocol == Uri.UriSchemeHttps) ? GetServerCertificate(binding) : null;

            // There are applications that are using a *.domain.com host header and a random machine FQDN gets 
            // assigned to it. We gonna replace the asterisk with the machine FQDN. We don't do that with non-
            // SSL bindings because they are using a single *.
            string host = null;
            WebSiteBindingHostnameSource hostSource = WebSiteBindingHostnameSource.None;
            if (binding.Protocol == Uri.UriSchemeHttps)
            {
                if (certificate != null)
                {
                    // Get host name from certificate
                    host = certificate.GetNameInfo(X509NameType.DnsName, false);
                    if (!String.IsNullOrEmpty(host) && host.StartsWith(@"*"))
                    {
                        host = GetWildcardHostname(host);
                    }
                    hostSource = WebSiteBindingHostnameSource.Certificate;
                }
                else
                {
                    // An https binding whose certificate is not found is built as an http URI
                    // here. The stored protocol and BaseUrl still use binding.Protocol.
                    protocol = Uri.UriSchemeHttp;
                }
            }

            // Use host, if we got any.
            if (String.IsNullOrEmpty(host) && !String.IsNullOrEmpty(binding.Host))
            {
                host = binding.Host;
                hostSource = WebSiteBindingHostnameSource.Host;
            }

            // Remove brackets for [::1] from the host value; they are added back when building the URL.
            if (!String.IsNullOrEmpty(host) && host.StartsWith("[") && host.EndsWith("]"))
            {
                // For example, "[::1]" becomes "::1" for the host value.
                host = host.Substring(1, host.Length - 2);
            }

            // no hostname assigned to binding/certificate? use machine name instead!
            if (string.IsNullOrEmpty(host))
            {
                host = GetMachineHostName();
                hostSource = WebSiteBindingHostnameSource.Machine;
            }

            var baseUrl = new Uri(String.Format("{0}{1}{2}:{3}", protocol, Uri.SchemeDelimiter, host.Contains(":") ? "[" + host + "]" : host, binding.EndPoint.Port));
            var formattedBaseUrl = String.Format("{0}{1}{2}", binding.Protocol, Uri.SchemeDelimiter, baseUrl.Authority);

            IisTracer.Tracer.WriteVerbose(string.Format(
                    "[IIS8.WebManager8.CreateHttpBinding] Binding information created - Info: \"{0}\" Protocol: \"{1}\" Host: \"{2}\" HostSource: \"{3}\" Port: \"{4}\" BaseURL: \"{5}\"",
                    binding.BindingInformation, binding.Protocol, host, hostSource, binding.EndPoint.Port, formattedBaseUrl));

            return new WebSiteBindingBase
            {
                Information = binding.BindingInformation,
                Protocol = binding.Protocol,
                Host = host,
                HostSource = hostSource,
                Port = (uint)binding.EndPoint.Port,
                BaseUrl = formattedBaseUrl,
                Certificate = certificate
            };
        }

        /// <summary>
        ///     Build the web site bindings.
        /// </summary>
        /// <param name="site">The API <see cref="Site" /> instance containing the binding collection instance.</param>
        /// <returns> A collection of WebSiteBinding objects</returns>
        private static IList<IWebSiteBinding> GetSiteBindingCollection(Site site)
        {
            // Bindings that are not http or https are skipped here, so CreateHttpBinding never
            // sees them and never throws.
            return
                site.Bindings.Where(
                    binding =>
                    binding.Protocol == Uri.UriSchemeHttp || binding.Protocol == Uri.UriSchemeHttps)
                    .Select(binding => CreateHttpBinding(binding)).ToList();
        }

        /// <summary>
        ///     This method gets all the virtual directories associated with a web application
        /// </summary>
        /// <param name="application">The IIS application which has the virtual directories</param>
        /// <returns>A list of virtual directories for the application</returns>
        private static List<IVirtualDirectory> GetVirtualDirectories(Application application)
        {
            if (application == null)
            {
                IisTracer.Tracer.WriteError(
                    "[IIS8.WebManager8.GetVirtualDirectories] The web application must be specified.");
                throw new ArgumentNullException("application");
            }
            return (from VirtualDirectory virtualDirectory in application.VirtualDirectories
                    select new VirtualDirectoryBase
                    {
                        VirtualPath = virtualDirectory.Path,
                        PhysicalPath = virtualDirectory.PhysicalPath,
                        AbsoluteVirtualPath = String.Format("{0}{1}", application.Path.Equals("/") ? String.Empty : application.Path, virtualDirectory.Path.Equals("/") ? String.Empty : virtualDirectory.Path)
                    }).Cast<IVirtualDirectory>().ToList();
        }

        /// <summary>
        ///     This method retrieves the default application pool name for a web application
        /// </summary>
        /// <param name="site">The IIS application which has the default application pool.</param>
        /// <returns>The name of the application pool</returns>
        private static string GetDefaultAppPoolName(Site site)
        {
            if (site == null)
            {
                IisTracer.Tracer.WriteError(
                    "[IIS8.WebManager8.GetDefaultAppPoolName] The web site must be specified.");
                throw new ArgumentNullException("site");
            }
            var rootApplication = site.Applications.FirstOrDefault(app => app.Path.Equals(PathSeparator));
            // A site with no root application has an empty pool name.
            return rootApplication == null ? string.Empty : rootApplication.ApplicationPoolName;
        }

        /// <summary>
        ///     This method gets the root physical path for a web application
        /// </summary>
        /// <param name="application">The web application for which the root physical path is to be returned.</param>
        /// <returns>The root physical path for the application</returns>
        private static string GetRootPhysicalPath(Application application)
        {
            if (application == null)
            {
                IisTracer.Tracer.WriteError(
                    "[IIS8.WebManager8.GetRootPhysicalPath] The application must be specified.");
                throw new ArgumentNullException("application");
            }

            // Environment variables such as %SystemDrive% are expanded. If there is no root
            // directory, the result is "" and not null.
            return (from virtualDirectory in application.VirtualDirectories where virtualDirectory.Path.Equals(PathSeparator) select Environment.ExpandEnvironmentVariables(virtualDirectory.PhysicalPath)).FirstOrDefault() ?? "";
        }

        /// <summary>
        ///     Get the name of the application in the application path. The last subpath directory is the application name.
        /// </summary>
        /// <param name="path"> Virtual path. </param>
        /// <param name="defaultName"> Default name to use if every other option fails.</param>
        /// <returns> The derived application name based on the passed <paramref name="path" />.</returns>
        private static string GetAppNameFromAppPath(string path, string defaultName)
        {
            var arrPath = path.Split(new[] { PathSeparator }, StringSplitOptions.RemoveEmptyEntries);
            // The last segment is used as the name. For example, "/a/b" gives "b", and "/" falls
            // back to defaultName.
            return arrPath.Length > 0 ? arrPath[arrPath.Length - 1] : defaultName;
        }

        /// <summary>
        ///     This method retrieves all the web applications associated with the specified site.
        /// </summary>
        /// <param name="site">The web site for which the associated web applications are to be returned.</param>
        /// <param name="parentWebSite">The web site object the web applications belong to.</param>
        /// <returns>A list of web applications related to the web site.</returns>
        private static List<IWebApplication> GetWebApplications(Site site, IWebSite parentWebSite)
        {
            if (site == null)
            {
                IisTracer.Tracer.WriteError(
                    "[IIS8.WebManager8.GetWebApplications] The web site must be specified");
                throw new ArgumentNullException("site");
            }
            if (parentWebSite == null)
            {
                IisTracer.Tracer.WriteError(
                    "[IIS8.WebManager8.GetWebApplications] The parent web site must be specified");
                throw new ArgumentNullException("parentWebSite");
            }
            return (from Application application in site.Applications
                    select new WebApplication8
                               {
                                   WebSite = parentWebSite,
                                   AppPool = application.ApplicationPoolName,
                                   VirtualPath = application.Path,
                                   Name = GetAppNameFromAppPath(application.Path, site.Name),
                                   VirtualDirectories = GetVirtualDirectories(application),
                                   Folder = GetRootPhysicalPath(application)
                               }).Cast<IWebApplication>().ToList();
        }

        #endregion

        #region Private Methods

        /// <summary>
        ///     Reloads the Application Pools configuration.
        /// </summary>
        private void ReloadApplicationPools()
        {
            AppPools.Clear();

            using (var mgr = new ServerManager())
            {
                foreach (ApplicationPool pool in mgr.ApplicationPools)
                {
                    var appPoolBase = new AppPoolBase
                                          {
                                              Name = pool.Name, 
                                              Account = ParseAppPoolAccount(pool),
                                              IdentityType = MapIdentityType(pool.ProcessModel.IdentityType),
                                              ManagedRuntimeVersion = pool.ManagedRuntimeVersion
                                          };
                    AppPools.Add(appPoolBase);
                }
            }
        }

        /// <summary>
        ///     Reloads the Websites configuration.
        /// </summary>
        private void ReloadWebSites()
        {
            WebSites.Clear();

            using (var mgr = new ServerManager())
            {
                foreach (Site site in mgr.Sites)
                {
                    // Sites that are not web sites or are not running are left out of the cache.
                    // Lookups by id therefore fail for stopped sites.
                    if (!site.IsWebSite() || !site.IsRunning())
                    {
                        IisTracer.Tracer.WriteVerbose("Site: {0} : [{1}] is not a web site or is not running and will be ignored...", site.Id, site.Name);
                        continue;
                    }

                    var webSite = new WebSite8
                    {
                        Name = site.Name,
                        Id = site.Id,
                        Bindings = GetSiteBindingCollection(site),
                        DefaultApplPoolName = GetDefaultAppPoolName(site),
                        PhysicalPath =
                           site.Applications.Select(GetRootPhysicalPath)
                           .FirstOrDefault(physicalPath => !string.IsNullOrEmpty(physicalPath))
                    };

                    // Applications are set after the site is built because each application refers
                    // back to webSite.
                    webSite.Applications = GetWebApplications(site, webSite);
                    WebSites.Add(webSite);
                }
            }
        }

        #endregion

    }
}
