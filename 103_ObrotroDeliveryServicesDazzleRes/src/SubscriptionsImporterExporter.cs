/*
 * Moves every user's subscriptions and the schema details between the database and an XML
 * document, in both directions. Export asks a newly created subscription manager for all users'
 * subscriptions and the schema details. It then writes them as an exportedData root that carries
 * version attributes and a users, user, subscription tree, with every element in one fixed XML
 * namespace. Import parses such text, checks the root and that the version is exactly 1.0,
 * rebuilds the same dictionary and details object, and hands them with the chosen import type to
 * another new manager. Metadata text is written and read by the manager's static serialize and
 * deserialize helpers, so both directions share one format.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Models.Data;

namespace Obrotro.DeliveryServices.DazzleResources.SubscriptionAdo
{
    public enum ImportType
    {
        Merge,
        Replace
    }
    
    public class SubscriptionsImporterExporter
    {
        private const string Namespace = "http://obrotro.com/delivery-services/1-0/exportedSubscriptions";
        private readonly IIdGenerator IdGenerator;
        private readonly string ConnectionString;
        private readonly string ProviderName;

        /// <summary>
        /// The id generator is only handed on to each manager. When none is given, one
        /// CryptoServiceProviderRandomIdGenerator is created here and shared by every manager this
        /// instance builds.
        /// </summary>
        public SubscriptionsImporterExporter(string connectionString, string providerName = "System.Data.SqlClient", IIdGenerator idGenerator = null)
        {
            IdGenerator = idGenerator ?? new CryptoServiceProviderRandomIdGenerator();
            ProviderName = providerName;
            ConnectionString = connectionString;
        }

        /// <summary>
        /// Each call builds a new manager that the caller disposes in a using block, so no manager
        /// outlives a single export or import.
        /// </summary>
        private Models.Data.AdoSubscriptionsManager GetSubscriptionManager()
        {            
            return new Models.Data.AdoSubscriptionsManager(IdGenerator, ConnectionString, ProviderName);
        }

        /// <summary>
        /// Exports subscription info from the database to xml
        /// </summary>
        /// <returns>
        /// valid xml of all subscriptions in the system
        /// </returns>
        public string Export()
        {
            // Get users subscriptions and schema details
            Dictionary<string, List<SubscriptionInfo>> usersSubscriptions;
            SchemaDetailsInfo schemaDetailsInfo;

            // Both out values are filled inside the using block and read only after the manager
            // has been disposed.
            using (Models.Data.AdoSubscriptionsManager subsMngr = GetSubscriptionManager())
            {
                subsMngr.ExportUsersSubscriptionsAndSchemaDetails(out usersSubscriptions, out schemaDetailsInfo);
            }

            // Create output xml
            var ns = (XNamespace)Namespace;
            // XElement ignores null content, so when the stored details are null the details
            // attribute is left out entirely rather than written empty.
            var detailsAttribute = (schemaDetailsInfo.Details != null)
                ? new XAttribute("details", schemaDetailsInfo.Details)
                : null;

            var exportedData = new XElement(ns + "exportedData",
                new XAttribute("versionMajor", schemaDetailsInfo.VersionMajor),
                new XAttribute("versionMinor", schemaDetailsInfo.VersionMinor),
                detailsAttribute,
                UsersToXElement(usersSubscriptions, ns));
            var xmlDocument = new XDocument(exportedData);
            return xmlDocument.ToString();
        }

        /// <summary>
        /// Writes one user element per dictionary key, in the dictionary's enumeration order. A
        /// user with an empty list still gets an element carrying only its name attribute.
        /// </summary>
        private static XElement UsersToXElement(Dictionary<string, List<SubscriptionInfo>> usersSubscriptions, XNamespace ns)
        {
            var usersXElement = new XElement(ns + "users");

            foreach (var user in usersSubscriptions)
            {
                var userXElement = new XElement(ns + "user", 
                    new XAttribute("name", user.Key));
                
                foreach (var subscriptionInfo in user.Value)
                {
                    userXElement.Add(new XElement(ns + "subscription",
                        new XElement(ns + "subscriptionId", subscriptionInfo.SubscriptionId),
                        new XElement(ns + "resourceId", subscriptionInfo.ResourceId),
                        new XElement(ns + "status", subscriptionInfo.Status),
                        new XElement(ns + "metadata", Models.Data.AdoSubscriptionsManager.SerializeMetaData(subscriptionInfo.Properties))));
                }

                usersXElement.Add(userXElement);
            }
            return usersXElement;
        }

        /// <summary>
        /// Descendants searches at any depth, so subscription elements nested deeper under the user
        /// are also picked up. A missing child element casts to null, giving a null field rather
        /// than an error.
        /// </summary>
        private static List<SubscriptionInfo> ExtractSubscriptionInfos(XElement subscriptionInfoXElement, XNamespace ns)
        {
            var subscriptionInfos =
                subscriptionInfoXElement.Descendants(ns + "subscription").Select(
                    sub =>
                    new SubscriptionInfo
                    {
                        ResourceId = (string) sub.Element(ns + "resourceId"),
                        SubscriptionId = (string) sub.Element(ns + "subscriptionId"),
                        Status = (string) sub.Element(ns + "status"),
                        Properties = Models.Data.AdoSubscriptionsManager.DeserializeMetaData((string)sub.Element(ns + "metadata"))
                        
                    }).ToList();
            return subscriptionInfos;
        }

        public void Import(string xml, ImportType importType)
        {
            var ns = (XNamespace) Namespace;
            var file = new StringReader(xml);
            // Malformed XML makes XDocument.Load throw before any of the checks below.
            XDocument xmlDocument = XDocument.Load(file);

            // The lookup uses the namespace-qualified name, so a root called exportedData without
            // the expected namespace is rejected like any other root.
            XElement xmlRoot = xmlDocument.Element(ns + "exportedData");
            if (xmlRoot == null)
            {
                throw new Exception("invalid root element");
            }

            SchemaVersion version = ReadSchemaVersion(xmlRoot);
            ImportSchema(version, xmlRoot, importType);
        }
        
        private static SchemaVersion ReadSchemaVersion(XElement xmlRoot)
        {
            var attributeVersionMajor = xmlRoot.Attribute("versionMajor");
            var attributeVersionMinor = xmlRoot.Attribute("versionMinor");
            // A missing attribute casts to null and int.Parse then throws; non-numeric text throws
            // a FormatException.
            return new SchemaVersion(int.Parse((string)attributeVersionMajor),
                int.Parse((string)attributeVersionMinor));
        }

        // For now, we don't have any versioning/compatabilty/evolvability, so "old" clients won't be able to import stuff that doesn't fit their
        // database schema, e.g., extra properties for the "metadata".
        private void ImportSchema(SchemaVersion version, XElement root, ImportType importType)
        {
            // Only exactly 1.0 is accepted. For example, versionMajor 1 with versionMinor 1
            // produces the message "Exported schema version 1.1 is not supported".
            if (!(version.MajorVersion == 1 && version.MinorVersion == 0))
            {
                var msg = string.Format("Exported schema version {0}.{1} is not supported",
                    version.MajorVersion,
                    version.MinorVersion);
                throw new Exception(msg);
            }

            var ns = (XNamespace) Namespace;
            // The version attributes are parsed again here, so the stored details record the
            // version read from the file. Details stays null when its attribute is absent.
            var schemaDetails = new SchemaDetailsInfo
                                    {
                                        VersionMajor = int.Parse((string)root.Attribute("versionMajor")), 
                                        VersionMinor = int.Parse((string)root.Attribute("versionMinor")), 
                                        Details = (string)root.Attribute("details")
                                    };

            XElement usersXElement = root.Element(ns + "users");
            if (usersXElement == null)
            {
                throw new Exception("missing 'users' element");
            }

            // ToDictionary throws if two user elements share a name or one lacks a name attribute,
            // so such a file is rejected before any manager is created.
            Dictionary<string, List<SubscriptionInfo>> usersSubscriptions =
                usersXElement.Descendants(ns + "user").ToDictionary(
                    user => (string)user.Attribute("name"),
                    user => ExtractSubscriptionInfos(user, ns));

            using (Models.Data.AdoSubscriptionsManager subsMngr = GetSubscriptionManager())
            {
                // The import type is passed through unchanged; how Merge and Replace differ is
                // decided by the manager.
                subsMngr.ImportUsersSubscriptionsAndSchemaDetails(
                                                                    usersSubscriptions,
                                                                    schemaDetails,
                                                                    importType
                                                                    );
            }
        }

        /// <summary>
        /// Holds the two parsed version numbers only for the support check in ImportSchema.
        /// </summary>
        struct SchemaVersion
        {
            public int MajorVersion { get; private set; }
            public int MinorVersion { get; private set; }

            public SchemaVersion(int versionMajor, int versionMinor) : this()
            {
                MajorVersion = versionMajor;
                MinorVersion = versionMinor;
            }
        }        
    }
}
