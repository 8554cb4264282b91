/*
 * Finds the roaming, auth and store web feature instances through the framework controller by
 * class GUID, and loads their config files as XML. It can load either the live file or the copy in
 * an instance's backup folder for an earlier version. Store and auth lookups pack the friendly
 * name, base URL and older XML into StoreDetails or AuthDetails. Every load goes through
 * LoadXmlDocument, so an unreadable or malformed file surfaces as an exception from
 * XmlDocument.Load.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
using Obrotro.DeliveryServices.Framework.Interfaces;
using Obrotro.DeliveryServices.Framework.Web.Feature.Web;

namespace Obrotro.DeliveryServices.RoamingFeature.Installer.AccountsUpgrade
{
    public static class AccountsUpgradeUtilities
    {
        /// <summary>
        /// Public, read-only version 2.2, created once when the class is first used.
        /// </summary>
        public static readonly Version VersionWhenAccountsWereAdded = new Version(2, 2);

        private static readonly Guid DazzleResourcesClassType = new Guid("5af80ac4-488f-43bb-a162-3cfef90ea5ff");
        private static readonly Guid AuthenticationClassType = new Guid("f6187c57-9ed1-4169-9c81-bfd94c9b1123");
        /// <summary>
        /// Same GUID as RoamingConstants.RoamingClassId, so both identify the same class of
        /// instance.
        /// </summary>
        private static readonly Guid RoamingClassType = new Guid("0807e4e3-dbf1-448b-8ae8-70b12913f7db");

        /// <summary>
        /// Gets the web instance for the roaming service.
        /// </summary>
        public static WebFeatureInstance GetRoamingInstance(IFrameworkController frameworkController)
        {
            return GetInstanceByClassType(RoamingClassType, frameworkController);
        }

        /// <summary>
        /// Gets the web instance for the auth service.
        /// </summary>
        public static WebFeatureInstance GetAuthInstance(IFrameworkController frameworkController)
        {
            return GetInstanceByClassType(AuthenticationClassType, frameworkController);
        }

        /// <summary>
        /// Gets an array of instances that are store instances.
        /// </summary>
        public static List<WebFeatureInstance> GetStoreInstances(IFrameworkController frameworkController)
        {
            // Every instance of the store class that is a WebFeatureInstance, in the controller's
            // order; OfType drops other types, and the list is empty when there are none.
            return frameworkController
                .GetInstancesOfClass(DazzleResourcesClassType)
                .OfType<WebFeatureInstance>()
                .ToList();
        }

        public static XmlDocument GetCurrentConfig(WebFeatureInstance instance)
        {
            var path = GetCurrentConfigFilePath(instance);

            return LoadXmlDocument(path);
        }

        public static StoreDetails GetStoreDetails(WebFeatureInstance storeInstance, Version originalVersion)
        {
            var storeWeb = storeInstance.FindConfigurableInstance() as WebApplicationInstance;

            // OldConfig comes from the backup for originalVersion when that file exists, otherwise
            // from the live config, so it can hold the same content as the current document.
            var details = new StoreDetails
            {
                Name = storeWeb.ServiceFriendlyName,
                OldConfig = LoadXmlDocument(GetOriginalConfigFilePath(storeInstance, originalVersion)),
                ServiceBaseUrl = storeWeb.ServiceBaseUrl,
                ServiceRef = storeWeb.ServiceRef
            };

            return details;
        }

        public static AuthDetails GetAuthDetails(WebFeatureInstance authInstance, Version originalVersion)
        {
            var authWeb = authInstance.FindConfigurableInstance() as WebApplicationInstance;
            AuthDetails details = new AuthDetails
            {
                Name = authWeb.ServiceFriendlyName,
                OldConfig = LoadXmlDocument(GetOriginalConfigFilePath(authInstance, originalVersion)),
                ServiceBaseUrl = authWeb.ServiceBaseUrl
            };

            return details;
        }

        /// <summary>
        /// originalConfigFileName overrides the backup file name; when null, the live config's file
        /// name or web.config is used.
        /// </summary>
        public static XmlDocument GetOriginalConfig(WebFeatureInstance instance, Version originalVersion,
                                                    string originalConfigFileName = null)
        {
            var path = GetOriginalConfigFilePath(instance, originalVersion, originalConfigFileName);
            return LoadXmlDocument(path);
        }

        public static XmlDocument LoadXmlDocument(string path)
        {
            var xmlDoc = new XmlDocument();
            xmlDoc.Load(path);
            return xmlDoc;
        }

        private static string GetCurrentConfigFilePath(WebFeatureInstance instance)
        {
            var web = instance.FindConfigurableInstance();
            return web.ConfigLocation;
        }

        /// <summary>
        /// Example: a live config named Web.config and version 2.2 lead to a check of the backup
        /// folder for "2.2", then of Web.config inside it. If that file exists its path is
        /// returned, otherwise the live path. With no configurable instance, the path starts empty
        /// and the instance's own backup folder with web.config is tried, so the result can be an
        /// empty string.
        /// </summary>
        private static string GetOriginalConfigFilePath(WebFeatureInstance instance, Version previousVersion, string originalFileName = null)
        {
            var web = instance.FindConfigurableInstance() as IFeatureInstance;
            string path = string.Empty;
            if (web != null)
            {
                path = ((WebApplicationInstance)web).ConfigLocation;
            }
            else
            {
                web = instance;
            }

            // Version.ToString keeps only the components given, so new Version(2, 2) yields "2.2"
            // for the backup lookup.
            string backupPath = web.GetInstanceBackupPath(previousVersion.ToString());
            if (IsExistingFolder(backupPath))
            {
                // Path.GetFileName returns empty, not null, for an empty path, so an empty result
                // also falls back to the "web.config" default.
                string currentFileName = Path.GetFileName(path);
                // An explicit originalFileName wins even when empty; only null falls through to
                // the derived name.
                string fileName = originalFileName ?? (string.IsNullOrEmpty(currentFileName) ? "web.config" : currentFileName);
                string originalPath = Path.Combine(backupPath, fileName);
                if (IsExistingFile(originalPath))
                {
                    return originalPath;
                }
            }

            return path;
        }

        private static bool IsExistingFolder(string path)
        {
            return !string.IsNullOrEmpty(path) && Directory.Exists(path);
        }

        private static bool IsExistingFile(string path)
        {
            return !string.IsNullOrEmpty(path) && File.Exists(path);
        }

        private static WebFeatureInstance GetInstanceByClassType(Guid classType, IFrameworkController frameworkController)
        {
            // First matching WebFeatureInstance, or null when the controller has none of that
            // class.
            return frameworkController
                .GetInstancesOfClass(classType)
                .OfType<WebFeatureInstance>()
                .FirstOrDefault();
        }
    }
}
