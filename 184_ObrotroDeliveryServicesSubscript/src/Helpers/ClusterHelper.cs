/*
 * Reads the host names of the cluster members from the configuration file owned by the cluster
 * configuration feature instance that is registered with the framework controller.
 * GetClusterMembers takes the first feature instance of a fixed class, opens that instance's own
 * config file as a mapped exe configuration, reads the cluster section and copies each member's
 * host name, in order, into a new list. If any of these steps finds nothing, it returns an empty
 * list rather than null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Linq;
using Obrotro.DeliveryServices.Features.ClusterManagement.Configuration;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
using Obrotro.DeliveryServices.Framework.Install;
using Obrotro.DeliveryServices.SubscriptionsSynchroniser.Properties;

namespace Obrotro.DeliveryServices.SubscriptionsSynchroniser.Helpers
{
    /// <summary>
    /// Cluster specific helper functions for the subscriptions synchroniser
    /// </summary>
    [Localizable(false)]
    public static class ClusterHelper
    {
        /// <summary>
        /// Parsed into a Guid to find feature instances of this class, so it must stay a valid GUID
        /// string or the constructor call throws.
        /// </summary>
        private const string ClusterConfigurationFeatureClass = "4A9F261E-DB72-4980-A8CA-09E81927A766";

        private const string ObrotroDeliveryServicesClusterPath = "obrotro.deliveryservices/clusterInformation";
        /// <summary>
        /// Gets the cluster members
        /// </summary>
        /// <returns></returns>
        public static List<string> GetClusterMembers()
        {
            SubscriptionsSynchroniserTracer.Tracer.WriteVerbose("SubscriptionSynchroniserService: Getting cluster host names");

            var result = new List<string>();

            var frameworkController = DSRegistry.GetRegistry().FrameworkController;

            // Only the first instance is used, and one that does not implement
            // IConfigurableFeatureInstance is treated as absent.
            var instance = frameworkController.GetInstancesOfClass(new Guid(ClusterConfigurationFeatureClass)).FirstOrDefault() as IConfigurableFeatureInstance;
            if (instance != null)
            {
                // Maps the feature's own config file, not the running program's, so the section is
                // read from wherever the instance says its configuration lives.
                var exeConfigurationFileMap = new ExeConfigurationFileMap { ExeConfigFilename = instance.ConfigLocation };
                var configData = ConfigurationManager.OpenMappedExeConfiguration(exeConfigurationFileMap, ConfigurationUserLevel.None);

                var section = configData.GetSection(ObrotroDeliveryServicesClusterPath) as SectionHandler;
                if (section != null)
                {
                    // Duplicate host names are copied as they are and keep their configured order.
                    for (int i = 0; i < section.Cluster.Members.Count; i++)
                    {
                        result.Add(section.Cluster.Members[i].Hostname);
                    }

                    SubscriptionsSynchroniserTracer.Tracer.WriteVerbose(
                        "SubscriptionSynchroniserService: Found {0} cluster host names", section.Cluster.Members.Count);
                }
            }

            return result;
        }
    }
}
