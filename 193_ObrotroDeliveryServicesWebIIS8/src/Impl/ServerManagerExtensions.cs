/*
 * Wraps Microsoft.Web.Administration's ServerManager with helpers for a location path. They write
 * authentication, default-document and baseline settings into applicationHost.config, create
 * application pools with a checked identity, add and remove virtual directories under an
 * application, and wait for a pool to reach Started. Configuration edits are only staged on the
 * ServerManager, because nothing here calls CommitChanges, so the caller must commit them.
 * SetApplicationDefaultAttributes chains into SetDefaultDocuments and SetAuthFlags. The virtual
 * directory methods locate their application through GetIisApplication. EnsureAppPoolStarted reads
 * state through WaitForState and polls with WaitForAppPool.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Threading;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Web.IIS8.Properties;
using Obrotro.DeliveryServices.Web.IISInterfaces;
using Obrotro.DeliveryServices.Web.IISInterfaces.Diagnostics;
using Microsoft.Web.Administration;

namespace Obrotro.DeliveryServices.Web.IIS8.Impl
{
    public static class ServerManagerExtensions
    {
        /// <summary>
        /// Section paths passed to Configuration.GetSection together with a location path; the
        /// attribute-name constants below index into the sections returned.
        /// </summary>
        public const string AuthAnonymousNode = "system.webServer/security/authentication/anonymousAuthentication";
        public const string AuthBasicNode = "system.webServer/security/authentication/basicAuthentication";
        public const string AuthNTLMNode = "system.webServer/security/authentication/windowsAuthentication";
        public const string AuthMD5Node = "system.webServer/security/authentication/digestAuthentication";
        public const string AuthClientCertificateNode = "system.webServer/security/authentication/clientCertificateMappingAuthentication";
        public const string AuthIISClientCertificateNode = "system.webServer/security/authentication/iisClientCertificateMappingAuthentication";
        public const string AccessSslNode = "system.webServer/security/access";
        /// <summary>
        /// Written as the sslFlags attribute of the access section when certificate login is
        /// requested, so SSL is required and a client certificate is negotiated and required.
        /// </summary>
        public const string AuthCertificateSslSettings = "Ssl, SslNegotiateCert, SslRequireCert";
        public const string Enabled = "enabled";
        public const string SslFlags = "sslFlags";
        public const string Value = "value";
        public const string ShowFlags = "showFlags";
        public const string AccessPolicy = "accessPolicy";
        public const string EnableParentPaths = "enableParentPaths";
        /// <summary>
        /// Virtual path of an application's root directory; both virtual directory methods refuse
        /// it with an ordinal comparison.
        /// </summary>
        public const string RootPath = "/";
        /// <summary>
        /// The four-argument CreateAppPool overload passes the v4.0 value as its default runtime.
        /// </summary>
        public const string AspNet2ManagedRuntimeVersion = "v2.0";
        public const string AspNet4ManagedRuntimeVersion = "v4.0";
        private const string ApplicationAccessPolicy = "Read, Execute, Script";
        /// <summary>
        /// Prefix of application pool identity accounts such as "IIS APPPOOL\Sales"; CreateAppPool
        /// strips it plus one separator character to get the pool name.
        /// </summary>
        public const string ApplicationPoolAuthority = "IIS APPPOOL";

        /// <summary>
        /// Overwrites the enabled attribute of every authentication section for the path from the
        /// flag set, so each kind not requested is switched off. Both client-certificate mapping
        /// modules are always turned off.
        /// </summary>
        public static void SetAuthFlags(this ServerManager serverManager, string path, AuthFlags flags)
        {
            bool anonymousEnabled = flags.IsAnonymousEnabled();
            bool basicEnabled = flags.IsBasicEnabled();
            bool md5Enabled = flags.IsMD5Enabled();
            bool ntlmEnabled = flags.IsNTLMEnabled();
            bool certificateEnabled = flags.IsCertificateEnabled();

            IisTracer.Tracer.WriteVerbose(
                "[IIS8.ServerManager.SetAuthFlags] Path: {0} Flags: [Anonymous:{1}] [Basic:{2}] [MD5:{3}] [NTLM:{4}] [Certificate:{5}]",
                path,
                anonymousEnabled,
                basicEnabled,
                md5Enabled,
                ntlmEnabled,
                certificateEnabled);

            var config = serverManager.GetApplicationHostConfiguration();

            ConfigurationSection authSection = config.GetSection(AuthAnonymousNode, path);
            authSection[Enabled] = anonymousEnabled || certificateEnabled; // cert login assumes anonymous is enabled

            authSection = config.GetSection(AuthBasicNode, path);
            authSection[Enabled] = basicEnabled;

            authSection = config.GetSection(AuthMD5Node, path);
            authSection[Enabled] = md5Enabled;

            authSection = config.GetSection(AuthNTLMNode, path);
            authSection[Enabled] = ntlmEnabled;

            // Should never be enabled
            authSection = config.GetSection(AuthClientCertificateNode, path);
            authSection[Enabled] = false;
            authSection = config.GetSection(AuthIISClientCertificateNode, path);
            authSection[Enabled] = false;

            // sslFlags is only written when certificates are enabled; a later call without
            // certificates leaves the previous sslFlags value in place.
            if (certificateEnabled)
            {
                ConfigurationSection accessSection = config.GetSection(AccessSslNode, path);
                accessSection[SslFlags] = AuthCertificateSslSettings;
            }

            IisTracer.Tracer.WriteVerbose("[IIS8.ServerManager.SetAuthFlags] completed.");
        }

        /// <summary>
        /// Returns null when no site has the id.
        /// </summary>
        public static Site GetIisSite(this ServerManager serverManager, long siteId)
        {
            return serverManager.Sites.FirstOrDefault(site => siteId == site.Id);
        }

        /// <summary>
        /// Matches the site by id, then the application path against webApplication.VirtualPath
        /// ignoring case, and returns null if either is absent; webApplication and its WebSite are
        /// dereferenced without a null check.
        /// </summary>
        public static Application GetIisApplication(this ServerManager serverManager, IWebApplication webApplication)
        {
            return serverManager.Sites
                .Where(site => webApplication.WebSite.Id == site.Id)
                .SelectMany(site => site.Applications)
                .FirstOrDefault(application => application.Path.Equals(webApplication.VirtualPath, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// null disables the section without touching its file list. Any other sequence replaces
        /// the list in order. The section is enabled only if at least one name was supplied, so an
        /// empty sequence clears the list and disables it.
        /// </summary>
        public static void SetDefaultDocuments(
            this ServerManager serverManager, string path, IEnumerable<string> defaultDocuments)
        {
            var config = serverManager.GetApplicationHostConfiguration();

            ConfigurationSection docSection = config.GetSection("system.webServer/defaultDocument", path);

            if (defaultDocuments == null)
            {
                // This will effectively disable default documents, but leave all the settings in place
                IisTracer.Tracer.WriteInformation(
                    "[IIS8.ServerManager.SetDefaultDocuments] Disabling default documents for Path: '{0}'", path);
                docSection[Enabled] = false;
                return;
            }

            ConfigurationElementCollection fileDoc = docSection.GetCollection("files");
            // Clearing first makes each call a full replacement, so repeated calls do not append
            // to entries from earlier ones.
            fileDoc.Clear();

            var defaultDocumentCount = 0;
            foreach (string defaultDocument in defaultDocuments)
            {
                var document = fileDoc.CreateElement("add");
                document[Value] = defaultDocument;
                fileDoc.Add(document);
                defaultDocumentCount++;
            }

            // Example: ["index.html", "default.aspx"] adds two entries and sets enabled true; an
            // empty sequence leaves the count at 0 and sets enabled false.
            docSection[Enabled] = defaultDocumentCount > 0;
        }

        /// <summary>
        /// Applies a fixed baseline to the path: directory browsing off, handler access policy
        /// Read/Execute/Script, ASP parent paths off, default documents disabled, and then
        /// SetAuthFlags with AuthFlags.None.
        /// </summary>
        public static void SetApplicationDefaultAttributes(this ServerManager serverManager, string path)
        {
            IisTracer.Tracer.WriteVerbose("[IIS8.ServerManager.SetApplicationDefaultAttributes] Path: '{0}'", path);

            Configuration config = serverManager.GetApplicationHostConfiguration();

            // IIS MUST have directory browsing disabled to prevent DID attack and all that jazz
            ConfigurationSection directoryBrowsingSection = config.GetSection(
                "system.webServer/directoryBrowse", path);
            directoryBrowsingSection[Enabled] = false;
            // showFlags is recorded even though browsing is off; it only takes effect if enabled
            // is later set true.
            directoryBrowsingSection[ShowFlags] = "Date, Time, Size, Extension";

            // DG+ doesn't use the handler mappings but allowing raw file reads is for Integration Builder
            ConfigurationSection accessPolicySection = config.GetSection(
                "system.webServer/handlers", path);
            accessPolicySection[AccessPolicy] = ApplicationAccessPolicy;

            // May not need this, but disable it off just in case
            ConfigurationSection parentPathsSection = config.GetSection(
                "system.webServer/asp", path);
            parentPathsSection[EnableParentPaths] = false;

            // Passing null disables default documents but keeps any existing file list.
            SetDefaultDocuments(serverManager, path, null);
            SetAuthFlags(serverManager, path, AuthFlags.None);

            IisTracer.Tracer.WriteVerbose("[IIS8.ServerManager.SetApplicationDefaultAttributes] Completed");
        }

        /// <summary>
        /// Removes the whole location element for the path from applicationHost.config, dropping
        /// every setting the other methods wrote for it.
        /// </summary>
        public static void DeleteLocationPath(this ServerManager serverManager, string path)
        {
            IisTracer.Tracer.WriteVerbose("[IIS8.ServerManager.DeleteLocationPath] Path: '{0}'", path);

            Configuration config = serverManager.GetApplicationHostConfiguration();

            config.RemoveLocationPath(path);

            IisTracer.Tracer.WriteVerbose("[IIS8.ServerManager.DeleteLocationPath] Completed");
        }

        /// <summary>
        /// Uses the v4.0 managed runtime.
        /// </summary>
        public static ApplicationPool CreateAppPool(this ServerManager serverManager, string appPoolName, string ntAccountName, string password)
        {
            return CreateAppPool(serverManager, appPoolName, ntAccountName, password, AspNet4ManagedRuntimeVersion);
        }

        /// <summary>
        /// Checks the name and account, works out the identity type, then adds a pool that
        /// auto-starts, has no CPU limit, uses the integrated pipeline and the given runtime, and
        /// never idles out. Empty name or account throws ArgumentNullException. An app pool
        /// identity for a different pool, or a user account without password, throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static ApplicationPool CreateAppPool(this ServerManager serverManager, string appPoolName, string ntAccountName, string password, string managedRuntimeVersion)
        {
            IisTracer.Tracer.WriteVerbose(
                "[IIS8.ServerManager.CreateAppPool] AppPool: {0} Account: {1} Managed Runtime: {2}",
                appPoolName,
                ntAccountName,
                managedRuntimeVersion);

            if (string.IsNullOrEmpty(appPoolName))
            {
                IisTracer.Tracer.WriteError("[IIS8.ServerManager.CreateAppPool] The AppPool name was not specified");
                throw new ArgumentNullException("appPoolName", Resources.ExMsgUnspecifiedPoolName);
            }

            if (string.IsNullOrEmpty(ntAccountName))
            {
                IisTracer.Tracer.WriteError("[IIS8.ServerManager.CreateAppPool] The account was not specified");
                throw new ArgumentNullException("ntAccountName", Resources.ExMsgUnspecifiedUserAccount);
            }

            NTAccount account = null;
            ProcessModelIdentityType appPoolIdentityType;
            // An "IIS APPPOOL\name" account selects the built-in ApplicationPoolIdentity, which
            // only matches a pool of that same name.
            bool isAppPoolAccount = ntAccountName.StartsWith(ApplicationPoolAuthority, StringComparison.OrdinalIgnoreCase);
            if (isAppPoolAccount)
            {
                // Skips the authority and one separator: "IIS APPPOOL\Sales" yields "Sales", which
                // must equal appPoolName ignoring case.
                string appPoolIdentity = ntAccountName.Substring(ApplicationPoolAuthority.Length + 1);
                if (!appPoolIdentity.Equals(appPoolName, StringComparison.OrdinalIgnoreCase))
                {
                    IisTracer.Tracer.WriteError("[IIS8.ServerManager.CreateAppPool] The account {0} was not an app pool identity.", ntAccountName);
                    throw new ArgumentOutOfRangeException("ntAccountName", string.Format(Resources.ExMsgInvalidAccountForAppPoolIdentity, ntAccountName, appPoolName));
                }

                appPoolIdentityType = ProcessModelIdentityType.ApplicationPoolIdentity;
            }
            else
            {
                // This will not accept System.Administrators
                account = ValidateNTAccount(ntAccountName, password, out appPoolIdentityType);

            }

            // This level of configuration is taken advantage later. Changes here may require changes to
            // other parts of the system!
            ApplicationPool appPool = serverManager.ApplicationPools.Add(appPoolName);

            appPool.AutoStart = true;
            appPool.Cpu.Action = ProcessorAction.NoAction;
            // A CPU limit of 0 turns off CPU limiting, so the action and reset interval have no
            // effect.
            appPool.Cpu.Limit = 0;
            appPool.Cpu.ResetInterval = TimeSpan.Zero;

            appPool.ManagedPipelineMode = ManagedPipelineMode.Integrated;
            appPool.ManagedRuntimeVersion = managedRuntimeVersion;

            // A zero idle timeout stops idle worker processes from being shut down.
            appPool.ProcessModel.IdleTimeout = TimeSpan.Zero;
            // Only SpecificUser stores a user name and password; built-in identities need only the
            // identity type.
            if (appPoolIdentityType == ProcessModelIdentityType.SpecificUser)
            {
                appPool.ProcessModel.IdentityType = ProcessModelIdentityType.SpecificUser;
                if (account == null)
                {
                    IisTracer.Tracer.WriteError("[IIS8.ServerManager.CreateAppPool] The account was null??");
                    throw new ArgumentNullException();
                }

                appPool.ProcessModel.UserName = account.Value;
                appPool.ProcessModel.Password = password;
            }
            else
            {
                appPool.ProcessModel.IdentityType = appPoolIdentityType;
            }

            IisTracer.Tracer.WriteVerbose("[IIS8.ServerManager.CreateAppPool] AppPool was created.");

            return appPool;
        }

        /// <summary>
        /// Checks arguments in a fixed order: web application not null, virtual path well formed
        /// and not "/", physical path non-empty and rooted. It then finds the IIS application for
        /// webApp, rejects a virtual path already present, and adds the directory. Each failure
        /// logs before throwing.
        /// </summary>
        public static void CreateVirtualDirectory(this ServerManager serverManager, IWebApplication webApp, string virtualPath, string physicalPath)
        {
            if (webApp == null)
            {
                IisTracer.Tracer.WriteError("[IIS8.ServerManager.CreateVirtualDirectory] Web Application is invalid");
                throw new ArgumentNullException("webApp");
            }

            if (!virtualPath.IsWellFormedVirtualPath())
            {
                IisTracer.Tracer.WriteError("[IIS8.ServerManager.CreateVirtualDirectory] Virtual path: {0} is not well formed", virtualPath);
                throw new ArgumentOutOfRangeException("virtualPath");
            }

            if (RootPath.Equals(virtualPath))
            {
                IisTracer.Tracer.WriteError("[IIS8.ServerManager.CreateVirtualDirectory] Virtual path: '/' is not allowed");
                throw new ArgumentOutOfRangeException("virtualPath");
            }

            // Example: "C:\Sites\App" passes, while "Sites\App" or an empty string fails because
            // IsPathRooted is false.
            if (string.IsNullOrEmpty(physicalPath) || !Path.IsPathRooted(physicalPath))
            {
                IisTracer.Tracer.WriteError("[IIS8.ServerManager.CreateVirtualDirectory] Physical path: {0} is not allowed", physicalPath);
                throw new ArgumentOutOfRangeException("physicalPath");
            }

            IisTracer.Tracer.WriteVerbose(
                "[IIS8.ServerManager.CreateVirtualDirectory] WebApp: {0} Virtual Path: {1} Physical Path: {2}",
                webApp.Name,
                virtualPath,
                physicalPath);

            Application application = GetIisApplication(serverManager, webApp);
            if (application == null)
            {
                IisTracer.Tracer.WriteError(
                    "[IIS8.ServerManager.CreateVirtualDirectory] Virtual Path: {0} in Web Application: {1}",
                    webApp.VirtualPath,
                    webApp.Name);
                throw new ArgumentOutOfRangeException("webApp", string.Format(Resources.ExMsgAppNotFound, webApp.VirtualPath, webApp.WebSite.Name));
            }

            // The duplicate test ignores case, matching the case-insensitive lookup in
            // GetIisApplication and DestroyVirtualDirectory.
            if (application.VirtualDirectories.Any(vd => vd.Path.Equals(virtualPath, StringComparison.OrdinalIgnoreCase)))
            {
                IisTracer.Tracer.WriteError("[IIS8.ServerManager.CreateVirtualDirectory] Virtual path: {0} already exists for web application: {1}", virtualPath, webApp.Name);
                throw new ArgumentOutOfRangeException("virtualPath");
            }

            application.VirtualDirectories.Add(virtualPath, physicalPath);

            IisTracer.Tracer.WriteVerbose("[IIS8.ServerManager.CreateVirtualDirectory] Directory created.");
        }

        /// <summary>
        /// Uses the same argument checks as CreateVirtualDirectory, without the physical path. A
        /// missing application throws, but a missing virtual directory is not an error, so repeated
        /// calls succeed.
        /// </summary>
        public static void DestroyVirtualDirectory(this ServerManager serverManager, IWebApplication webApp, string virtualPath)
        {
            if (webApp == null)
            {
                IisTracer.Tracer.WriteError("[IIS8.ServerManager.DestroyVirtualDirectory] The parent web application was not specified.");
                throw new ArgumentNullException("webApp");
            }

            if (!virtualPath.IsWellFormedVirtualPath())
            {
                IisTracer.Tracer.WriteError("[IIS8.ServerManager.DestroyVirtualDirectory] Virtual path: {0} is not well formed", virtualPath);
                throw new ArgumentOutOfRangeException("virtualPath");
            }

            if (RootPath.Equals(virtualPath))
            {
                IisTracer.Tracer.WriteError("[IIS8.ServerManager.DestroyVirtualDirectory] Virtual path: '/' is not allowed");
                throw new ArgumentOutOfRangeException("virtualPath");
            }

            IisTracer.Tracer.WriteVerbose(
                "[IIS8.ServerManager.DestroyVirtualDirectory] WebApp: {0} Virtual Path: {1}",
                webApp.Name,
                virtualPath);

            Application application = GetIisApplication(serverManager, webApp);
            if (application == null)
            {
                IisTracer.Tracer.WriteError("[IIS8.ServerManager.DestroyVirtualDirectory] Web application: {0} was not found in the server manager.", webApp.Name);
                throw new ArgumentOutOfRangeException("webApp", string.Format(Resources.ExMsgAppNotFound, webApp.VirtualPath, webApp.WebSite.Name));
            }

            var virtualDirectory = application.VirtualDirectories.FirstOrDefault(vd => vd.Path.Equals(virtualPath, StringComparison.OrdinalIgnoreCase));
            if (virtualDirectory != null)
            {
                application.VirtualDirectories.Remove(virtualDirectory);

                IisTracer.Tracer.WriteVerbose(
                    "[IIS8.ServerManager.DestroyVirtualDirectory] Virtual Path: {0} was removed",
                    virtualPath);
            }

            IisTracer.Tracer.WriteVerbose("[IIS8.ServerManager.DestroyVirtualDirectory] Completed.");
        }

        /// <summary>
        /// Builds a case-insensitive name predicate for FirstOrDefault over the pool collection.
        /// </summary>
        private static Func<ApplicationPool, bool> IsAppPool(string appPoolName)
        {
            return ap => ap.Name.Equals(appPoolName, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Reads State, retrying every 100 ms while it throws COMException, and rethrows once 180
        /// seconds have passed; other exception types propagate at once.
        /// </summary>
        private static ObjectState WaitForState(ApplicationPool appPool)
        {
            DateTime endTime = SystemTime.Now + 180.Seconds();
            ObjectState state;
            // State accessor sometimes throws COMException
            while (true)
            {
                try
                {
                    state = appPool.State;
                    break;
                }
                catch (COMException)
                {
                    if (SystemTime.Now > endTime)
                    {
                        throw;
                    }

                    Thread.Sleep(100);
                }
            }

            return state;
        }

        /// <summary>
        /// Moves a pool toward Started from whatever state it reports, using the pool's own startup
        /// and shutdown limits as deadlines. Throws ArgumentException when no pool has the name,
        /// and InvalidOperationException from WaitForAppPool when a deadline passes.
        /// </summary>
        public static void EnsureAppPoolStarted(this ServerManager serverManager, string appPoolName)
        {
            var appPool = serverManager.ApplicationPools.FirstOrDefault(IsAppPool(appPoolName));
            if (appPool == null)
            {
                throw new ArgumentException("appPoolName");
            }

            ObjectState state = WaitForState(appPool);

            // Example: with a StartupTimeLimit of 90 seconds, a Stopped pool is started and polled
            // until 90 seconds after the Start call.
            var startTimeLimit = appPool.ProcessModel.StartupTimeLimit;
            var stopTimeLimit = appPool.ProcessModel.ShutdownTimeLimit;
            switch (state)
            {
                case ObjectState.Started:
                    // nothing to do - we are started
                    IisTracer.Tracer.WriteVerbose("[IIS8.ServerManager.EnsureAppPoolStarted] Application Pool: {0} was already started", appPool.Name);
                    break;
                case ObjectState.Starting:
                    // wait until we are really started
                    WaitForAppPool(appPool, ObjectState.Started, SystemTime.Now + startTimeLimit);
                    break;
                case ObjectState.Stopped:
                case ObjectState.Unknown:
                    IisTracer.Tracer.WriteVerbose("[IIS8.ServerManager.EnsureAppPoolStarted] Starting Application Pool: {0}", appPool.Name);
                    appPool.Start();
                    WaitForAppPool(appPool, ObjectState.Started, SystemTime.Now + startTimeLimit);
                    break;
                case ObjectState.Stopping:
                    // wait for the shut down and start back up
                    WaitForAppPool(appPool, ObjectState.Stopped, SystemTime.Now + stopTimeLimit);
                    appPool.Start();
                    WaitForAppPool(appPool, ObjectState.Started, SystemTime.Now + startTimeLimit);
                    break;
                // Any other state is left as it is, with no waiting.
                default:
                    break;
            }
        }

        /// <summary>
        /// Polls every 500 ms until the state matches or endWait passes, then checks once more, so
        /// a state reached just at the deadline still counts. Unlike WaitForState, a COMException
        /// from State is not retried here.
        /// </summary>
        private static void WaitForAppPool(ApplicationPool appPool, ObjectState desiredState, DateTime endWait)
        {
            IisTracer.Tracer.WriteVerbose("[IIS8.ServerManager.WaitForAppPool] Waiting for Application Pool: {0} to be in state: {1}, until: {2}, current state is: {3}",
                appPool.Name,
                desiredState,
                endWait,
                appPool.State);

            while ((appPool.State != desiredState) && (SystemTime.Now < endWait))
            {
                Thread.Sleep(500);
            }

            if (appPool.State != desiredState)
            {
                IisTracer.Tracer.WriteError("[IIS8.ServerManager.WaitForAppPool] Failed to change Application Pool: {0} state to: {1}",
                    appPool.Name,
                    desiredState);
                throw new InvalidOperationException();
            }

            IisTracer.Tracer.WriteVerbose("[IIS8.ServerManager.WaitForAppPool] Application Pool: {0} now in state: {1}",
                appPool.Name,
                desiredState);
        }

        /// <summary>
        /// Applies business rules to check the validity of an NTAccount, depending if its was created by the user or built-in account.
        /// </summary>
        /// <param name="ntAccount">Account login, DOMAIN\user or .\user or user (.\ assumed)</param>
        /// <param name="password">NTAccount password, required if the account is not a built-in one.</param>
        /// <param name="appPoolIdentityType">Outputs the corresponding <see cref="ProcessModelIdentityType"/> for the specified account.</param>
        /// <returns><c>NTAccount</c> created from <c>ntAccount</c> string.</returns>
        /// <exception cref="ArgumentException">Thrown when <c>ntAccount</c> cannot be translate to a security identifier.</exception>
        /// <exception cref="ArgumentOutOfRangeException">Thrown when a user account provided does not has defined a password.</exception>
        private static NTAccount ValidateNTAccount(string ntAccount, string password, out ProcessModelIdentityType appPoolIdentityType)
        {
            NTAccount account;
            SecurityIdentifier sid;
            try
            {
                account = new NTAccount(ntAccount);
                // Any exception from constructing or translating the account is logged and
                // rethrown unchanged.
                sid = (SecurityIdentifier)account.Translate(typeof(SecurityIdentifier));
            }
            catch
            {
                IisTracer.Tracer.WriteError("[IIS8.ServerManager.ValidateNTAccount] Account: {0} is invalid", ntAccount);
                throw;
            }

            // Comparing SIDs rather than names accepts any spelling or localized name of the
            // system and service accounts, and these need no password.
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
                // General user account
                appPoolIdentityType = ProcessModelIdentityType.SpecificUser;
                // Example: "DOMAIN\svc" with an empty password resolves to SpecificUser and throws
                // here.
                if (string.IsNullOrEmpty(password))
                {
                    IisTracer.Tracer.WriteError("[IIS8.ServerManager.ValidateNTAccount] Account: {0}, password is invalid",
                        ntAccount);
                    throw new ArgumentOutOfRangeException("password", string.Format(Resources.ExMsgInvalidPassword, ntAccount));
                }
            }

            return account;

        }
    }
}
