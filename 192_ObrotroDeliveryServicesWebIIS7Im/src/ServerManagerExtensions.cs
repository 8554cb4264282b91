/*
 * Extension methods on an IIS ServerManager that edit applicationHost configuration for a location
 * path (authentication, default documents, directory browsing, handlers), create application pools
 * and add or remove virtual directories. SetApplicationDefaultAttributes builds on
 * SetDefaultDocuments and SetAuthFlags, CreateAppPool relies on ValidateNTAccount to pick the
 * identity type, and the virtual directory methods find their target through GetIisApplication.
 * EnsureAppPoolStarted reads the pool state through WaitForState, then starts the pool and polls
 * it with WaitForAppPool. No method here calls CommitChanges, so configuration changes take effect
 * only when the caller commits the ServerManager.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Threading;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Web.IIS7.Properties;
using Obrotro.DeliveryServices.Web.IISInterfaces;
using Obrotro.DeliveryServices.Web.IISInterfaces.Diagnostics;
using Microsoft.Web.Administration;

namespace Obrotro.DeliveryServices.Web.IIS7.Impl
{
    /// <summary>
    /// Common extensions to the ServerManager object in IIS7
    /// </summary>
    public static class ServerManagerExtensions
    {
        /// <summary>
        /// Section paths passed to GetSection together with a location path. Each authentication
        /// section has an "enabled" attribute, which SetAuthFlags writes.
        /// </summary>
        public const string AuthAnonymousNode = "system.webServer/security/authentication/anonymousAuthentication";
        public const string AuthBasicNode = "system.webServer/security/authentication/basicAuthentication";
        public const string AuthNTLMNode = "system.webServer/security/authentication/windowsAuthentication";
        public const string AuthMD5Node = "system.webServer/security/authentication/digestAuthentication";
        public const string AuthClientCertificateNode = "system.webServer/security/authentication/clientCertificateMappingAuthentication";
        public const string AuthIISClientCertificateNode = "system.webServer/security/authentication/iisClientCertificateMappingAuthentication";
        public const string AccessSslNode = "system.webServer/security/access";
        /// <summary>
        /// Written to the access section's sslFlags when certificate authentication is requested:
        /// SSL is required and a client certificate must be presented.
        /// </summary>
        public const string AuthCertificateSslSettings = "Ssl, SslNegotiateCert, SslRequireCert";
        public const string Enabled = "enabled";
        public const string SslFlags = "sslFlags";
        public const string Value = "value";
        public const string ShowFlags = "showFlags";
        public const string AccessPolicy = "accessPolicy";
        public const string EnableParentPaths = "enableParentPaths";       
        /// <summary>
        /// Exact virtual path that both virtual directory methods reject. The comparison is
        /// ordinal.
        /// </summary>
        public const string RootPath = "/";
        /// <summary>
        /// Managed runtime used by the CreateAppPool overload that takes no runtime version.
        /// </summary>
        public const string AspNet2ManagedRuntimeVersion = "v2.0";
        /// <summary>
        /// Handler access policy applied by SetApplicationDefaultAttributes.
        /// </summary>
        private const string ApplicationAccessPolicy = "Read, Execute, Script";
        /// <summary>
        /// Account-name prefix that marks an application pool identity, such as "IIS APPPOOL\Name".
        /// CreateAppPool removes this prefix and the one separator character after it.
        /// </summary>
        public const string ApplicationPoolAuthority = "IIS APPPOOL";

        /// <summary>
        /// Set the auth flags on the path.
        /// </summary>
        /// <param name="serverManager"></param>
        /// <param name="path"></param>
        /// <param name="flags"></param>
        public static void SetAuthFlags(this ServerManager serverManager, string path, AuthFlags flags)
        {
            // The flags are decoded once, so the trace line and the section writes below use the
            // same values.
            var anon = flags.IsAnonymousEnabled();
            var basic = flags.IsBasicEnabled();
            var md5 = flags.IsMD5Enabled();
            var ntlm = flags.IsNTLMEnabled();
            var certificate = flags.IsCertificateEnabled();

            IisTracer.Tracer.WriteVerbose("[IIS7.ServerManager.SetAuthFlags] Path: {0} Flags: [Anonymous:{1}] [Basic:{2}] [MD5:{3}] [NTLM:{4}] [Certificate:{5}]", path, anon, basic, md5, ntlm, certificate);

            // Every section fetched with a path below targets the location element for that path
            // in applicationHost configuration.
            var configuration = serverManager.GetApplicationHostConfiguration();

            var anonymousSection = configuration.GetSection(AuthAnonymousNode, path);
            // Anonymous stays on whenever certificate auth is requested. For example, Certificate
            // alone gives anonymous true and basic, digest and Windows false.
            anonymousSection[Enabled] = anon || certificate;

            var basicSection = configuration.GetSection(AuthBasicNode, path);
            basicSection[Enabled] = basic;

            var md5Section = configuration.GetSection(AuthMD5Node, path);
            md5Section[Enabled] = md5;

            var ntlmSection = configuration.GetSection(AuthNTLMNode, path);
            ntlmSection[Enabled] = ntlm;

            var certSection = configuration.GetSection(AuthClientCertificateNode, path);
            // Both client certificate mapping sections are disabled whatever the flags say.
            // Certificate use is expressed only through sslFlags below.
            certSection[Enabled] = false;

            var iisCertSection = configuration.GetSection(AuthIISClientCertificateNode, path);
            iisCertSection[Enabled] = false;

            // Without the certificate flag, sslFlags is left untouched, so a value written by an
            // earlier call for this path stays in place.
            if (certificate)
            {
                var sslSection = configuration.GetSection(AccessSslNode, path);
                sslSection[SslFlags] = AuthCertificateSslSettings;
            }

            IisTracer.Tracer.WriteVerbose("[IIS7.ServerManager.SetAuthFlags] completed.");
        }

        /// <summary>
        /// Get the IIS site with site ID.
        /// </summary>
        /// <param name="serverManager"></param>
        /// <param name="siteId"></param>
        /// <returns></returns>
        public static Site GetIisSite(this ServerManager serverManager, long siteId)
        {
            // Returns the first site whose Id equals siteId, or null when none matches.
            return (from site in serverManager.Sites where siteId== site.Id select site).FirstOrDefault();
        }

        /// <summary>
        /// Get the IIS application.
        /// </summary>
        /// <param name="serverManager"></param>
        /// <param name="webApplication"></param>
        /// <returns></returns>
        public static Application GetIisApplication(this ServerManager serverManager, IWebApplication webApplication)
        {
            // Selects the site whose Id equals the web application's site Id, then the application
            // whose path equals its VirtualPath, ignoring case. Returns null if either is missing.
            return (from site in serverManager.Sites where webApplication.WebSite.Id == site.Id from application in site.Applications where application.Path.Equals(webApplication.VirtualPath, StringComparison.OrdinalIgnoreCase) select application).FirstOrDefault();
        }

        /// <summary>
        /// Set the default documents.
        /// </summary>
        /// <param name="serverManager"></param>
        /// <param name="path"></param>
        /// <param name="defaultDocuments"></param>
        public static void SetDefaultDocuments(this ServerManager serverManager, string path, System.Collections.Generic.IEnumerable<string> defaultDocuments)
        {
            var configuration = serverManager.GetApplicationHostConfiguration();
            var defaultDocumentSection = configuration.GetSection("system.webServer/defaultDocument", path);
            // A null sequence only sets enabled to false. The existing files collection is left as
            // it was.
            if (defaultDocuments == null)
            {
                IisTracer.Tracer.WriteInformation("[IIS7.ServerManager.SetDefaultDocuments] Disabling default documents for Path: '{0}'", path);
                defaultDocumentSection[Enabled] = false;
                return;
            }

            var filesCollection = defaultDocumentSection.GetCollection("files");
            // Clearing first makes the given sequence replace the list rather than extend it.
            // Documents are added in enumeration order.
            filesCollection.Clear();

            var count = 0;
            foreach (var doc in defaultDocuments)
            {
                var result = filesCollection.CreateElement("add");
                result[Value] = doc;
                filesCollection.Add(result);
                count++;
            }

            // An empty sequence leaves the list cleared and default documents disabled.
            // ["index.html", "default.aspx"] gives two add elements and enabled true.
            defaultDocumentSection[Enabled] = count > 0;
        }

        /// <summary>
        /// Set the default attributes required by an XA application.
        /// </summary>
        /// <param name="serverManager"></param>
        /// <param name="path"></param>
        public static void SetApplicationDefaultAttributes(this ServerManager serverManager, string path)
        {
            IisTracer.Tracer.WriteVerbose("[IIS7.ServerManager.SetApplicationDefaultAttributes] Path: '{0}'", path);

            var configuration = serverManager.GetApplicationHostConfiguration();
            
            // Directory browsing is turned off. The show flags are still written, so they are
            // already in place if browsing is enabled later.
            var directoryBrowse = configuration.GetSection("system.webServer/directoryBrowse", path);
            directoryBrowse[Enabled] = false;
            directoryBrowse[ShowFlags] = "Date, Time, Size, Extension";

            var handlers = configuration.GetSection("system.webServer/handlers", path);
            handlers[AccessPolicy] = ApplicationAccessPolicy;

            var asp = configuration.GetSection("system.webServer/asp", path);
            asp[EnableParentPaths] = false;

            // Passing null disables default documents for the path but leaves any configured file
            // list untouched.
            SetDefaultDocuments(serverManager, path, null);
            // Anonymous-only authentication: basic, digest and Windows are disabled, both
            // certificate mapping sections are disabled, and sslFlags is not changed.
            SetAuthFlags(serverManager, path, AuthFlags.Anonymous);

            IisTracer.Tracer.WriteVerbose("[IIS7.ServerManager.SetApplicationDefaultAttributes] Completed");
        }        

        /// <summary>
        /// Delete a location path
        /// </summary>
        /// <param name="serverManager"></param>
        /// <param name="path"></param>
        public static void DeleteLocationPath(this ServerManager serverManager, string path)
        {
            IisTracer.Tracer.WriteVerbose("[IIS7.ServerManager.DeleteLocationPath] Path: '{0}'", path);

            var configuration = serverManager.GetApplicationHostConfiguration();
            // Removes the path's location element, and with it every setting stored under it, from
            // the in-memory applicationHost configuration.
            configuration.RemoveLocationPath(path);

            IisTracer.Tracer.WriteVerbose("[IIS7.ServerManager.DeleteLocationPath] Completed");
        }

        /// <summary>
        /// Create a new app pool
        /// </summary>
        /// <param name="serverManager"></param>
        /// <param name="appPoolName"></param>
        /// <param name="ntAccountName"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public static ApplicationPool CreateAppPool(this ServerManager serverManager, string appPoolName, string ntAccountName, string password)
        {
            // Delegates to the full overload with the "v2.0" managed runtime.
            return CreateAppPool(serverManager, appPoolName, ntAccountName, password, AspNet2ManagedRuntimeVersion);
        }

        /// <summary>
        /// Create a new app pool
        /// </summary>
        /// <param name="serverManager"></param>
        /// <param name="appPoolName"></param>
        /// <param name="ntAccountName"></param>
        /// <param name="password"></param>
        /// <param name="managedRuntimeVersion"></param>
        /// <returns></returns>
        public static ApplicationPool CreateAppPool(this ServerManager serverManager, string appPoolName, string ntAccountName, string password, string managedRuntimeVersion)
        {
            IisTracer.Tracer.WriteVerbose("[IIS7.ServerManager.CreateAppPool] AppPool: {0} Account: {1} Managed Runtime: {2}", appPoolName, ntAccountName, managedRuntimeVersion);

            // Both name checks run before anything is added, so a failure here leaves
            // ApplicationPools unchanged.
            if (string.IsNullOrEmpty(appPoolName))
            {
                IisTracer.Tracer.WriteError("[IIS7.ServerManager.CreateAppPool] The AppPool name was not specified");
                throw new ArgumentNullException("appPoolName", Resources.ExMsgUnspecifiedPoolName);
            }

            if (string.IsNullOrEmpty(ntAccountName))
            {
                IisTracer.Tracer.WriteError("[IIS7.ServerManager.CreateAppPool] The account was not specified");
                throw new ArgumentNullException("ntAccountName", Resources.ExMsgUnspecifiedUserAccount);
            }

            ProcessModelIdentityType appPoolIdentityType;
            NTAccount account = null;

            // Case-insensitive check for the application pool identity form. Any other name is
            // resolved as a Windows account instead.
            var isApplicationPoolAccountSpecified = ntAccountName.StartsWith(ApplicationPoolAuthority, StringComparison.OrdinalIgnoreCase);
            if (isApplicationPoolAccountSpecified)
            {
                // We support obtaining the IIS app pool identity as the account name, for example when you create a new app pool
                // in IIS7 UI, there are options to specify a pre-defined account, a specific user account or app pool identity.
                // If you specify identity as what is demonstrated below, then you are specifying the same app pool for the identity.  There is
                // no need to specify a password since the app pool will automatically have the permissions it requires to set its identity.  You
                // cannot specify a different app pool for the identity as that would not be allowed.                
                var accountAppPool = ntAccountName.Substring(ApplicationPoolAuthority.Length + 1);
                // The name after the prefix and its separator must be this same pool. "IIS
                // APPPOOL\Sales" gives "Sales", which is accepted only when appPoolName is
                // "Sales", ignoring case.
                if (!accountAppPool.Equals(appPoolName, StringComparison.OrdinalIgnoreCase))
                {
                    IisTracer.Tracer.WriteError("[IIS7.ServerManager.CreateAppPool] The account {0} was not an app pool identity.", ntAccountName);
                    throw new ArgumentOutOfRangeException("ntAccountName", string.Format(Resources.ExMsgInvalidAccountForAppPoolIdentity, ntAccountName, appPoolName));
                }
                // No account object is kept and the password is not used for this identity.
                appPoolIdentityType = ProcessModelIdentityType.ApplicationPoolIdentity;
            }
            else
            {
                // Validate the account for specifics
                account = ValidateNTAccount(ntAccountName, password, out appPoolIdentityType);
            }
            // All validation has passed at this point, so the pool is added only for a usable
            // identity. The settings below change the new pool object.
            var appPool = serverManager.ApplicationPools.Add(appPoolName);

            // Apply all our settings
            appPool.AutoStart = true;

            // Use CPU settings from our schema
            appPool.Cpu.Action = ProcessorAction.NoAction;
            // A limit of 0 with NoAction and a zero reset interval applies no CPU throttling to
            // the pool.
            appPool.Cpu.Limit = 0;
            appPool.Cpu.ResetInterval = TimeSpan.Zero;

            // Use the integrated pipeline mode
            appPool.ManagedPipelineMode = ManagedPipelineMode.Integrated;

            // Use the managed runtime version
            appPool.ManagedRuntimeVersion = managedRuntimeVersion;

            // Use Process Model settings from our schema
            appPool.ProcessModel.IdleTimeout = TimeSpan.Zero;

            // Set the process model identity type
            if (appPoolIdentityType == ProcessModelIdentityType.SpecificUser)
            {
                // ValidateNTAccount returns SpecificUser only together with a resolved account and
                // a non-empty password.
                appPool.ProcessModel.IdentityType = ProcessModelIdentityType.SpecificUser;
                if (account == null)
                {
                    IisTracer.Tracer.WriteError("[IIS7.ServerManager.CreateAppPool] The account was null??");
                    throw new ArgumentNullException();
                }
                // Value is the account name as it was passed in, not the translated SID.
                appPool.ProcessModel.UserName = account.Value;
                appPool.ProcessModel.Password = password;
            }
            else
            {
                // LocalSystem, LocalService, NetworkService and ApplicationPoolIdentity run
                // without stored credentials, so user name and password stay unset.
                appPool.ProcessModel.IdentityType = appPoolIdentityType;
            }

            IisTracer.Tracer.WriteVerbose("[IIS7.ServerManager.CreateAppPool] AppPool was created.");
            // The pool exists only in this ServerManager until the caller commits its changes.
            return appPool;
        }

        /// <summary>
        /// Create the virtual directory.
        /// </summary>
        /// <param name="serverManager"></param>
        /// <param name="webApp"></param>
        /// <param name="virtualPath"></param>
        /// <param name="physicalPath"></param>
        public static void CreateVirtualDirectory(this ServerManager serverManager, IWebApplication webApp, string virtualPath, string physicalPath)
        {
            // The checks run in order, and each failure is traced before it throws, before any
            // lookup in the server manager.
            if (webApp == null)
            {
                IisTracer.Tracer.WriteError("[IIS7.ServerManager.CreateVirtualDirectory] Web Application is invalid");
                throw new ArgumentNullException("webApp");
            }

            if (!virtualPath.IsWellFormedVirtualPath())
            {
                IisTracer.Tracer.WriteError("[IIS7.ServerManager.CreateVirtualDirectory] Virtual path: {0} is not well formed", virtualPath);
                throw new ArgumentOutOfRangeException("virtualPath");
            }

            if (RootPath.Equals(virtualPath))
            {
                IisTracer.Tracer.WriteError("[IIS7.ServerManager.CreateVirtualDirectory] Virtual path: '/' is not allowed");
                throw new ArgumentOutOfRangeException("virtualPath");
            }

            // The physical path must be absolute. "C:\sites\docs" passes, while "sites\docs" and
            // an empty string are rejected.
            if (string.IsNullOrEmpty(physicalPath) || !System.IO.Path.IsPathRooted(physicalPath))
            {
                IisTracer.Tracer.WriteError("[IIS7.ServerManager.CreateVirtualDirectory] Physical path: {0} is not allowed", physicalPath);
                throw new ArgumentOutOfRangeException("physicalPath");
            }

            IisTracer.Tracer.WriteVerbose("[IIS7.ServerManager.CreateVirtualDirectory] WebApp: {0} Virtual Path: {1} Physical Path: {2}", webApp.Name, virtualPath, physicalPath);

            // Resolves the IIS application by site Id and virtual path. A missing application is
            // reported as an out-of-range webApp argument.
            var iisApp = serverManager.GetIisApplication(webApp);
            if (iisApp == null)
            {
                IisTracer.Tracer.WriteError("[IIS7.ServerManager.CreateVirtualDirectory] Virtual Path: {0} in Web Application: {1}", webApp.VirtualPath, webApp.Name);
                throw new ArgumentOutOfRangeException("webApp", string.Format(Resources.ExMsgAppNotFound, webApp.VirtualPath, webApp.WebSite.Name));
            }

            // Duplicates are found ignoring case, so "/Docs" is refused when "/docs" already
            // exists.
            if (iisApp.VirtualDirectories.Any(vd => vd.Path.Equals(virtualPath, StringComparison.OrdinalIgnoreCase)))
            {
                IisTracer.Tracer.WriteError("[IIS7.ServerManager.CreateVirtualDirectory] Virtual path: {0} already exists for web application: {1}", virtualPath, webApp.Name);
                throw new ArgumentOutOfRangeException("virtualPath");
            }

            iisApp.VirtualDirectories.Add(virtualPath, physicalPath);
            IisTracer.Tracer.WriteVerbose("[IIS7.ServerManager.CreateVirtualDirectory] Directory created.");
        }

        /// <summary>
        /// Destroy the virtual directory.
        /// </summary>
        /// <param name="serverManager"></param>
        /// <param name="webApp"></param>
        /// <param name="virtualPath"></param>
        public static void DestroyVirtualDirectory(this ServerManager serverManager, IWebApplication webApp, string virtualPath)
        {
            if (webApp == null)
            {
                IisTracer.Tracer.WriteError("[IIS7.ServerManager.DestroyVirtualDirectory] The parent web application was not specified.");
                throw new ArgumentNullException("webApp");
            }

            // Same path checks as CreateVirtualDirectory. No physical path is needed for removal.
            if (!virtualPath.IsWellFormedVirtualPath())
            {
                IisTracer.Tracer.WriteError("[IIS7.ServerManager.DestroyVirtualDirectory] Virtual path: {0} is not well formed", virtualPath);
                throw new ArgumentOutOfRangeException("virtualPath");
            }

            if (RootPath.Equals(virtualPath))
            {
                IisTracer.Tracer.WriteError("[IIS7.ServerManager.DestroyVirtualDirectory] Virtual path: '/' is not allowed");
                throw new ArgumentOutOfRangeException("virtualPath");
            }

            IisTracer.Tracer.WriteVerbose("[IIS7.ServerManager.DestroyVirtualDirectory] WebApp: {0} Virtual Path: {1}", webApp.Name, virtualPath);

            var iisApp = serverManager.GetIisApplication(webApp);
            if (iisApp == null)
            {
                IisTracer.Tracer.WriteError("[IIS7.ServerManager.DestroyVirtualDirectory] Web application: {0} was not found in the server manager.", webApp.Name);
                throw new ArgumentOutOfRangeException("webApp", string.Format(Resources.ExMsgAppNotFound, webApp.VirtualPath, webApp.WebSite.Name));
            }

            // Matched ignoring case. A directory that is not there is not an error, and the method
            // still completes normally.
            var virtualDirectory = iisApp.VirtualDirectories.FirstOrDefault(vd => vd.Path.Equals(virtualPath, StringComparison.OrdinalIgnoreCase));
            if (virtualDirectory != null)
            {
                iisApp.VirtualDirectories.Remove(virtualDirectory);
                IisTracer.Tracer.WriteVerbose("[IIS7.ServerManager.DestroyVirtualDirectory] Virtual Path: {0} was removed", virtualPath);
            }

            IisTracer.Tracer.WriteVerbose("[IIS7.ServerManager.DestroyVirtualDirectory] Completed.");
        }

        /// <summary>
        /// Ensure that the app pool is started.
        /// </summary>
        /// <param name="serverManager"></param>
        /// <param name="appPoolName"></param>
        public static void EnsureAppPoolStarted(this ServerManager serverManager, string appPoolName)
        {
            // The pool is matched by name ignoring case. An unknown name throws ArgumentException
            // with "appPoolName" as its message.
            var appPool = serverManager.ApplicationPools.FirstOrDefault(IsAppPool(appPoolName));
            if (appPool == null)
            {
                throw new ArgumentException("appPoolName");
            }

            // State is read through WaitForState, which retries while IIS reports the state
            // through a COMException.
            var appPoolState = WaitForState(appPool);
            // The pool's own process model limits set the wait deadlines, counted from
            // SystemTime.Now at each wait.
            var waitForStartupLimit = appPool.ProcessModel.StartupTimeLimit;
            var waitForShutdownLimit = appPool.ProcessModel.ShutdownTimeLimit;

            switch (appPoolState)
            {
                case ObjectState.Started: // We're done.
                    IisTracer.Tracer.WriteVerbose("[IIS7.ServerManager.EnsureAppPoolStarted] Application Pool: {0} was already started", appPool.Name);
                    break;

                case ObjectState.Starting: // Have to wait for startup
                    // Already starting, so there is no Start call: the method only waits until
                    // Started or the startup deadline.
                    WaitForAppPool(appPool, ObjectState.Started, SystemTime.Now + waitForStartupLimit);
                    break;

                case ObjectState.Stopped: // We have to start so wait for started
                case ObjectState.Unknown:
                    IisTracer.Tracer.WriteVerbose("[IIS7.ServerManager.EnsureAppPoolStarted] Starting Application Pool: {0}", appPool.Name);
                    // Stopped and Unknown get a Start call, then wait for Started. A missed
                    // deadline throws InvalidOperationException.
                    appPool.Start();
                    WaitForAppPool(appPool, ObjectState.Started, SystemTime.Now + waitForStartupLimit);
                    break;

                case ObjectState.Stopping: // Wait until it stops, then start it and wait until it starts
                    // A stopping pool must reach Stopped within the shutdown limit before Start is
                    // called. Then the startup limit applies to reaching Started.
                    WaitForAppPool(appPool, ObjectState.Stopped, SystemTime.Now + waitForShutdownLimit);
                    appPool.Start();
                    WaitForAppPool(appPool, ObjectState.Started, SystemTime.Now + waitForStartupLimit);
                    break;
            }
        }

        /// <summary>
        /// Builds the name predicate, ignoring case, used by FirstOrDefault in
        /// EnsureAppPoolStarted.
        /// </summary>
        private static Func<ApplicationPool, bool> IsAppPool(string appPoolName)
        {
            return ap => ap.Name.Equals(appPoolName, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Wait for the app pool to change.
        /// </summary>
        /// <param name="appPool"></param>
        /// <returns></returns>
        private static ObjectState WaitForState(ApplicationPool appPool)
        {
            // Reads State, sleeping 100 ms after each COMException, until the deadline passes.
            // Then the last COMException is rethrown. Other exceptions propagate at once.
            var endWait = SystemTime.Now + 180.Seconds();
            while (true)
            {
                try
                {
                    var state = appPool.State;
                    return state;
                }
                catch (COMException)
                {
                    if (SystemTime.Now > endWait)
                    {
                        throw;
                    }
                    Thread.Sleep(100);
                }
            }
        }

        /// <summary>
        /// Wait for the application pool to get in the desired state, or throw an exception if we reach the timeout.
        /// </summary>
        /// <param name="appPool"></param>
        /// <param name="desiredState"></param>
        /// <param name="endWait"></param>
        private static void WaitForAppPool(ApplicationPool appPool, ObjectState desiredState, DateTime endWait)
        {
            IisTracer.Tracer.WriteVerbose("[IIS7.ServerManager.WaitForAppPool] Waiting for Application Pool: {0} to be in state: {1}, until: {2}, current state is: {3}", appPool.Name, desiredState, endWait, appPool.State);
            // Polls every 500 ms. The state is checked again after the loop, so reaching the state
            // just at the deadline still counts as success.
            while (appPool.State != desiredState && SystemTime.Now < endWait)
            {
                Thread.Sleep(500);
            }
            if (appPool.State != desiredState)
            {
                IisTracer.Tracer.WriteError("[IIS7.ServerManager.WaitForAppPool] Failed to change Application Pool: {0} state to: {1}", appPool.Name, desiredState);
                // The exception carries no message. The pool name and target state appear only in
                // the trace line above.
                throw new InvalidOperationException();
            }
            IisTracer.Tracer.WriteVerbose("[IIS7.ServerManager.WaitForAppPool] Application Pool: {0} now in state: {1}", appPool.Name, desiredState);
        }

        private static NTAccount ValidateNTAccount(string ntAccount, string password, out ProcessModelIdentityType appPoolIdentityType)
        {
            NTAccount account;
            SecurityIdentifier sid;
            try
            {
                // Translate resolves the name to a SID. An unknown account throws, and the
                // exception is traced and rethrown unchanged.
                account = new NTAccount(ntAccount);
                sid = (SecurityIdentifier)account.Translate(typeof(SecurityIdentifier));
            }
            catch
            {
                IisTracer.Tracer.WriteError("[IIS7.ServerManager.ValidateNTAccount] Account: {0} is invalid", ntAccount);
                throw;
            }

            // Comparing SIDs rather than names maps any spelling of the three built-in service
            // accounts to its IIS identity type, which needs no password.
            if (sid.Equals(new SecurityIdentifier(WellKnownSidType.LocalSystemSid, null)))
            {
                appPoolIdentityType = ProcessModelIdentityType.LocalSystem;
            }
            else if (sid.Equals(new SecurityIdentifier(WellKnownSidType.LocalServiceSid, null)))
            {
                appPoolIdentityType = ProcessModelIdentityType.LocalService;
            }
            else if (sid.Equals(new SecurityIdentifier(WellKnownSidType.NetworkServiceSid, null)))
            {
                appPoolIdentityType = ProcessModelIdentityType.NetworkService;
            }
            else
            {
                // Any other account becomes SpecificUser and must have a non-empty password. Only
                // its presence is checked here, not whether it is correct.
                appPoolIdentityType = ProcessModelIdentityType.SpecificUser;
                if (string.IsNullOrEmpty(password))
                {
                    IisTracer.Tracer.WriteError("[IIS7.ServerManager.ValidateNTAccount] Account: {0}, password is invalid", ntAccount);
                    throw new ArgumentOutOfRangeException("password", string.Format(Resources.ExMsgInvalidPassword, ntAccount));
                }
            }

            // The account is returned for every identity type, but CreateAppPool uses it only for
            // SpecificUser.
            return account;
        }
    }
}
