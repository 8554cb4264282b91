namespace Obrotro.DeliveryServices.Web.IIS7.Impl
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Security.Cryptography.X509Certificates;
    using System.Security.Principal;
    using System.Threading;

    using Obrotro.DeliveryServices.Framework.Utilities;
    using Obrotro.DeliveryServices.Security.Certificates.Configuration;
    using Obrotro.DeliveryServices.Web.IISInterfaces;
    using Obrotro.DeliveryServices.Web.IISInterfaces.Abstractions;
    using Obrotro.DeliveryServices.Web.IISInterfaces.Diagnostics;
    using Obrotro.DeliveryServices.Web.IISInterfaces.Exceptions;
    using Obrotro.DeliveryServices.Web.IIS7.Properties;

    using Microsoft.Web.Administration;
    using static Obrotro.DeliveryServices.Web.IIS8.Impl.SiteExtensions;
    using WebSite7 = Obrotro.DeliveryServices.Web.IIS8.Impl.WebSite8;

    /// <summary>
    ///  Abstracts the IIS 7 management functionality
    /// </summary>
    public class WebManager7: IISManagerBase
    {
        /// <summary>
        /// App Pool Worker Process StopRetryWaitTime
        /// </summary>
        private const int AppPoolWorkerProcessStopRetryWaitTime = 3000;

        /// <summary>
        /// App Pool Stop RetryWait Time
        /// </summary>
        private const int AppPoolStopRetryWaitTime = 1000;

        /// <summary>
        /// App Pool Stop RetryCount
        /// </summary>
        private const int AppPoolStopRetryCount = 5;

        /// <summary>
        /// Path Separator
        /// </summary>
        private const string PathSeparator = "/";

        /// <summary>
        /// App Pool Identity Format
        /// </summary>
        private const string ApplicationPoolIdentityFormat = @"IIS APPPOOL\{0}";

        /// <summary>
        /// Set application pool
        /// </summary>
        /// <param name="application">
        /// The Web Application that needs to have it's pool changed
        /// </param>
        /// <param name="pool">
        /// The Application Pool that the application should be associated with.
        /// </param>
        /// <exception cref="AppPoolNotFoundException">
        /// If the application pool does not exist.
        /// </exception>
        public override void SetApplicationPool(IWebApplication application, IAppPool pool)
        {
            if (application == null)
            {
                IisTracer.Tracer.WriteError("[IIS7.WebManager7.SetApplicationPool] Web application was not specified.");

                throw new ArgumentNullException("application");
            }

            if (pool == null)
            {
                IisTracer.Tracer.WriteError("[IIS7.WebManager7.SetApplicationPool] Application pool was not specified.");

                throw new ArgumentNullException("pool");
            }

            if (application.WebSite == null)
            {
                IisTracer.Tracer.WriteError("[IIS7.WebManager7.SetApplicationPool] Web application did not have a web site specified.");

                throw new ArgumentOutOfRangeException(
                    "application", string.Format(Properties.Resources.ExMsgImproperApplication, "WebSite"));
            }

            // We must use the sites from server manager because the WebSite doesn't contain the
            //    applications.
            IWebApplication webApp = FindApplication(application.WebSite.Id, application.VirtualPath);
            if (webApp == null)
            {
                IisTracer.Tracer.WriteError(
                    "[IIS7.WebManager7.SetApplicationPool] Web application not found in Server Manager. Virtual Path: {0} Web Site Name: {1}", 
                    application.VirtualPath, 
                    application.WebSite.Name);
                throw new ArgumentOutOfRangeException(
                    "application", 
                    string.Format(Properties.Resources.ExMsgAppNotFound, application.VirtualPath, application.WebSite.Name));
            }

            IAppPool appPool = this.FindAppPool(pool.Name);
            if (appPool == null)
            {
                IisTracer.Tracer.WriteError(
                    "[IIS7.WebManager7.SetApplicationPool] Application Pool: {0} not found in the Server Manager",
                    pool.Name);
                throw new AppPoolNotFoundException(pool.Name);
            }

            // The cached application only locates the entry; the change is made on the live
            // configuration object from this ServerManager and only takes effect on CommitChanges.
            using (var manager = new ServerManager())
            {
                Microsoft.Web.Administration.Application app = manager.GetIisApplication(webApp);

                if (app == null)
                {
                    IisTracer.Tracer.WriteError(
                        "[IIS7.WebManager7.SetApplicationPool] IIS application at virtual path: {0} in site named: {1} not found in the Server Manager", 
                        application.VirtualPath, 
                        application.WebSite.Name);

                    throw new ArgumentOutOfRangeException(
                        "application", 
                        string.Format(
                            Properties.Resources.ExMsgAppNotFound, 
                            application.VirtualPath, 
                            application.WebSite.Name));
                }

                app.ApplicationPoolName = appPool.Name;
                manager.CommitChanges();
            }

            // Reload after the commit so the cached pools and sites show the new pool assignment.
            this.Reload();
        }

        /// <summary>
        /// Start the given application pool if its not running
        /// </summary>
        /// <param name="pool">
        /// The <see cref="IAppPool"/> to be started
        /// </param>
        public override void StartApplicationPool(string pool)
        {
            if (pool == null)
            {
                IisTracer.Tracer.WriteError("[IIS7.WebManager7.StartApplicationPool] Application pool was not specified.");

                throw new ArgumentNullException("pool");
            }

            if (this.FindAppPool(pool) == null)
            {
                IisTracer.Tracer.WriteError(
                    "[IIS7.WebManager7.StartApplicationPool] Application Pool: {0} not found in the Server Manager",
                    pool);
                throw new AppPoolNotFoundException(pool);
            }

            using (var manager = new ServerManager())
            {
                ApplicationPool applicationPool = manager.ApplicationPools[pool];
                var state = applicationPool.State;
                if (state != ObjectState.Starting && state != ObjectState.Started)
                {
                    IisTracer.Tracer.WriteVerbose(
                        "[IIS7.WebManager7.StartApplicationPool] Starting Application Pool {0} - State {1}", 
                        pool, 
                        state);
                    applicationPool.Start();
                }
            }
        }

        /// <summary>
        /// Stops the application pool with the given name
        /// </summary>
        /// <param name="pool">
        /// The name of the pool to stop
        /// </param>
        public override void StopApplicationPool(string pool)
        {
            if (pool == null)
            {
                IisTracer.Tracer.WriteError("[IIS7.WebManager7.StopApplicationPool] Application pool was not specified.");

                throw new ArgumentNullException("pool");
            }

            if (this.FindAppPool(pool) == null)
            {
                IisTracer.Tracer.WriteError(
                    "[IIS7.WebManager7.StopApplicationPool] Application Pool: {0} not found in the Server Manager",
                    pool);
                throw new AppPoolNotFoundException(pool);
            }

            using (var manager = new ServerManager())
            {
                ApplicationPool applicationPool = manager.ApplicationPools[pool];
                var state = applicationPool.State;
                if (state != ObjectState.Stopping && state != ObjectState.Stopped)
                {
                    IisTracer.Tracer.WriteVerbose(
                        "[IIS7.WebManager7.StopApplicationPool] Stopping Application Pool {0} - State {1}", 
                        pool, 
                        state);

                    // Stop app pool and wait for it to stop
                    int retryAttempts = AppPoolStopRetryCount;
                    state = applicationPool.Stop();
                    while (state != ObjectState.Stopped && state != ObjectState.Stopping && retryAttempts-- > 0)
                    {
                        IisTracer.Tracer.WriteVerbose(
                            "[IIS7.WebManager7.StopApplicationPool] Waiting for Application Pool {0} to stop {1}", 
                            pool, 
                            applicationPool.State);

                        // Wait
                        Thread.Sleep(AppPoolStopRetryWaitTime);
                        state = applicationPool.State;
                    }

                    // retryAttempts reaches -1 only when every retry was used up, so this throws
                    // only after the full wait and not when the last check succeeded.
                    if (state != ObjectState.Stopped && state != ObjectState.Stopping && retryAttempts < 0)
                    {
                        IisTracer.Tracer.WriteVerbose(
                            "[IIS7.WebManager7.StopApplicationPool] Unable to stop Application Pool {0}, State {1}", 
                            pool, 
                            applicationPool.State);

                        throw new TimeoutException(string.Format(Properties.Resources.ExMsgUnableToStopAppPool, pool));
                    }

                    // Wait for worker processes to shutdown, if they haven't already
                    foreach (WorkerProcess process in applicationPool.WorkerProcesses)
                    {
                        // The retry budget is reset for each worker process, so the total wait
                        // grows with the number of workers.
                        retryAttempts = AppPoolStopRetryCount;
                        Process proc = null;
                        try
                        {
                            IisTracer.Tracer.WriteVerbose(
                                "[IIS7.WebManager7.StopApplicationPool] Application Pool {0}, wait for worker {1} to stop", 
                                pool, 
                                process.ProcessId);
                          
                            proc = Process.GetProcessById(process.ProcessId);
                            proc.WaitForExit(AppPoolWorkerProcessStopRetryWaitTime);
                            while (!proc.HasExited && retryAttempts-- > 0)
                            {
                                IisTracer.Tracer.WriteVerbose(
                                    "[IIS7.WebManager7.StopApplicationPool] Waiting for Application Pool {0} worker {1} to stop", 
                                    pool, 
                                    proc.Id);
                                proc.WaitForExit(AppPoolWorkerProcessStopRetryWaitTime);
                            }
                        }
                        catch (Exception)
                        {
                            IisTracer.Tracer.WriteWarning(
                                "[IIS7.WebManager7.StopApplicationPool] Application Pool {0} worker process {1} not available",
                                pool, 
                                process.ProcessId);
                        }

                        // proc stays null when the lookup failed, so only a process that was found
                        // and is still running causes the timeout.
                        if (proc != null && !proc.HasExited)
                        {
                            IisTracer.Tracer.WriteVerbose(
                                "[IIS7.WebManager7.StopApplicationPool] Unable to stop Application Pool {0}, worker {1} still running", 
                                pool, 
                                proc.Id);
                            throw new TimeoutException(string.Format(Properties.Resources.ExMsgUnableToStopAppPool, pool));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This Method should not be used as it holds no significance in IIS7.
        /// </summary>
        /// <param name="application">Web Application Object.</param>
        [Obsolete("This Method should not be used as it holds no significance in IIS7.")]
        public override void SetAspNetWildcardMapping(IWebApplication application)
        {
        }

        /// <summary>
        /// Reload the state of the IIS Manager
        /// </summary>
        public override void Reload()
        {
            // Pools are reloaded before sites.
            this.ReloadApplicationPools();
            this.ReloadWebSites();
        }

        /// <summary>
        /// Gets the full physical path candidate that would belong to a specified 
        ///     virtual web application path.
        /// </summary>
        /// <param name="site">
        /// The target web site.
        /// </param>
        /// <param name="virtualPath">
        /// The virtual path of the target web application
        /// </param>
        /// <returns>
        /// A the physical path candidate for the target object.
        /// </returns>
        public override string GetDefaultFilePath(IWebSite site, string virtualPath)
        {
            // just cut off the master leaf
            List<string> dummyNameList;
            string remainingPath;
            string parentVirtualPath;
            string publishingFolderPath = WebSite7.GetDefaultFolderStructure(
                site, virtualPath, out dummyNameList, out remainingPath, out parentVirtualPath);
                
            return publishingFolderPath;
        }

        /// <summary>
        /// Create a new web application
        /// </summary>
        /// <param name="site">
        /// The <see cref="IWebSite"/> to hold the new web application.
        /// </param>
        /// <param name="virtualPath">
        /// The virtual path to create the new web application at.
        /// </param>
        /// <param name="folderPath">
        /// Specifies the physical path for the web app.
        /// If not specified, use the parent's root path
        /// If the named folder exists, the creation process will throw an exception
        /// </param>
        /// <returns>
        /// The created <see cref="IWebApplication"/> instance
        /// </returns>
        /// <exception cref="InvalidOperationException">
        /// If the virtual path name is invalid or taken or if the actual folder on hard-disk is not free
        /// </exception>
        public override IWebApplication CreateApplication(IWebSite site, string virtualPath, string folderPath)
        {
            List<string> subFolderStructure;
            string parentVirtualPath = string.Empty, remainingPath = string.Empty;

            if (site == null)
            {
                IisTracer.Tracer.WriteError("[IIS7.WebManager7.CreateApplication] The web site was not specified.");

                throw new ArgumentNullException("site");
            }

            subFolderStructure = new List<string>();
            string parentPhysicalPath = string.Empty;

            if (!WebSite7.CheckIfVirtualPathIsFree(site, virtualPath, ref subFolderStructure, 
                                        ref parentPhysicalPath, ref parentVirtualPath, 
                                        ref remainingPath))
            {
                string exMsg = string.Format(Properties.Resources.ExMsgUnavailableApplication,
                                                virtualPath, folderPath, site.Name);
                throw new InvalidOperationException(exMsg);
            }

            // An empty folderPath falls back to the physical path derived from the virtual path.
            if (String.IsNullOrEmpty(folderPath))
                folderPath = remainingPath;

            // The target folder must not exist yet. This prevents an application from taking over
            // a folder that is already on disk.
            if (Directory.Exists(folderPath))
            {
                IisTracer.Tracer.WriteError(
                    "[IIS7.WebManager7.CreateApplication] Specified physical path: {0} already exists.", folderPath);

                throw new InvalidOperationException(string.Format(
                        Properties.Resources.ExMsgUnavailablePhysicalPath, remainingPath, virtualPath));
            }
            // The last entry is dropped, so only the intermediate folders are created here; the
            // application's own folder is created after registration.
            subFolderStructure.RemoveAt(subFolderStructure.Count - 1);

            if (subFolderStructure.Count > 0)
            {
                // Each entry is a virtual fragment such as "/a/b", turned into a physical path by
                // swapping "/" for "\" and appending it to the parent's physical path. Folders
                // that already exist are skipped.
                var dummyFolderIterator = from path in subFolderStructure
                                          select string.Format("{0}{1}", parentPhysicalPath,
                                                               path.Replace(PathSeparator, @"\"))
                                              into dummyFolderName
                                              where !Directory.Exists(dummyFolderName)
                                              select dummyFolderName;

                foreach (string directory in dummyFolderIterator)
                    Directory.CreateDirectory(directory);
            }
            
            ServerManager serverManager = new ServerManager();
            using (serverManager)
            {
                Site iisSite = serverManager.GetIisSite(site.Id);
                if (iisSite == null)
                {
                    IisTracer.Tracer.WriteError("[IIS7.WebManager7.CreateApplication] Web Site: {0} was not found.", site.Id);
                    throw new ArgumentOutOfRangeException("site", string.Format(Properties.Resources.ExMsgWebSiteNotFound, site.Id));
                }

                Microsoft.Web.Administration.Application application = iisSite.Applications.Add(
                                                            virtualPath, folderPath);

                // Only a WebSite7 carries a default pool name; for any other IWebSite the pool is
                // left as IIS assigns it.
                WebSite7 webSite = site as WebSite7;
                if (webSite != null)
                    application.ApplicationPoolName = webSite.DefaultApplPoolName;

                IisTracer.Tracer.WriteVerbose(
                    "[IIS7.WebManager7.CreateApplication] Web application created at: {0}", virtualPath);

                if (!System.IO.Directory.Exists(folderPath))
                    System.IO.Directory.CreateDirectory(folderPath);

                // Location paths use the form "SiteName/virtual/path", which is why the site name
                // is joined to the virtual path with no separator.
                serverManager.SetApplicationDefaultAttributes(string.Format("{0}{1}", site.Name, virtualPath));

                foreach (string subDirectory in subFolderStructure)
                {
                    // When the parent is the site root "/", the fragment is already absolute.
                    // Otherwise it is joined to the parent, for example "/parent" + "/a" =
                    // "/parent/a".
                    var auxVirtualPath = parentVirtualPath.Equals(PathSeparator)
                                             ? subDirectory
                                             : (parentVirtualPath + subDirectory);
                    auxVirtualPath = string.Format("{0}{1}", site.Name, auxVirtualPath);
                    // Intermediate folders get anonymous auth so they can be reached between the
                    // parent and the new application.
                    serverManager.SetAuthFlags(auxVirtualPath, AuthFlags.Anonymous);
                }

                serverManager.CommitChanges();
            }

            // The returned object comes from the reloaded cache, not from the IIS object, so it
            // carries the same shape as all other cached applications.
            Reload();
            return FindApplication(site.Id, virtualPath);
        }


        /// <summary>
        /// Destroy an existing web application
        /// </summary>
        /// <param name="application">
        /// The web application to be destroyed
        /// </param>
        public override void DestroyApplication(IWebApplication application)
        {
            if (application == null)
            {
                IisTracer.Tracer.WriteError("[IIS7.WebManager7.DestroyApplication] The application to be destroyed must be specified.");

                throw new ArgumentNullException("application");
            }

            if (application.WebSite == null)
            {
                IisTracer.Tracer.WriteError("[IIS7.WebManager7.DestroyApplication] The applications web site property must be specified.");

                throw new ArgumentOutOfRangeException(
                    "application", string.Format(Properties.Resources.ExMsgImproperApplication, "Website"));
            }

            IisTracer.Tracer.WriteVerbose(
                "[IIS7.WebManager7.DestroyApplication] Site: '{0}' Application: '{1}'.", 
                                          (application.WebSite == null) ? "(null)" : application.WebSite.Name,
                                          application.VirtualPath);
            
            // Get the fresh state of the sites
            Reload();

            // The input is validated first, then looked up again in the fresh cache and validated
            // once more, so an application removed meanwhile is rejected here.
            WebApplication7.Validate(application);

            // Make sure that we still exist
            application = FindApplication(application.WebSite.Id, application.VirtualPath);

            WebApplication7.Validate(application);

            // Every application has its root virtual directory, so a count above 1 means there are
            // extra virtual directories.
            if (application.VirtualDirectories.Count > 1)
            {
                IisTracer.Tracer.WriteError(
                    "[IIS7.WebManager7.DestroyApplication] Cannot destroy application at: {0} as it has virtual directories.", application.VirtualPath);

                throw new ArgumentOutOfRangeException(
                    "application", string.Format(Properties.Resources.ExMsgCannotDeleteApplication, application.VirtualPath));
            }
            
            // make sure we're not a parent application
            if (application.WebSite.Applications.Any(
                                        otherApp => IsVirtualPathChild(application.VirtualPath, 
                                                                        otherApp.VirtualPath) &&
                                                        !(otherApp.VirtualPath.Equals(application.VirtualPath, 
                                                                        StringComparison.OrdinalIgnoreCase))))
            {
                IisTracer.Tracer.WriteError(
                    "[IIS7.WebManager7.DestroyApplication] Cannot destroy application at: {0} as it overlaps another web application.", application.VirtualPath);

                throw new ArgumentOutOfRangeException(
                    "application", string.Format(Properties.Resources.ExMsgCannotDeleteApplication, application.VirtualPath));
            }

            // The folder and virtual path are captured now because the application is removed from
            // IIS before folder cleanup runs.
            var appPath = application.Folder;
            var appVirtualPath = application.VirtualPath;

            using (var serverManager = new ServerManager())
            {
                var iisSite = serverManager.GetIisSite(application.WebSite.Id);

                if (iisSite == null)
                {
                    IisTracer.Tracer.WriteError("[IIS7.WebManager7.DestroyApplication] Web Site: {0} not found in the Server Manager.", application.VirtualPath);

                    throw new ArgumentOutOfRangeException(
                        "application", 
                        string.Format(Properties.Resources.ExMsgWebSiteNotFound, application.WebSite.Id));
                }

                // Only the first match is removed. Counting down keeps the indexes valid while
                // RemoveAt runs.
                for (int appIndex = iisSite.Applications.Count - 1; appIndex >= 0; appIndex--)
                    if (iisSite.Applications[appIndex].Path.Equals(application.VirtualPath,
                                                                   StringComparison.OrdinalIgnoreCase))
                    {
                        iisSite.Applications.RemoveAt(appIndex);
                        break;
                    }

                // Remove all location paths held in <location> in applicationhost.config
                var siteNamePath = string.Format("{0}{1}", application.WebSite.Name, application.VirtualPath);
                var config = serverManager.GetApplicationHostConfiguration();
                var locationPaths = config.GetLocationPaths();

                // Every location entry that ContainsLocation matches against
                // "SiteName/virtualPath" is deleted in the same commit as the application.
                foreach (var locationPath in locationPaths.Where(siteNamePath.ContainsLocation))
                {
                    serverManager.DeleteLocationPath(locationPath);
                }

                serverManager.CommitChanges();
                IisTracer.Tracer.WriteVerbose(
                    "[IIS7.WebManager7.DestroyApplication] Application at: '{0}' has been deleted from site '{1}'.", application.VirtualPath, application.WebSite.Name);
            }

            // Reload before the folder cleanup, because RemoveUnusedPhysicalFolders checks the
            // cached WebSites to see which folders are still in use.
            Reload();
            var webSite = FindSite(application.WebSite.Id);
            RemovePhysicalFoldersForApplication(webSite, appPath, appVirtualPath);

        }


        /// <summary>
        /// Removes all free-standing physical folders
        /// </summary>
        /// <param name="webSite">
        /// The <see cref="IWebSite"/> containing the application.
        /// </param>
        /// <param name="applicationFolder">
        /// The application's physical path.
        /// </param>
        /// <param name="applicationVirtualPath">
        /// The virtual path of the application.
        /// </param>
        /// <remarks>
        /// It's important to note that no locks on resources are acquired and a parallel delete 
        /// operation
        /// might throw exceptions. It means that our delete operation has failed. We don't apply special configurations for handling this specific case 
        /// because this is a tangent use-case.
        /// </remarks>
        public override void RemovePhysicalFoldersForApplication(IWebSite webSite, string applicationFolder, string applicationVirtualPath)
        {
            // GetDefaultFolderStructure is used to retrieve the physical paths and virtual locations 
            // that would be created for the application in consideration.

            var directories = new Dictionary<string, string>();
            directories.Add(applicationFolder, applicationVirtualPath);
            
            List<string> dummyNameList;
            string remainingPath;
            string parentPhysicalPath;

            WebSite7.GetDefaultFolderStructure(webSite, applicationVirtualPath, out dummyNameList, 
                                                        out remainingPath, out parentPhysicalPath);
            // The parent path is joined directly with fragments that begin with "\" after the
            // swap, so a trailing backslash is trimmed to avoid "\\".
            if (parentPhysicalPath.EndsWith(@"\"))
                parentPhysicalPath = parentPhysicalPath.TrimEnd(new[] { '\\' });

            foreach (string dummyName in dummyNameList)
            {
                var physicalPath = string.Format("{0}{1}", parentPhysicalPath, 
                                                           dummyName.Replace(PathSeparator, @"\"));
                string value;
                // Dictionary.Add throws on a duplicate key; this check skips an intermediate
                // folder that equals the application folder.
                if (!directories.TryGetValue(physicalPath, out value))
                    directories.Add(physicalPath, dummyName);
            }

            var directoryPaths = RemoveUnusedPhysicalFolders(directories);

            // remove all location paths for the folder analyzed above
            using (var serverManager = new ServerManager())
            {
                foreach (string virtualPath in directoryPaths)
                {
                    var locationPath = string.Format("{0}{1}", webSite.Name, virtualPath);
                    serverManager.DeleteLocationPath(locationPath);
                }

                serverManager.CommitChanges();
            }
        }


        /// <summary>
        /// Creates an application pool with specified <paramref name="appPoolName"/> at OS Level,
        /// with user information set to custom user. Delegates the work to
        /// WebAppPoolManager class.
        /// </summary>
        /// <param name="appPoolName">
        /// Application Pool Name
        /// </param>
        /// <param name="ntAccountName">
        /// account of nt user
        /// </param>
        /// <param name="password">
        /// password of nt user
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// If the <paramref name="appPoolName" /> is not specified.
        /// </exception>
        /// <exception cref="AppPoolAlreadyExistsException">
        /// If an app pool with given name already exists.
        /// </exception>
        public override IAppPool CreateAppPool(string appPoolName, string ntAccountName, string password)
        {
            if (String.IsNullOrEmpty(appPoolName))
            {
                IisTracer.Tracer.WriteError("[IIS7.WebManager7.CreateAppPool] The app pool name must be specified.");

                throw new ArgumentNullException("appPoolName", Properties.Resources.ExMsgUnspecifiedPoolName);
            }

            // Get the latest app pools
            ReloadApplicationPools();

            if (FindAppPool(appPoolName) != null)
            {
                IisTracer.Tracer.WriteError(
                    "[IIS7.WebManager7.CreateAppPool] An app pool with name: {0} already exists.", appPoolName);

                throw new AppPoolAlreadyExistsException(appPoolName);
            }

            using (var serverManager = new ServerManager())
            {
                serverManager.CreateAppPool(appPoolName, ntAccountName, password);
                serverManager.CommitChanges();
                serverManager.EnsureAppPoolStarted(appPoolName);
            }

            ReloadApplicationPools();
            // Returns the pool as read back from the server, not the values passed in.
            return FindAppPool(appPoolName);
        }

        /// <summary>
        /// Checks if the specified virtual path is already taken, without reloading the user state.
        /// </summary>
        /// <param name="siteId">
        /// The site in consideration.
        /// </param>
        /// <param name="virtualPath">
        /// The virtual path to be checked.
        /// </param>
        /// <returns>
        /// true if it's free, false otherwise.
        /// </returns>
        public override bool CheckIfVirtualPathIsFree(long siteId, string virtualPath)
        {
            if (siteId <= 0)
            {
                IisTracer.Tracer.WriteError("[IIS7.WebManager7.CheckIfVirtualPathIsFree] The site id must be >= 0.");

                throw new ArgumentOutOfRangeException("siteId", Properties.Resources.ExMsgWebSiteIdGtZero);
            }

            if (String.IsNullOrEmpty(virtualPath))
            {
                IisTracer.Tracer.WriteError("[IIS7.WebManager7.CheckIfVirtualPathIsFree] The virtual path must be specified");

                throw new ArgumentOutOfRangeException(
                    "virtualPath", Properties.Resources.ExMsgVirtualPathMustBeSpecified);
            }
            
            if (virtualPath.Equals(PathSeparator, StringComparison.OrdinalIgnoreCase))
            {
                IisTracer.Tracer.WriteError("[IIS7.WebManager7.CheckIfVirtualPathIsFree] '/' is not allowed for the virtual path parameter.");

                throw new ArgumentOutOfRangeException("virtualPath", Properties.Resources.ExMsgRootInUse);
            }
            
            var webSite = FindSite(siteId);

            if (webSite == null)
            {
                IisTracer.Tracer.WriteError("[IIS7.WebManager7.CheckIfVirtualPathIsFree] The site {0} does not exist.", siteId);
                return false;
            }

            var subFolderStructure = new List<string>();
            string parentPhysicalPath = string.Empty;
            string parentVirtualPath = string.Empty;
            string remainingPath = string.Empty;

            if (!WebSite7.CheckIfVirtualPathIsFree(webSite, virtualPath, ref subFolderStructure,
                                                    ref parentPhysicalPath, ref parentVirtualPath,
                                                    ref remainingPath))
                return false;

            // A path counts as free only if the folder it would map to does not exist yet, the
            // same rule CreateApplication applies.
            if (Directory.Exists(remainingPath))
            {
                IisTracer.Tracer.WriteError(
                    "[IIS7.WebManager7.CheckIfVirtualPathIsFree] The physical path: {0} is in use", remainingPath);
                return false;
            }
                

            return true;
        }

        /// <summary>
        /// Checks if ASP Net is installed on the system.
        /// </summary>
        /// <returns>
        /// True if it's install, false otherwise.
        /// </returns>
        public override bool GetAspNetEnabled()
        {
            bool aspNetInstalled;

            using (var aspNetRegistryKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\InetStp\Components", false))
            {
                if (aspNetRegistryKey == null)
                {
                    IisTracer.Tracer.WriteError("[IIS7.WebManager7.GetAspNetEnabled] The IIS7 components registry key could not be found!");

                    return false;
                }

                // The value is read as a DWORD; a missing value or one of another type counts as
                // not installed, and so does 0.
                int? val = aspNetRegistryKey.GetValue("ASPNET") as int?;
                aspNetInstalled = val.HasValue && val.Value != 0;
            }

            IisTracer.Tracer.WriteVerbose("[IIS7.WebManager7.GetAspNetEnabled] ASP Net installed: {0}", aspNetInstalled);
            
            return aspNetInstalled;
        }

        /// <summary>
        /// Removes <c>location</c> paths.
        /// </summary>
        /// <param name="webSite">
        /// The site holding the locations.
        /// </param>
        /// <param name="paths">
        /// List of paths to be removed. Must denote the IIS internal names of all paths, including 
        /// the site name. E.g: 'Default Web Site/UseMinenotfound'.
        /// </param>
        public override void RemoveLocationPaths(IWebSite webSite, IList<string> paths)
        {
            if (webSite == null)
            {
                throw new ArgumentNullException("webSite");
            }

            if (paths == null)
            {
                throw new ArgumentNullException("paths");
            }

            IisTracer.Tracer.WriteError("[IIS7.WebManager7.RemoveLocationPaths] Removing {0} paths", paths.Count);
            using (var serverManager = new ServerManager())
            {
                var config = serverManager.GetApplicationHostConfiguration();
                var locations = config.GetLocationPaths();
                foreach (var virtualPath in paths)
                {
                    if (!virtualPath.IsWellFormedVirtualPath())
                    {
                        IisTracer.Tracer.WriteError("[IIS7.WebManager7.RemoveLocationPaths] Path: '{0}' is not well formed.", virtualPath);
                        throw new ArgumentOutOfRangeException("paths", string.Format(Properties.Resources.ExMsgIllFormedVirtualPath, virtualPath));
                    }
                    
                    // test normalized path - outside args dictate that the format must be: '<site name>/<virtual-path>'
                    string normalizedLocationPath = string.Format("{0}{1}", webSite.Name, virtualPath);
                    // Existing location names are matched ignoring case.
                    if (!locations.Contains(normalizedLocationPath, StringComparer.OrdinalIgnoreCase))
                    {
                        continue;
                    }

                    IisTracer.Tracer.WriteError("[IIS7.WebManager7.RemoveLocationPaths] Removing path: '{0}'", normalizedLocationPath);
                    serverManager.DeleteLocationPath(normalizedLocationPath);
                }

                serverManager.CommitChanges();
            }

            IisTracer.Tracer.WriteVerbose("[IIS7.WebManager7.RemoveLocationPaths] Completed");
        }

        /// <summary>
        /// Removes all <c>location</c> paths associated with the given virtual path
        /// </summary>
        /// <param name="webSite">
        /// The site the locations are in
        /// </param>
        /// <param name="virtualPath">
        /// The virtual path that has locations to be removed
        /// </param>
        public override void RemoveLocationPathsForVirtualPath(IWebSite webSite, string virtualPath)
        {
            if (webSite == null)
            {
                throw new ArgumentNullException("webSite");
            }

            if (virtualPath == null)
            {
                throw new ArgumentNullException("virtualPath");
            }

            if (!virtualPath.IsWellFormedVirtualPath())
            {
                IisTracer.Tracer.WriteError("[IIS7.WebManager7.RemoveLocationPathsForVirtualPath] Path: '{0}' is not well formed.", virtualPath);
                throw new ArgumentOutOfRangeException("virtualPath", string.Format(Properties.Resources.ExMsgIllFormedVirtualPath, virtualPath));
            }
            
            string siteRelativeVirtualPath = string.Format("{0}{1}", webSite.Name, virtualPath);
            using (var serverManager = new ServerManager())
            {
                var config = serverManager.GetApplicationHostConfiguration();
                string[] locationPaths = config.GetLocationPaths();
                var locationQuery = locationPaths.Where(siteRelativeVirtualPath.ContainsLocation);
                foreach (var location in locationQuery)
                {
                    serverManager.DeleteLocationPath(location);
                }

                serverManager.CommitChanges();
            }
        }

        /// <summary>
        /// Checks whether the given virtual path is a child of another virtual path
        /// </summary>
        /// <param name="parentVirtualPath">
        /// The parent virtual path
        /// </param>
        /// <param name="childVirtualPath">
        /// The child virtual path
        /// </param>
        /// <returns>
        /// True if is child, false otherwise.
        /// </returns>
        private static bool IsVirtualPathChild(string parentVirtualPath, string childVirtualPath)
        {
            var parentVirtualPathAux = parentVirtualPath.Trim('/');
            string[] parent = parentVirtualPathAux.Split(new[] { PathSeparator }, 
                                                         StringSplitOptions.RemoveEmptyEntries);

            var childVirtualPathAux = childVirtualPath.Trim('/');
            string[] child = childVirtualPathAux.Split(new[] { PathSeparator }, 
                                                        StringSplitOptions.RemoveEmptyEntries);
            
            // A root parent always gives false, so the root application never counts as the parent
            // of other applications.
            if (!String.Equals(parentVirtualPath, "/"))
            {
                if (child.Length <= parent.Length)
                    return false;

                bool inequals = parent.Where((t, i) =>
                    !String.Equals(t, child[i], StringComparison.OrdinalIgnoreCase))
                    .Any();

                return !inequals;
            }
           
            return false;
        }


        /// <summary>
        /// Removes all physical directories that have no virtual application directly associated 
        /// with them.
        /// </summary>
        /// <param name="directories">
        /// Dictionary containing the physical path as key and it's associating virtual path as 
        ///     value.
        /// </param>
        /// <returns>
        /// All the virtual folders applications that had an unused physical folder
        /// </returns>
        private IEnumerable<string> RemoveUnusedPhysicalFolders(Dictionary<string, string> directories)
        {
            var foldersToBePruned = new List<string>();

            foreach (var kvp in directories)
            {
                foreach (var site in WebSites)
                {
                    bool exit = false;
                    foreach (var application in site.Applications)
                    {
                        if (application.VirtualPath.StartsWith(kvp.Value))
                        {
                            foldersToBePruned.Add(kvp.Key);
                            exit = true;
                            break;
                        }

                        var kvp1 = kvp;
                        if (application.VirtualDirectories.Any(
                            virtualDirectory =>
                            virtualDirectory.PhysicalPath.StartsWith(kvp1.Key) ||
                            virtualDirectory.VirtualPath.StartsWith(kvp1.Value)))
                        {
                            foldersToBePruned.Add(kvp.Key);
                            exit = true;
                            break;
                        }
                    }

                    if (exit)
                        break;
                }
            }

            foreach (var folderToBePruned in foldersToBePruned)
                directories.Remove(folderToBePruned);

            var directoryNames = directories.Keys.ToList();

            // make sure we sort such that the deepest directory is first in the list
            directoryNames.Sort(CompareDirectoryNames);
            directoryNames.Reverse();

            var removedVirtualPaths = new List<string>();

            // The query is lazy, so each folder is checked for contents only when it is reached,
            // after the deeper folders before it were deleted.
            var directoryQuery = from folderPath in directoryNames
                                 where Directory.Exists(folderPath)
                                 let folderPathCount = new { folder = folderPath, dirs = Directory.GetDirectories(folderPath) }
                                 let folderFileCount = new { folder = folderPathCount, files = Directory.GetFiles(folderPathCount.folder) }
                                 where !(folderFileCount.folder.dirs.Length > 0 ||
                                         folderFileCount.files.Length > 0)
                                 select folderFileCount.folder.folder;

            foreach (string physicalPath in directoryQuery)
            {
                IisTracer.Tracer.WriteVerbose(
                    "[IIS7.WebManager7.RemoveUnusedPhysicalFolders] Deleting directory: '{0}'.", physicalPath);
                // The non-recursive delete only ever removes an empty folder.
                Directory.Delete(physicalPath, false);
                // The returned virtual paths are used by the caller to remove the matching
                // location entries.
                removedVirtualPaths.Add(directories[physicalPath]);
            }

            IisTracer.Tracer.WriteVerbose(
                "[IIS7.WebManager7.RemoveUnusedPhysicalFolders] Deleted all the unassociated unlinked physical folders");

            return removedVirtualPaths;
        }

        /// <summary>
        /// Compares two directory names ordinally, ignoring case
        /// </summary>
        /// <param name="dir1Name">
        /// The first directory name
        /// </param>
        /// <param name="dir2Name">
        /// The second directory name
        /// </param>
        /// <returns>
        /// The result of the ordinal comparison of the lower-cased names
        /// </returns>
        private static int CompareDirectoryNames(string dir1Name, string dir2Name)
        {
            // Lowercasing both names makes the ordinal comparison ignore case.
            dir1Name = dir1Name.ToLower();
            dir2Name = dir2Name.ToLower();
            return string.CompareOrdinal(dir1Name, dir2Name);
        }

        /// <summary>
        /// Parses and converts the account from an Application Pool
        /// </summary>
        /// <param name="pool">
        /// The <see cref="ApplicationPool"/> object from which the account is to be parsed
        /// </param>
        /// <returns>
        /// account name
        /// 1. for built-in account, use the formats below
        ///     NetworkService, LocalService, LocalSystem or ApplicationPoolIdentity
        /// 2. for user-defined accounts use DOMAIN\USERNAME
        /// </returns>
        private static NTAccount ParseAppPoolAccount(ApplicationPool pool)
        {
            IisTracer.Tracer.WriteVerbose("[IIS7.WebManager.ParseAppPoolAccount] Start...");

            try
            {
                if (pool == null)
                {
                    IisTracer.Tracer.WriteVerbose(
                        "[IIS7.WebManager.ParseAppPoolAccount] Application pool is null, return null");
                    return null;
                }

                if (pool.ProcessModel == null)
                {
                    IisTracer.Tracer.WriteVerbose(
                        "[IIS7.WebManager.ParseAppPoolAccount] Failed to find the ProcessModel for app pool: '{0}', return null",
                        pool.Name);
                    return null;
                }

                var identityType = pool.ProcessModel.IdentityType;
                NTAccount identity = null;

                switch (identityType)
                {
                    case ProcessModelIdentityType.LocalSystem:
                        // Map to NT AUTHORITY\SYSTEM
                        const WellKnownSidType wellKnownSidTypeSystem = WellKnownSidType.LocalSystemSid;
                        var sidSystem = new SecurityIdentifier(wellKnownSidTypeSystem, null);
                        identity = (NTAccount)sidSystem.Translate(typeof(NTAccount));
                        break;

                    case ProcessModelIdentityType.LocalService:
                        // Map to NT AUTHORITY\Local Service
                        const WellKnownSidType wellKnownSidTypeLocalService = WellKnownSidType.LocalServiceSid;
                        var sidLocalService = new SecurityIdentifier(wellKnownSidTypeLocalService, null);
                        identity = (NTAccount)sidLocalService.Translate(typeof(NTAccount));
                        break;

                    case ProcessModelIdentityType.NetworkService:
                        // Map to NT AUTHORITY\Network Service
                        const WellKnownSidType wellKnownSidTypeNetworkService = WellKnownSidType.NetworkServiceSid;
                        var sidNetworkService = new SecurityIdentifier(wellKnownSidTypeNetworkService, null);
                        identity = (NTAccount)sidNetworkService.Translate(typeof(NTAccount));
                        break;

                    case ProcessModelIdentityType.SpecificUser:
                        var userName = pool.ProcessModel.UserName;
                        if (string.IsNullOrEmpty(userName))
                        {
                            IisTracer.Tracer.WriteVerbose(
                                "[IIS7.WebManager.ParseAppPoolAccount] Unable to find user: '{0}'", pool.ProcessModel.UserName);
                        }
                        else
                        {
                            identity = new NTAccount(userName);
                        }
                        break;

                    case ProcessModelIdentityType.ApplicationPoolIdentity:
                        // For example, a pool named "Shop" gives "IIS APPPOOL\Shop".
                        identity = new NTAccount(string.Format(ApplicationPoolIdentityFormat, pool.Name));
                        break;

                    default:
                        IisTracer.Tracer.WriteError(
                            "[IIS7.WebManager.ParseAppPoolAccount] The AppPoolIdentityType with value: '{0}' is unknown!", identityType);
                        break;
                }

                IisTracer.Tracer.WriteVerbose(
                    "[IIS7.WebManager.ParseAppPoolAccount] The user account for \"{0}\" is \"{1}\"",
                    pool.Name,
                    identity == null ? "null" : identity.Value);

                return identity;
            }
            catch (Exception e)
            {
                IisTracer.Tracer.WriteError(
                    "[IIS7.WebManager.ParseAppPoolAccount] Failed to parse the account name for an app pool due to the exception: \"{0}\"",
                    e.Message);

                throw;
            }
        }


        /// <summary>
        /// Convert the IIS internal enumeration <see cref="ProcessModelIdentityType" /> to the
        /// private enumeration <see cref="IdentityType" />
        /// </summary>
        /// <param name="pmIdentityType">
        /// The <see cref="ProcessModelIdentityType"/> to be converted
        /// </param>
        /// <returns>
        /// The converted <see cref="IdentityType"/> value
        /// </returns>
        private static IdentityType MapIdentityType(ProcessModelIdentityType pmIdentityType)
        {
            IdentityType type;

            switch (pmIdentityType)
            {
                case ProcessModelIdentityType.LocalService:
                    type = IdentityType.LocalService;
                    break;
                case ProcessModelIdentityType.LocalSystem:
                    type = IdentityType.LocalSystem;
                    break;
                case ProcessModelIdentityType.ApplicationPoolIdentity:
                    type = IdentityType.ApplicationPoolIdentity;
                    break;
                case ProcessModelIdentityType.NetworkService:
                    type = IdentityType.NetworkService;
                    break;
                case ProcessModelIdentityType.SpecificUser:
                    type = IdentityType.SpecificUser;
                    break;
                // Unknown identity types map to ApplicationPoolIdentity.
                default:
                    type = IdentityType.ApplicationPoolIdentity;
                    break;
            }

            return type;
        }

        /// <summary>
        /// Return the certificate for the given binding
        /// </summary>
        /// <param name="binding">
        /// The binding whose certificate is to be retrieved
        /// </param>
        /// <returns>
        /// The <see cref="X509Certificate2"/> for the specified binding
        /// </returns>
        private static X509Certificate2 GetServerCertificate(Binding binding)
        {
            if (binding.Protocol != Uri.UriSchemeHttps)
            {
                return null;
            }

            if (binding.CertificateHash == null)
            {
                return null;
            }

            StoreName storeName;
            if (!Util.TryParseStoreName(binding.CertificateStoreName, out storeName))
            {
                storeName = StoreName.My;
            }

            return Util.GetCertificate(storeName, StoreLocation.LocalMachine, Util.HashToThumbprint(binding.CertificateHash));
        }

        /// <summary>
        /// Return the hostname in the case we have a wildcard certificate binding
        /// </summary>
        /// <param name="wildcardhost">
        /// The wildcard certificate subject, e.g. *.domain.com
        /// </param>
        /// <returns>
        /// The hostname portion, e.g. machine.domain.com
        /// </returns>
        private static string GetWildcardHostname(string wildcardhost)
        {
            var localServer = ServerInfo.LocalServer;
            string hostName = localServer.Hostname;
            
            if (string.IsNullOrEmpty(hostName))
            {
                return null;
            }

            return hostName + wildcardhost.Substring(1); // Remove *
        }

        /// <summary>
        /// Extracts the NetBIOS machine name of 
        /// the local machine.
        /// </summary>
        /// <returns>
        /// The local machine name, e.g. OURMACHINE.
        /// </returns>
        private static string GetMachineHostName()
        {
            var localServer = ServerInfo.LocalServer;
            var hostName = localServer.Hostname;
            if (!string.IsNullOrEmpty(hostName))
            {
                return hostName;
            }

            return localServer.MachineName;
        }

        /// <summary>
        /// Creates an http binding mapping
        /// </summary>
        /// <param name="binding">binding data to map into the returned object</param>
        /// <returns>mapped object from input param</returns>
        private static IWebSiteBinding CreateHttpBinding(Binding binding)
        {
            if (binding == null)
            {
                IisTracer.Tracer.WriteError("[IIS7.WebManager7.CreateHttpBinding] The binding must be specified");

                throw new ArgumentNullException("binding");
            }

            if (binding.Protocol != Uri.UriSchemeHttp && binding.Protocol != Uri.UriSchemeHttps)
            {
                IisTracer.Tracer.WriteError(
                    "[IIS7.WebManager7.CreateHttpBinding] The binding protocol is invalid: {0}, must be http ot https",
                    binding.Protocol);

                throw new ArgumentOutOfRangeException("binding");
            }

            var protocol = binding.Protocol;
            X509Certificate2 cert = (binding.Protocol == Uri.UriSchemeHttps) ? GetServerCertificate(binding) : null;

            // See where we can get our hostname from
            string hostname = null;
            WebSiteBindingHostnameSource hostnameSource = WebSiteBindingHostnameSource.None;
            
            if (binding.Protocol == Uri.UriSchemeHttps)
            {
                if (cert != null)
                {
                    hostname = cert.GetNameInfo(X509NameType.DnsName, false);
                    if (!string.IsNullOrEmpty(hostname) && hostname.StartsWith("*"))
                    {
                        hostname = GetWildcardHostname(hostname);
                    }

                    hostnameSource = WebSiteBindingHostnameSource.Certificate;
                }
                else
                {
                    // Foldback to http as we don't have a cert
                    protocol = Uri.UriSchemeHttp;
                }
            }
            
            if (string.IsNullOrEmpty(hostname) && !string.IsNullOrEmpty(binding.Host))
            {
                hostname = binding.Host;
                hostnameSource = WebSiteBindingHostnameSource.Binding;
            }

            // A bracketed host such as "[::1]" is stored without the brackets.
            if (!string.IsNullOrEmpty(hostname) && hostname.StartsWith("[") && hostname.EndsWith("]"))
            {
                hostname = hostname.Substring(1, hostname.Length - 2); // Remove [ and ]
            }

            if (string.IsNullOrEmpty(hostname))
            {
                hostname = GetMachineHostName();
                hostnameSource = WebSiteBindingHostnameSource.MachineName;
            }

            // Building the Uri validates the host and port. For example, "http", "web01" and port
            // 8080 give the authority "web01:8080".
            Uri uri = new Uri(
                string.Format(
                    "{0}{1}{2}:{3}",
                    protocol, // We have to replace the protocol as we be could have falled back to http
                    Uri.SchemeDelimiter,
                    hostname.Contains(":") ? "[" + hostname + "]" : hostname, // IPv6 needs its brackets back
                    binding.EndPoint.Port));
            string baseUrl = string.Format("{0}{1}{2}", binding.Protocol, Uri.SchemeDelimiter, uri.Authority);

            IisTracer.Tracer.WriteVerbose(
                "[IIS7.WebManager7.CreateHttpBinding] Binding information created - Info: \"{0}\" Protocol: \"{1}\" Host: \"{2}\" HostSource: \"{3}\" Port: \"{4}\" BaseURL: \"{5}\"",
                binding.BindingInformation,
                binding.Protocol,
                hostname,
                hostnameSource,
                binding.EndPoint.Port,
                baseUrl);

            return new WebSiteBindingBase
            {
                Information = binding.BindingInformation,
                Protocol = binding.Protocol,
                Host = hostname,
                HostSource = hostnameSource,
                Port = (uint)binding.EndPoint.Port,
                BaseUrl = baseUrl,
                Certificate = cert
            };
        }

        /// <summary>
        /// Returns a bindings collection for a given site
        /// </summary>
        /// <param name="site">site to retrieve bindings for</param>
        /// <returns>bindings for the site</returns>
        private static IList<IWebSiteBinding> GetSiteBindingCollection(Site site)
        {
            // Only http and https bindings are mapped; CreateHttpBinding throws on any other
            // protocol.
            var bindingList = (from binding in site.Bindings
                               where (binding.Protocol == Uri.UriSchemeHttp) || (binding.Protocol == Uri.UriSchemeHttps)
                               select CreateHttpBinding(binding)).ToList();
            return bindingList;
        }

        /// <summary>
        /// Returns the virtual directories collection for a given application
        /// </summary>
        /// <param name="application">instance to examine, mustn't be null</param>
        /// <returns>collection of virtual directories, might be empty list</returns>
        private static List<IVirtualDirectory> GetVirtualDirectories(Microsoft.Web.Administration.Application application)
        {
            if (application == null)
            {
                IisTracer.Tracer.WriteError("[IIS7.WebManager7.GetVirtualDirectories] The web application must be specified.");

                throw new ArgumentNullException("application");
            }

            var virtualDirCollection = from VirtualDirectory virtualDirectory in application.VirtualDirectories
                                       select new VirtualDirectoryBase
                                              {
                                                  VirtualPath = virtualDirectory.Path,
                                                  PhysicalPath = virtualDirectory.PhysicalPath,
                                                  AbsoluteVirtualPath = string.Format(
                                                      "{0}{1}",
                                                        application.Path.Equals(PathSeparator) ? string.Empty : application.Path,
                                                        virtualDirectory.Path.Equals(PathSeparator) ? string.Empty : virtualDirectory.Path)
                                              };
            return virtualDirCollection.Cast<IVirtualDirectory>().ToList();
        }

        /// <summary>
        /// Returns the default IIS application pool name for a given site
        /// </summary>
        /// <param name="site">site to check</param>
        /// <returns>the default application pool name in IIS, or empty string if it's not available</returns>
        private static string GetDefaultAppPoolName(Site site)
        {
            if (site == null)
            {
                IisTracer.Tracer.WriteError("[IIS7.WebManager7.GetDefaultAppPoolName] The web site must be specified.");

                throw new ArgumentNullException("site");
            }

            // The root application "/" holds the site's default pool; a site without one gives an
            // empty string.
            var app = site.Applications.FirstOrDefault(app1 => app1.Path.Equals(PathSeparator, StringComparison.Ordinal));
            if (app == null)
                return string.Empty;

            return app.ApplicationPoolName;
        }

        /// <summary>
        /// Returns the physical path to the root application associated with a site
        /// </summary>
        /// <param name="application">application to check</param>
        /// <returns>the physical path to the root application, or empty string if it's not available</returns>
        private static string GetRootPhysicalPath(Microsoft.Web.Administration.Application application)
        {
            if (application == null)
            {
                IisTracer.Tracer.WriteError("[IIS7.WebManager7.GetRootPhysicalPath] The application must be specified.");

                throw new ArgumentNullException("application");
            }

            var rootApp = application.VirtualDirectories.FirstOrDefault
                                                        (virtualDir => virtualDir.Path  == PathSeparator);
            if (rootApp == null)
                return string.Empty;

            // Environment variables in the configured path, such as %SystemDrive%, are expanded
            // here.
            return Environment.ExpandEnvironmentVariables(rootApp.PhysicalPath);            
        }

        /// <summary>
        /// Extracts the friendly name for an application based on its application path
        /// </summary>
        /// <param name="path">application path of the application</param>
        /// <param name="defaultName">
        /// the site's name, useful if the application has a default (unnamed) virtual directory
        /// </param>
        private static string GetAppNameFromAppPath(string path, string defaultName)
        {
            // For example, "/a/b" gives "b", and "/" gives the site name.
            var parts = path.Split(new[] { PathSeparator }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
                return defaultName;
            
            return parts[parts.Length - 1];
        }

        /// <summary>
        /// Returns a collection of web applications given a site
        /// </summary>
        /// <param name="site">site to extract web applications from</param>
        /// <param name="parentWebSite">
        /// the parent web site, that could not be extracted from site because it wasn't initialized yet.
        /// </param>
        /// <returns>the collection of web applications</returns>
        private static List<IWebApplication> GetWebApplications(Site site, IWebSite parentWebSite)
        {
            if (site == null)
            {
                IisTracer.Tracer.WriteError("[IIS7.WebManager7.GetWebApplications] The web site must be specified");

                throw new ArgumentNullException("site");
            }

            if (parentWebSite == null)
            {
                IisTracer.Tracer.WriteError("[IIS7.WebManager7.GetWebApplications] The parent web site must be specified");

                throw new ArgumentNullException("parentWebSite");
            }

            // Each application gets the WebSite7 being built, because that site is not in the
            // cached list yet.
            var applicationsCollection = from Microsoft.Web.Administration.Application application in site.Applications
                                         select new WebApplication7
                                                {
                                                    WebSite = parentWebSite,
                                                    AppPool = application.ApplicationPoolName,
                                                    VirtualPath = application.Path,
                                                    Name = GetAppNameFromAppPath(application.Path, site.Name),
                                                    VirtualDirectories = GetVirtualDirectories(application),
                                                    Folder = GetRootPhysicalPath(application)
                                                };
            return applicationsCollection.Cast<IWebApplication>().ToList();
        }

        /// <summary>
        /// Create the virtual directory for the selected application.
        /// Throws exception when the application is not found, or virtual path is invalid,
        ///    or we cannot create the virtual directory
        /// </summary>
        /// <param name="webApp">
        ///     Web application that will include the virtual directory when created
        /// </param>
        /// <param name="virtualPath">
        ///     Virtual path of the requested directory
        /// </param>
        /// <param name="physicalPath">
        ///     Physical path of the requested directory
        /// </param>
        /// <returns>
        /// The virtual directory that was created
        /// </returns>
        public override IVirtualDirectory CreateVirtualDirectory(IWebApplication webApp, string virtualPath, string physicalPath)
        {
            if (webApp == null)
            {
                IisTracer.Tracer.WriteError("[IIS7.WebManager7.CreateVirtualDirectory] The web application must be specified");

                throw new ArgumentNullException("webApp");
            }

            if (!virtualPath.IsWellFormedVirtualPath())
            {
                IisTracer.Tracer.WriteError(
                    "[IIS7.WebManager7.CreateVirtualDirectory] The virtual path: {0} is not well formed", virtualPath);

                throw new ArgumentOutOfRangeException("virtualPath");
            }

            if(PathSeparator.Equals(virtualPath))
            {
                IisTracer.Tracer.WriteError("[IIS7.WebManager7.CreateVirtualDirectory] The virtual path: '/' is not allowed");

                throw new ArgumentOutOfRangeException("virtualPath");
            }
            
            if (String.IsNullOrEmpty(physicalPath) || !Path.IsPathRooted(physicalPath))
            {
                IisTracer.Tracer.WriteError(
                    "[IIS7.WebManager7.CreateVirtualDirectory] The physical path: {0} in invalid", physicalPath);

                throw new ArgumentOutOfRangeException("physicalPath");
            }

            ReloadWebSites();
            IWebApplication webApplication = FindApplication(webApp.WebSite.Id, webApp.VirtualPath);
            if (webApplication == null)
            {
                IisTracer.Tracer.WriteError(
                    "[IIS7.WebManager7.CreateVirtualDirectory] Could not find web application at: {0} in site: {1}", 
                    webApp.VirtualPath, 
                    webApp.WebSite.Name);

                throw new ArgumentOutOfRangeException(
                    "webApp", 
                    string.Format(Properties.Resources.ExMsgAppNotFound, webApp.VirtualPath, webApp.WebSite.Name));
            }

            using (var serverManager = new ServerManager())
            {
                serverManager.CreateVirtualDirectory(webApp, virtualPath, physicalPath);

                serverManager.CommitChanges();
            }

            ReloadWebSites();

            var webApp2 = FindApplication(webApp.WebSite.Id, webApp.VirtualPath);
            // First throws if the directory is not found after the reload.
            var virtualDir = webApp2.VirtualDirectories.First(x => x.VirtualPath.Equals(virtualPath));

            webApp.VirtualDirectories.Add(virtualDir);

            return virtualDir;
        }

        /// <summary>
        /// Destroys the virtual directory for the specified web application.
        /// </summary>
        /// <remarks>
        /// No error is returned if the virtual path doesn't actually map to a virtual directory
        /// </remarks>
        /// <param name="webApp">
        /// Web application
        /// </param>
        /// <param name="virtualPath">
        /// Virtual path of the web application
        /// </param>
        public override void DestroyVirtualDirectory(IWebApplication webApp, string virtualPath)
        {
            if (webApp == null)
            {
                IisTracer.Tracer.WriteError("[IIS7.WebManager7.DestroyVirtualDirectory] The web application must be specified");

                throw new ArgumentNullException("webApp");
            }

            if (webApp.WebSite == null)
            {
                IisTracer.Tracer.WriteError("[IIS7.WebManager7.DestroyVirtualDirectory] The web application site property must be specified");

                throw new ArgumentOutOfRangeException("webApp");
            }

            if (!virtualPath.IsWellFormedVirtualPath())
            {
                IisTracer.Tracer.WriteError(
                    "[IIS7.WebManager7.DestroyVirtualDirectory] The virtual path: {0} is not well formed", virtualPath);

                throw new ArgumentOutOfRangeException("virtualPath");
            }

            if (PathSeparator.Equals(virtualPath))
            {
                IisTracer.Tracer.WriteError("[IIS7.WebManager7.DestroyVirtualDirectory] The virtual path: '/' is not allowed");

                throw new ArgumentOutOfRangeException("virtualPath");
            }

            ReloadWebSites();
            IWebApplication webApplication = FindApplication(webApp.WebSite.Id, webApp.VirtualPath);

            if (webApplication == null)
            {
                IisTracer.Tracer.WriteError(
                    "[IIS7.WebManager7.DestroyVirtualDirectory] The web application could not be found at: {0} in site {1}",
                    webApp.VirtualPath,
                    webApp.WebSite.Name);

                throw new ArgumentOutOfRangeException(
                    "webApp", 
                    string.Format(Properties.Resources.ExMsgAppNotFound, webApp.VirtualPath, webApp.WebSite.Name));
            }

            var webAppVirtualDirectory = webApp.VirtualDirectories.FirstOrDefault(x => x.VirtualPath.Equals(virtualPath));            
            if (webAppVirtualDirectory != null)
            {
                using (var serverManager = new ServerManager())
                {
                    serverManager.DestroyVirtualDirectory(webApp, virtualPath);
                    serverManager.CommitChanges();
                }
            }

            ReloadWebSites();

            if(webAppVirtualDirectory != null)
                webApp.VirtualDirectories.Remove(webAppVirtualDirectory);
        }

        /// <summary>
        /// Reload the state of the Application Pools
        /// </summary>
        private void ReloadApplicationPools()
        {
            // The cache is cleared first, so a failure while reading leaves it partly filled.
            AppPools.Clear();

            using (var sm = new ServerManager())
            {
                foreach (ApplicationPool appPool in sm.ApplicationPools)
                {
                    AppPools.Add(new AppPoolBase
                                        {
                                            Name = appPool.Name, 
                                            Account = ParseAppPoolAccount(appPool), 
                                            IdentityType = MapIdentityType(appPool.ProcessModel.IdentityType), 
                                            ManagedRuntimeVersion = appPool.ManagedRuntimeVersion
                                        });
                }
            }
        }

        /// <summary>
        /// Reset the local list of web sites with a fresh copy
        /// </summary>
        private void ReloadWebSites()
        {
            WebSites.Clear();

            using (var sm = new ServerManager())
            {
                foreach (Site s in sm.Sites)
                {
                    // At this point only care about web sites that are up and running
                    if (!s.IsWebSite() || !s.IsRunning())
                    {
                        IisTracer.Tracer.WriteVerbose(
                            "Site: {0} : [{1}] is not a web site or is not running and will be ignored...", s.Id, s.Name);
                        continue;
                    }

                    var webSite = new WebSite7
                    {
                        Name = s.Name,
                        Id = s.Id,
                        Bindings = GetSiteBindingCollection(s),
                        DefaultApplPoolName = GetDefaultAppPoolName(s),
                        PhysicalPath =
                                s.Applications.Select(GetRootPhysicalPath).FirstOrDefault(
                                    physicalPath => !string.IsNullOrEmpty(physicalPath))
                    };

                    webSite.Applications = GetWebApplications(s, webSite);

                    WebSites.Add(webSite);
                }
            }
        }
    }
}
