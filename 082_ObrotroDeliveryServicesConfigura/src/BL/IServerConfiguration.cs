/*
 * Declares the queries a server answers about its own configuration: tenants, installed and
 * instantiated feature classes, framework properties, certificates and replicated file data.
 * Queries for one feature instance are keyed by its Guid.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Obrotro.DeliveryServices.Wcf.Configuration;
using Obrotro.DeliveryServices.ConfigurationReplication.Contract;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Web.IISInterfaces;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Framework;

using Obrotro.DeliveryServices.ConfigurationReplication.Configuration;

namespace Obrotro.DeliveryServices.ConfigurationReplication.BL
{
    public interface IServerConfiguration
    {
        string FeatureConfigurationFile(Guid instanceId);
        FrameworkTenantsInfo GetFrameworkTenants();
        /// <summary>
        /// The account manager is passed in on each call rather than being part of this interface.
        /// </summary>
        FeatureClassesInfo InstalledFeatureClasses(IAccountManager directoryQuery);
        FeatureInstancesInfo InstantiatedFeatureClasses();

        /// <summary>
        /// Takes a list of certificate thumbprints to exclude and a remote host name, and returns a
        /// CertificatesInfo.
        /// </summary>
        CertificatesInfo GetMissingStoreCertificates(List<string> excludeCertThumbprints, string remoteHost);
        FrameworkLevelProperties GetFrameworkProperties();

        ReplicationFileInfos GetFeatureInstanceFileData(Guid instanceId);
        /// <summary>
        /// Looks up one file of an instance by a template path, while GetReplicationFile below
        /// takes only a file string and no instance.
        /// </summary>
        ReplicationFileInfo GetInstanceFile(Guid instanceId, string templatePath);
        ReplicationFileInfo GetReplicationFile(string file);
}
}
