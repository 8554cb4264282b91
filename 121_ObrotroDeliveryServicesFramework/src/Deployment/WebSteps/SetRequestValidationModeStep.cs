/*
 * Defines a step that reuses the base configuration-attribute step to write
 * requestValidationMode="2.0" on the httpRuntime element. It writes only when the named pool's
 * managed runtime version starts with v4. Execute looks the pool up at run time, then either hands
 * off to base.Execute or returns without changing anything.
 */
using System;
using System.Collections.Generic;
using Obrotro.DeliveryServices.Framework.Deployment;
using Obrotro.DeliveryServices.Framework.Deployment.Steps;
using Obrotro.DeliveryServices.Framework.Deployment.Exceptions;
using Obrotro.DeliveryServices.Web.IISInterfaces;

namespace Obrotro.DeliveryServices.Framework.Web.Deployment.WebSteps
{
    /// <summary>
    /// Keeps ASP.NET 2.0 request validation for an application whose pool runs .NET 4: sets
    /// requestValidationMode="2.0" on system.web/httpRuntime of the configuration file. Pools of
    /// earlier runtimes know no such attribute and are left alone.
    /// </summary>
    public class SetRequestValidationModeStep : SetConfigurationAttributeStep
    {
        private const string HttpRuntimeXPath = "/configuration/system.web/httpRuntime";
        private const string RequestValidationModeAttribute = "requestValidationMode";
        private const string RequestValidationMode = "2.0";

        public SetRequestValidationModeStep(string configFilePath, IIISManager iisManager, string appPoolName)
            : base(configFilePath, HttpRuntimeXPath, RequestValidationModeAttribute, RequestValidationMode)
        {
            if (iisManager == null)
            {
                throw new ArgumentNullException("iisManager");
            }
            IISManager = iisManager;
            AppPoolName = appPoolName;
        }

        protected IIISManager IISManager { get; set; }
        protected string AppPoolName { get; set; }

        public override void Execute(IDictionary<string, object> propertyBag)
        {
            // A missing pool throws even in cases where a non-v4 pool would have needed no change,
            // so the pool must exist before this step runs.
            IAppPool appPool = IISManager.FindAppPool(AppPoolName);
            if (appPool == null)
            {
                throw new AppPoolNotFoundException { AppPoolName = AppPoolName };
            }
            // A case-insensitive prefix test: "v4.0" passes, while "v2.0", an empty string or null
            // skip the write.
            if (appPool.ManagedRuntimeVersion != null && appPool.ManagedRuntimeVersion.StartsWith("v4", StringComparison.OrdinalIgnoreCase))
            {
                base.Execute(propertyBag);
            }
        }
    }
}
