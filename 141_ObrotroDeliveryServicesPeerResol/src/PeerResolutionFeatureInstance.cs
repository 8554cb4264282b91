namespace Obrotro.DeliveryServices.PeerResolutionService.FeatureInstance
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Xml;
    using Obrotro.DeliveryServices.Framework;
    using Obrotro.DeliveryServices.Framework.Deployment.Steps;
    using Obrotro.DeliveryServices.Framework.Feature;
    using Obrotro.DeliveryServices.Framework.Feature.Abstractions;
    using Obrotro.DeliveryServices.Framework.Feature.Data;
    using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
    using Obrotro.DeliveryServices.PeerResolutionService.FeatureInstance.Properties;

    /// <summary>
    /// The Peer Resolution feature instance can be deployed into a host
    /// instance and makes peer resolution service available to be used
    /// by other feature instances living in the host.
    /// </summary>
    public class PeerResolutionFeatureInstance : ConfigurableFeatureInstanceBase
    {
        /// <summary>
        /// Key in the upgrade properties whose value maps instance ids to their pre-upgrade
        /// configuration documents.
        /// </summary>
        private const string ConfigurationPropertyName = "Configuration";
        private const string UriAttributeName = "uri";

        /// <summary>
        /// Initializes a new instance of the PeerResolutionFeatureInstance class
        /// </summary>
        /// <param name="instanceId">The instance identifier</param>
        /// <param name="classId">The class identifier</param>
        /// <param name="parentInstanceId">The host instance identifier</param>
        /// <param name="deployed">Specifies whether the instance of this feature has been deployed or not</param>
        public PeerResolutionFeatureInstance(
            Guid instanceId, Guid classId, Guid parentInstanceId, InstanceProperties data, bool deployed, IList<FeatureDependency> additionalDependencies)
            : base(instanceId, classId, parentInstanceId, data, deployed, additionalDependencies) 
        {
        }

        /// <summary>
        /// Deploys the Peer Resolution Service.
        /// </summary>
        /// <param name="parent">The host instance that Peer Resolution Service is to be deployed in</param>
        /// <param name="data">The data that could be useful in the deployment process</param>
        public override void Deploy(IFeatureInstance parent, InstanceProperties data)
        {
            try
            {
                if (data == null)
                {
                    throw new ArgumentNullException("data");
                }

                string path;
                // A missing key and an empty value both fail with the same exception naming the
                // key.
                if (!data.InstanceData.TryGetValue(Constants.DeployFolderKey, out path))
                {
                    throw new ArgumentNullException(Constants.DeployFolderKey);
                }
                
                if (String.IsNullOrEmpty(path))
                {
                    throw new ArgumentNullException(Constants.DeployFolderKey);
                }
                
                this.Path = path;
                this.ConfigLocation = System.IO.Path.Combine(path, Constants.ConfigurationFileName);
                // The instance path and configuration location are set before the Deployer is
                // built, because its constructor reads the path.
                this.ConfigTypeName = FeatureConfigurationType.Linking.ToString();

                bool startService = false;
                if (data.InstanceData.ContainsKey(Constants.StartServiceKey))
                {
                    // Boolean.Parse accepts only "True" or "False" in any letter case; "1" or
                    // "yes" throws FormatException.
                    startService = Boolean.Parse(data.InstanceData[Constants.StartServiceKey]);
                }

                string eventSource = GetValidatedEventSourceName(data.InstanceData);

                var deployer = new Deployer(this, eventSource, startService);
                deployer.Steps = deployer.CreateDeploymentSteps();
                deployer.Execute();

                // Set only if every step succeeded; any failure is traced and rethrown, leaving
                // the flag unchanged.
                this.IsDeployed = true;
            }

            catch (Exception exception)
            {
                Trace.WriteLine(@"PeerResolutionFeatureInstance:Deploy failed due to exception: ");
                Trace.WriteLine(exception.ToString());
                throw;
            }
        }

        /// <summary>
        /// Retracts the Peer Resolution Service.
        /// </summary>
        public override void Retract()
        {
            try
            {
                // Built without deploy data, so the path must already have been set on this
                // instance.
                var deployer = new Deployer(this);
                deployer.Steps = deployer.CreateRetractSteps();
                deployer.Execute();

                this.IsDeployed = false;
            }

            catch (Exception exception)
            {
                Trace.WriteLine(@"PeerResolutionFeatureInstance:Retract failed due to exception: ");
                Trace.WriteLine(exception.ToString());
                throw;
            }
        }

        /// <summary>
        /// Restores the necessary configurations after deployment.
        /// </summary>
        /// <param name="upgradingFrom">The version which is being upgraded from</param>
        /// <param name="upgradingTo">The version which is being upgraded to</param>
        public override void PostDeployUpdateConfigurationRestore(Version upgradingFrom, Version upgradingTo, Dictionary<string, object> properties)
        {
            Trace.WriteLine(@"PeerResolutionFeatureInstance:PostDeployUpdateConfigurationRestore Start");

            Version peerResolutionServiceConfigurableVersion = new Version("1.3.0.0");
            if (upgradingFrom >= peerResolutionServiceConfigurableVersion)
            {
                Trace.WriteLine(string.Format("PeerResolutionFeatureInstance: Upgrading from: {0}, nothing to do", upgradingFrom));
                return;
            }

            // Get the original configurations directly from the properties collection.  
            object oldInstanceConfigsValue;
            properties.TryGetValue(ConfigurationPropertyName, out oldInstanceConfigsValue);
            Dictionary<Guid, XmlDocument> oldInstanceConfigs = oldInstanceConfigsValue as Dictionary<Guid, XmlDocument>;
            if (oldInstanceConfigs == null)
            {
                Trace.WriteLine(@"PeerResolutionFeatureInstance: Failed to find old instances");
                return;
            }

            // A missing entry for this instance leaves the document null, which the check below
            // handles.
            XmlDocument originalDoc;
            oldInstanceConfigs.TryGetValue(base.Id, out originalDoc);
            if (originalDoc == null)
            {
                Trace.WriteLine(@"PeerResolutionFeatureInstance: Failed to find existing instance configuration file");
                return;
            }

            // Find the new/current configurations directly from the instance
            XmlDocument toBeUpdatedDoc = new XmlDocument();
            toBeUpdatedDoc.Load(base.ConfigLocation);
            if (!toBeUpdatedDoc.HasChildNodes)
            {
                Trace.WriteLine(@"PeerResolutionFeatureInstance: Failed to load current instance configuration file");
                return;
            }

            UpgradeReplicationClients(originalDoc, toBeUpdatedDoc);

            Trace.WriteLine(string.Format("PeerResolutionFeatureInstance: Updating current instance configuration file at: {0}", base.ConfigLocation));
            // The file is saved even when no clients were copied.
            toBeUpdatedDoc.Save(base.ConfigLocation);

            Trace.WriteLine(@"PeerResolutionFeatureInstance:PostDeployUpdateConfigurationRestore Completed");
        }

        /// <summary>
        /// Restores the peer names of the configured clients.
        /// </summary>
        /// <param name="original">Contains peer names which were configured previously</param>
        /// <param name="toBeUpdated">Contains peer names written by current installation which must be updated</param>
        public static void UpgradeReplicationClients(XmlDocument original, XmlDocument toBeUpdated)
        {
            if (original == null || toBeUpdated == null)
            {
                Trace.WriteLine("PeerResolutionFeatureInstance: Failed to update the configuration xml as one of the xml files could not be found.");
                return;
            }

            // Search all nodes in the original configuration file
            XmlNodeList nodes = original.SelectNodes("/configuration/obrotro.deliveryservices/peerResolver/replication/clients/add");

            // SelectNodes returns an empty list rather than null when nothing matches, in which
            // case the loop does nothing.
            if (nodes == null)
            {
                Trace.WriteLine("PeerResolutionFeatureInstance: the configuration xml was not updated as no updates were found.");
                return;
            }

            XmlNode updateNode = toBeUpdated.SelectSingleNode("/configuration/obrotro.deliveryservices/peerResolver/replication/clients");
            if (updateNode == null)
            {
                Trace.WriteLine("PeerResolutionFeatureInstance: the configuration xml was not updated as the xml node to update was not found.");
                return;
            }

            foreach (XmlNode node in nodes)
            {
                if (node.Attributes == null)
                {
                    continue;
                }

                // A node with attributes but no "uri" attribute makes the indexer return null, and
                // reading Value then throws.
                string uri = node.Attributes[UriAttributeName].Value;
                if (string.IsNullOrEmpty(uri))
                {
                    continue;
                }

                // Nodes must be imported into the target document before they can be appended to
                // it.
                XmlElement replicationClientElement = toBeUpdated.ImportNode(node, true) as XmlElement;
                if (replicationClientElement == null)
                {
                    continue;
                }

                // Rewrite the uri attribute to use the net.tcp scheme
                Uri replicationClientUri = new Uri(uri);
                replicationClientElement.SetAttribute(
                    UriAttributeName,
                    string.Format("{0}{1}{2}{3}", Uri.UriSchemeNetTcp, Uri.SchemeDelimiter, replicationClientUri.Authority, replicationClientUri.LocalPath));

                // The copied clients are appended after any clients the new installation already
                // wrote, with no duplicate check.
                updateNode.AppendChild(replicationClientElement);
            }
            
        }

        /// <summary>
        /// Retrieve the event source name from the InstanceData.
        /// Raise an exception if the event source and the parameter inconsistent.
        /// (for example, CreateDefaultEventSource == true and eventSourceName!= null),
        /// </summary>
        /// <param name="data">The deployment data.</param>
        /// <returns>The validated eventSourceName</returns>
        private static string GetValidatedEventSourceName(IDictionary<string, string> data)
        {
            bool createDefaultEventSource = false;
            if (data.ContainsKey(Constants.CreateDefaultEventSourceKey))
            {
                createDefaultEventSource = Boolean.Parse(data[Constants.CreateDefaultEventSourceKey]);
            }

            string eventSource = null;
            if (data.ContainsKey(Constants.EventSourceKey))
            {
                eventSource = data[Constants.EventSourceKey];
            }

            // Exactly one of the two must be given: the default flag set, or a non-empty name.
            // Both or neither throws.
            if ((!createDefaultEventSource && string.IsNullOrEmpty(eventSource)) || (createDefaultEventSource && !string.IsNullOrEmpty(eventSource)))
            {
                throw new ArgumentNullException(Constants.EventSourceKey);
            }

            // Null whenever the default flag is set, which tells the Deployer to create the
            // default source.
            return eventSource;
        }

        /// <summary>
        /// Creates a deployer to deploy or retract the feature instance.
        /// </summary>
        /// <returns>The deployer of the feature instance</returns>
        private Deployer GetDeployer()
        {
            bool startService = false;
            if (base.Data.ContainsKey(Constants.StartServiceKey))
            {
                startService = Boolean.Parse(base.Data[Constants.StartServiceKey]);
            }

            string eventSource;
            // Unlike GetValidatedEventSourceName, this falls back to the default name without
            // validating, so the Deployer is given a non-empty name and creates no event source.
            if (base.Data.ContainsKey(Constants.EventSourceKey) && !String.IsNullOrEmpty(base.Data[Constants.EventSourceKey]))
            {
                eventSource = base.Data[Constants.EventSourceKey];
            }
            else
            {
                eventSource = Resources.DefaultEventSourceName;
            }

            return new Deployer(this, eventSource, startService);
        }
    }
}
