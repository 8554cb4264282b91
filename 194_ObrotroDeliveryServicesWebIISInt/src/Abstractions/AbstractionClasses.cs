/*
 * Gives base implementations of the IIS abstraction interfaces: plain property holders for app
 * pools, sites, bindings and virtual directories, and abstract bases for web applications and the
 * manager. IISManagerBase keeps the known sites and application pools in two protected lists that
 * derived classes fill. Sites and ApplicationPools expose those same lists, and the Find methods
 * search them. FindApplication first resolves a site through FindSite, then matches the path
 * against that site's Applications, and writes each outcome to the IIS tracer. WebSiteBindingBase
 * is the one type here that checks its input, and it rejects any protocol but http and https.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using Obrotro.DeliveryServices.Web.IISInterfaces.Diagnostics;

namespace Obrotro.DeliveryServices.Web.IISInterfaces.Abstractions
{
    /// <summary>
    /// Settable implementation of IAppPool; the interface exposes only getters, so code that builds
    /// pools sets these properties directly.
    /// </summary>
    public class AppPoolBase : IAppPool
    {
        public virtual String Name { get; set; }

        public virtual NTAccount Account { get; set; }

        public IdentityType IdentityType { get; set; }

        public String ManagedRuntimeVersion { get; set; }
    }

    public abstract class IISManagerBase : IIISManager
    {
        /// <summary>
        /// Backing store for Sites, filled by derived classes and read by FindSite and
        /// FindApplication; readonly fixes the list instance, not its contents.
        /// </summary>
        protected readonly List<IWebSite> WebSites = new List<IWebSite>();
        /// <summary>
        /// Backing store for ApplicationPools, searched by FindAppPool.
        /// </summary>
        protected readonly List<IAppPool> AppPools = new List<IAppPool>();

        public abstract void Reload();
        public abstract string GetDefaultFilePath(IWebSite site, string virtualPath);
        public abstract IWebApplication CreateApplication(IWebSite site, string virtualPath, string folderPath);
        public abstract void DestroyApplication(IWebApplication application);
        public abstract IAppPool CreateAppPool(String appPoolName, String ntAccountName, String password);
        public abstract void SetApplicationPool(IWebApplication application, IAppPool pool);
        public abstract void StartApplicationPool(String pool);
        public abstract void StopApplicationPool(String pool);
        public abstract IVirtualDirectory CreateVirtualDirectory(IWebApplication webApp, String virtualPath, String diskPath);
        public abstract void DestroyVirtualDirectory(IWebApplication webApp, String virtualPath);
        public abstract void SetAspNetWildcardMapping(IWebApplication application);
        public abstract bool CheckIfVirtualPathIsFree(Int64 siteId, string virtualPath);
        public abstract bool GetAspNetEnabled();

        public abstract void RemoveLocationPaths(IWebSite webSite, IList<string> paths);
        public abstract void RemoveLocationPathsForVirtualPath(IWebSite webSite, string virtualPath);
        public abstract void RemovePhysicalFoldersForApplication(IWebSite webSite, string applicationFolder,
            string applicationVirtualPath);

        /// <summary>
        /// The websites that this IIS manager knows about.
        /// </summary>
        public IList<IWebSite> Sites
        {
            // Returns the protected list itself, not a copy, so anything added or removed through
            // Sites changes what FindSite sees.
            get { return WebSites; }
        }

        public IList<IAppPool> ApplicationPools
        {
            get { return AppPools; }
        }

        #region Find Functions

        /// <summary>
        /// By default the FindSite returns the IWebSite object with the Id specified.
        /// </summary>
        public virtual IWebSite FindSite(long siteId)
        {
            // List.Find returns the first site with a matching Id, or null when none matches; if
            // two sites share an Id, the earlier entry wins.
            return WebSites.Find(webSite => webSite.Id == siteId);
        }

        /// <summary>
        /// By default, the FindApplication method looks for an application using the VirtualPath and the Id of the parent site.
        /// </summary>
        /// <param name="siteId">SiteId</param>
        /// <param name="virtualPath">Application VirtualPath under the site</param>
        public virtual IWebApplication FindApplication(long siteId, string virtualPath)
        {
            // The site is resolved before the path is checked, so an unknown site yields null even
            // for an empty or malformed path.
            var webSite = FindSite(siteId);
            if (webSite == null)
            {
                IisTracer.Tracer.WriteError(String.Format("No website found with id {0}.", siteId));
                return null;
            }

            if (String.IsNullOrEmpty(virtualPath))
            {
                IisTracer.Tracer.WriteError(String.Format("No website found with id {0}.", siteId));
                // An empty path is treated like a null one and raises ArgumentNullException rather
                // than returning null.
                throw new ArgumentNullException("virtualPath");
            }

            // A path that fails the well-formedness check throws FormatException with the path in
            // its message.
            if (!virtualPath.IsWellFormedVirtualPath())
                throw new FormatException(String.Format(Resources.ExMsgIllFormedVirtualPath, virtualPath));

            // The match is case-insensitive ordinal, so "/Shop" finds an application registered as
            // "/shop"; the first match wins, and null comes back when none matches.
            var foundApplication = webSite.Applications.FirstOrDefault(application =>
                virtualPath.Equals(application.VirtualPath, StringComparison.OrdinalIgnoreCase));
            if (foundApplication != null)
            {
                IisTracer.Tracer.WriteVerbose(String.Format("[FindApplication] Application found at \"{0}\" under site \"{1}\"", virtualPath, webSite.Name));
            }
            else
            {
                IisTracer.Tracer.WriteWarning(String.Format("[FindApplication] No application found at \"{0}\" under site \"{1}\"", virtualPath, webSite.Name));
            }
            return foundApplication;
        }

        public virtual IAppPool FindAppPool(String appPoolName)
        {
            IisTracer.Tracer.WriteVerbose(String.Format("[FindAppPool] Finding AppPool \"{0}\"", appPoolName));
            // Case-insensitive ordinal match on the pool name; a null appPoolName never equals a
            // name, so it logs the warning and returns null.
            var pool = AppPools.Find(appPool =>
                appPool.Name.Equals(appPoolName, StringComparison.OrdinalIgnoreCase));
            if (pool != null)
            {
                IisTracer.Tracer.WriteVerbose(String.Format("[FindAppPool] AppPool: '{0}' was found", appPoolName));
            }
            else
            {
                IisTracer.Tracer.WriteWarning(String.Format("[FindAppPool] AppPool: '{0}' was NOT found", appPoolName));
            }

            return pool;
        }

        #endregion
    }

    public class VirtualDirectoryBase : IVirtualDirectory
    {
        public virtual string VirtualPath { get; set; }
        public virtual string AbsoluteVirtualPath { get; set; }
        public virtual string PhysicalPath { get; set; }
    }

    /// <summary>
    /// Abstract because applying auth flags and default documents needs a concrete back end; the
    /// data properties are plain settable holders.
    /// </summary>
    public abstract class WebApplicationBase : IWebApplication
    {
        public IWebSite WebSite { get; set; }
        public string VirtualPath { get; set; }
        public String Name { get; set; }
        public String AppPool { get; set; }
        public String Folder { get; set; }
        /// <summary>
        /// Not initialised here, so it stays null until a creator assigns a list.
        /// </summary>
        public IList<IVirtualDirectory> VirtualDirectories { get; set; }

        public abstract void SetFolderAuthFlags(String path, AuthFlags flags);
        public abstract void SetFileAuthFlags(String path, AuthFlags flags);
        public abstract void SetVirtualFolderAuthFlags(String path, AuthFlags flags);
        public abstract void SetDefaultDocuments(string path, IEnumerable<string> defaultDocuments);
    }

    public class WebSiteBase : IWebSite
    {
        public virtual IList<IWebSiteBinding> Bindings { get; set; }
        public virtual string Name { get; set; }
        public virtual Int64 Id { get; set; }
        /// <summary>
        /// Starts null; FindApplication enumerates it, so a site needs a list assigned before
        /// applications are looked up under it.
        /// </summary>
        public virtual IList<IWebApplication> Applications { get; set; }        
    }

    public class WebSiteBindingBase : IWebSiteBinding
    {
        /// <summary>
        /// Null until Protocol is set; the setter is its only writer.
        /// </summary>
        private string protocol;

        public string Protocol
        {
            get
            {
                return protocol;
            }
            set
            {
                // The comparison is ordinal and case-sensitive against "http" and "https", so
                // "HTTPS", "ftp" or null all throw ArgumentOutOfRangeException and leave the
                // earlier value in place.
                if (!Uri.UriSchemeHttp.Equals(value) && !Uri.UriSchemeHttps.Equals(value))
                {
                    throw new ArgumentOutOfRangeException("value");
                }

                protocol = value;
            }
        }

        public string Host { get; set; }
        public WebSiteBindingHostnameSource HostSource { get; set; }
        public uint Port { get; set; }
        public string BaseUrl { get; set; }
        public string Information { get; set; }
        public X509Certificate2 Certificate { get; set; }
    }
}
