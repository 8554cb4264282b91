/*
 * Defines how a feature instance, identified by Id and with a deployed flag, is updated from one
 * version to another. It has three hooks: one before deploy, one after deploy, and one after
 * configuration restore. Each hook receives both versions and a property dictionary.
 */
#region Namespaces

using System;
using System.Collections.Generic;
using Obrotro.DeliveryServices.Framework.Feature.Data;
using Obrotro.DeliveryServices.Framework.Properties;
using Obrotro.DeliveryServices.Framework.Feature.Exceptions;

#endregion

namespace Obrotro.DeliveryServices.Framework.Deployment.Interfaces
{
    public interface IFeatureInstanceUpdate
    {
        Guid Id { get; }

        bool IsDeployed { get; }

        /// <summary>
        /// The properties dictionary is passed by reference, so each hook can read and change the
        /// same map.
        /// </summary>
        void PreDeployUpdate(Version upgradingFrom, Version upgradingTo, Dictionary<string, Object> properties);

        void PostDeployUpdate(Version upgradingFrom, Version upgradingTo, Dictionary<string, Object> properties);

        void PostDeployUpdateConfigurationRestore(Version upgradingFrom, Version upgradingTo, Dictionary<string, Object> properties);
    }
}
