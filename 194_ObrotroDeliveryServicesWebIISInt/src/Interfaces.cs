/*
 * Declares the contract for managing IIS. A manager lists sites and application pools and creates,
 * configures and removes applications, pools and virtual directories, and read-only views describe
 * pools, sites, bindings, applications and virtual directories. A site holds its bindings and
 * applications, while an application refers back to its site and names its pool and folder.
 * AuthFlags is a bit set combined with |, and IdentityType and WebSiteBindingHostnameSource are
 * single choices, some of them with alias names.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;

namespace Obrotro.DeliveryServices.Web.IISInterfaces
{
    /// <summary>
    /// Each flag is a single bit; 0x08 and 0x20 are not assigned, and the last two names are
    /// aliases that carry the same value as AuthAnonymous.
    /// </summary>
    [Flags]
    public enum AuthFlags
    {
        None = 0x00,
        AuthAnonymous = 0x01,
        AuthBasic = 0x02,
        AuthNTLM = 0x04, // Windows Authentication
        AuthMD5 = 0x10,
        AuthPassport = 0x40,
        AuthCertificate = 0x80,
        AnonymousAuth = AuthAnonymous,
        Anonymous = AuthAnonymous
    }

    public enum IdentityType
    {
        LocalSystem = 0,
        LocalService = 1,
        NetworkService = 2,
        SpecificUser = 3,
        ApplicationPoolIdentity = 4
    }

    public interface IAppPool
    {
        String Name { get; }
        System.Security.Principal.NTAccount Account { get; }
        IdentityType IdentityType { get; }
        String ManagedRuntimeVersion { get; }
    }

    public interface IIISManager
    {
        /// <summary>
        /// IisManagerFactory.Create calls this right after construction.
        /// </summary>
        void Reload();

        String GetDefaultFilePath(IWebSite site, String virtualPath);
        IWebApplication CreateApplication(IWebSite site, String virtualPath, String folderPath);
        void DestroyApplication(IWebApplication application);
        IAppPool CreateAppPool(String appPoolName, String ntAccountName, String password);
        void SetApplicationPool(IWebApplication application, IAppPool pool);
        void StartApplicationPool(String pool);
        void StopApplicationPool(String pool);
        IVirtualDirectory CreateVirtualDirectory(IWebApplication webApp, String virtualPath, String diskPath);
        void DestroyVirtualDirectory(IWebApplication webApp, String virtualPath);
        void SetAspNetWildcardMapping(IWebApplication application);

        /// The websites that this IIS manager knows about.
        IList<IWebSite> Sites { get; }
        IList<IAppPool> ApplicationPools { get; }

        /// Retrieves the website object with the id given.
        IWebSite FindSite(Int64 siteId);

        /// Retrieves the web application for the given location (site ID and path) or null if there isn't one there.
        IWebApplication FindApplication(Int64 siteId, String virtualPath);
 
        /// <summary>
        /// The base implementation returns null, not an exception, when no pool matches.
        /// </summary>
        IAppPool FindAppPool(String appPoolName);
        bool CheckIfVirtualPathIsFree(Int64 siteId, string virtualPath);
        bool GetAspNetEnabled();

        void RemoveLocationPaths(IWebSite webSite, IList<string> paths);
        void RemoveLocationPathsForVirtualPath(IWebSite webSite, string virtualPath);
        void RemovePhysicalFoldersForApplication(IWebSite webSite, string applicationFolder,
            string applicationVirtualPath);
    }


    public interface IVirtualDirectory
    {
        String VirtualPath { get; }
        String AbsoluteVirtualPath { get; }
        String PhysicalPath { get; }
    }


    public interface IWebApplication
    {
        IWebSite WebSite { get; }
        String VirtualPath { get; }
        String Name { get; }
        String AppPool { get; }
        String Folder { get; }
        IList<IVirtualDirectory> VirtualDirectories { get; }
        /// <summary>
        /// The auth methods take flags combined as a bit set, for example AuthAnonymous | AuthNTLM.
        /// </summary>
        void SetFolderAuthFlags(String path, AuthFlags flags);
        void SetFileAuthFlags(String path, AuthFlags flags);
        void SetVirtualFolderAuthFlags(String path, AuthFlags flags);
        void SetDefaultDocuments(String path, IEnumerable<String> defaultDocuments);
    }


    public interface IWebSite
    {
        IList<IWebSiteBinding> Bindings { get; }
        String Name { get; }
        Int64 Id { get; }
        IList<IWebApplication> Applications { get; }
    }

    /// <summary>
    /// Machine, Binding and Host are aliases: Binding and Host both equal BindingInformation, so
    /// code that compares values cannot tell them apart.
    /// </summary>
    public enum WebSiteBindingHostnameSource
    {
        None = 0,
        MachineName = 1,
        BindingInformation = 2,
        Certificate = 3,
        Machine = MachineName,
        Binding = BindingInformation,
        Host = BindingInformation
    }

    public interface IWebSiteBinding
    {
        /// <summary>
        /// WebSiteBindingBase accepts only "http" or "https" here.
        /// </summary>
        string Protocol { get; }
        string Host { get; }

        WebSiteBindingHostnameSource HostSource { get; }
        uint Port { get; }
        String BaseUrl { get; }
        String Information { get; }
        X509Certificate2 Certificate { get; }
    }
}
