/*
 * Web feature instance type for roaming, adding nothing to WebFeatureInstance beyond a
 * pass-through constructor and a private trace helper. Every constructor argument, including the
 * deployed flag and extra dependencies, goes straight to the base class.
 */
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Framework.Deployment;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Feature.Data;
using Obrotro.DeliveryServices.Framework.Web.Feature.Web;
using Obrotro.DeliveryServices.RoamingFeature.Installer.AccountsUpgrade;
using Obrotro.DeliveryServices.RoamingFeature.Installer.Properties;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Security.Principal;

namespace Obrotro.DeliveryServices.RoamingFeature.Installer
{
    /// <summary>
    /// A RoamingFeatureInstance that represents an instance of type ObrotroRoaming.
    /// </summary>
    public class RoamingFeatureInstance : WebFeatureInstance
    {
        /// <summary>
        /// Initializes a new instance of RoamingFeatureInstance.
        /// </summary>
        public RoamingFeatureInstance(Guid id, Guid classType, Guid parent, InstanceProperties data, bool isDeployed, IList<FeatureDependency> additionalDependencies)
            : base(id, classType, parent, data, isDeployed, additionalDependencies)
        {
        }

        /// <summary>
        /// Formats with string.Format before tracing, so every placeholder in format must be valid
        /// and covered by args, or a FormatException is thrown.
        /// </summary>
        private static void TraceLine(string format, params object[] args)
        {
            Trace.WriteLine(string.Format(format, args));
        }

    }
}
