/*
 * Builds a map from farm name to optimal gateway out of the configuration section. Each collection
 * entry names one gateway and a list of farms. Create converts the gateway, treats a gateway named
 * "_" as none, validates it, and then records it under each of the entry's farms. Validation
 * failures and farms listed more than once are logged, traced and thrown as
 * ConfigurationErrorsException, so one bad entry stops the whole configuration from loading. A
 * farm mapped to null has no optimal gateway.
 */
using System.Configuration;
using System.Linq;
using Obrotro.DeliveryServices.ResourcesCommon.Configuration;
using Obrotro.DeliveryServices.ResourcesCommon.Models;
using Obrotro.DeliveryServices.ResourcesCommon.Web.Helpers;
using com.obrotro.wi.config;
using com.obrotro.wing.config;
using com.obrotro.wing.core;

namespace Obrotro.DeliveryServices.ResourcesCommon.Web.Manager
{
    /// <summary>
    /// A parser to read optimal gateway for farm configuration settings.
    /// </summary>
    public class OptimalGatewaysForFarmsConfigurationParser : AbstractBaseConfigurationParser<OptimalGatewayForFarmsConfigurationSection>
    {
        /// <summary>
        /// The default section name
        /// </summary>
        public static readonly string DefaultSectionName = "obrotro.deliveryservices/optimalGatewayForFarmsCollection";

        public OptimalGatewaysForFarmsConfigurationParser()
            : base(DefaultSectionName)
        {
        }

        /// <summary>
        /// Creates the optimal gateway for farm settings.
        /// </summary>
        /// <returns></returns>
        public OptimalGatewayForFarmsConfiguration Create()
        {
            var section = GetConfigurationSection();
            var optimalGatewayForFarmsConfiguration = new OptimalGatewayForFarmsConfiguration();
            // The result map is shared across all entries. That is what lets a farm named in two
            // different entries be caught as a duplicate.
            foreach (var optimalGatewayForFarmsElement in section.OptimalGatewayForFarmsCollection.Entries())
            {
                var optimalGateway = ToGatewayConfiguration(optimalGatewayForFarmsElement.OptimalGateway);
                // A gateway named "_" is turned into null, which passes validation and is stored
                // as a null value. The farm is still registered and still counts for duplicate
                // detection.
                if (optimalGateway != null && optimalGateway.Name == "_")
                {
                    optimalGateway = null; // An optimal gateway of "_" is no optimal gateway at all
                }
                // Validation runs once per entry, before any of its farms are added. An invalid
                // gateway therefore throws without adding any of that entry's farms.
                ValidateOptimalGateway(optimalGateway);
                foreach (var farmName in optimalGatewayForFarmsElement.Farms.FarmNames)
                {
                    AddOptimalGatewayForFarmWithValidation(
                        optimalGatewayForFarmsConfiguration,
                        farmName,
                        optimalGateway,
                        optimalGatewayForFarmsElement.EnabledOnDirectAccess);
                }
            }

            return optimalGatewayForFarmsConfiguration;
        }

        /// <summary>
        /// Unlike the converter in GatewaysConfigurationParser, this one does not drop gateways
        /// without hosts. An empty host list is left for ValidateOptimalGateway to reject with an
        /// exception instead of being silently ignored.
        /// </summary>
        private static GatewayConfiguration ToGatewayConfiguration(GatewayElement optimalGateway)
        {
            var hostAndPorts = HostAndPortParser.Parse(optimalGateway.Hostnames.Values);
            var address = !string.IsNullOrEmpty(optimalGateway.Address) ? optimalGateway.Address : null;
            var sta = GatewaysConfigurationParser.ToStaGroup(optimalGateway);
            return new GatewayConfiguration
            {
                Name = optimalGateway.Name,
                Address = address,
                HostsAndPorts = hostAndPorts,
                StaGroup = sta,
                EnableSessionReliability = optimalGateway.EnableSessionReliability,
                UseTwoTickets = optimalGateway.UseTwoTickets
            };
        }

        /// <summary>
        /// Validates the optimal gateway configuration.
        /// </summary>
        /// <param name="optimalGateway">The optimal gateway to be validated.</param>
        private static void ValidateOptimalGateway(GatewayConfiguration optimalGateway)
        {
            if (optimalGateway == null)
            {
                // This is a valid scenario e.g. farms without optimal gateway
                return;
            }

            // For example, an optimal gateway configured with zero hostnames throws here with its
            // name in the message.
            if (!optimalGateway.HostsAndPorts.Any())
            {
                ResourcesLogger.LogOptimalGatewayMustHaveAtLeastOneHostname(optimalGateway.Name);
                TraceHelper.Tracer.WriteError(ResourcesLocaliser.OptimalGatewayForFarm_OptimalGatewayMustHaveAtLeastOneHostname(optimalGateway.Name));
                throw new ConfigurationErrorsException(ResourcesLocaliser.OptimalGatewayForFarm_OptimalGatewayMustHaveAtLeastOneHostname(optimalGateway.Name));
            }

            // A gateway with UseTwoTickets and one STA URL throws. The same gateway passes with
            // two URLs, and it also passes with zero URLs when UseTwoTickets is false.
            if (optimalGateway.UseTwoTickets && optimalGateway.StaGroup.StaURLs.Count < 2)
            {
                // Tickets will be misplaced if number of sta urls is less than 2
                ResourcesLogger.LogOptimalGatewayMustHaveAtLeastTwoStaURLs(optimalGateway.Name);
                TraceHelper.Tracer.WriteError(ResourcesLocaliser.OptimalGatewayForFarm_OptimalGatewayMustHaveAtLeastTwoStaURLs(optimalGateway.Name));
                throw new ConfigurationErrorsException(ResourcesLocaliser.OptimalGatewayForFarm_OptimalGatewayMustHaveAtLeastTwoStaURLs(optimalGateway.Name));
            }
        }

        /// <summary>
        /// Adds one farm's entry to the shared map. It throws if that farm already has an entry,
        /// whether that entry holds a gateway or null.
        /// </summary>
        private static void AddOptimalGatewayForFarmWithValidation(
            OptimalGatewayForFarmsConfiguration config,
            string farmName,
            GatewayConfiguration optimalGateway,
            bool enabledOnDirectAccess)
        {
            // The duplicate check comes before the null case, so listing a farm twice is an error
            // even when both entries use "_".
            if (config.ContainsKey(farmName))
            {
                ResourcesLogger.LogMultipleOptimalGatewaysFoundForFarm(farmName);
                TraceHelper.Tracer.WriteError(ResourcesLocaliser.OptimalGatewayForFarm_MultipleOptimalGatewaysFoundForFarm(farmName));
                throw new ConfigurationErrorsException(ResourcesLocaliser.OptimalGatewayForFarm_MultipleOptimalGatewaysFoundForFarm(farmName));
            }

            if (optimalGateway == null) // no optimal gateway for farm
            {
                TraceHelper.Tracer.WriteVerbose("No optimal gateway for farm '{0}'.", farmName);
                // An explicit null is stored rather than skipping the farm, so the key exists and
                // a later duplicate is detected.
                config[farmName] = null;
                return;
            }

            TraceHelper.Tracer.WriteVerbose("Added optimal gateway '{0}' for farm '{1}'.", optimalGateway.Name, farmName);
            // All farms of one entry share the same GatewayConfiguration instance, each wrapped
            // with that entry's EnabledOnDirectAccess flag.
            config[farmName] = new OptimalGatewayConfiguration
                               {
                                   OptimalGateway = optimalGateway,
                                   EnabledOnDirectAccess = enabledOnDirectAccess,
                               };
        }
    }
}
