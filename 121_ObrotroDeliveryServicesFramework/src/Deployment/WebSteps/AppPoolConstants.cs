/*
 * Shared defaults for the app pool created when a deployer is given no pool name: a fixed pool
 * name, the NetworkService account value and a null password.
 */
using Obrotro.DeliveryServices.Framework.Deployment.Utilities;
using System;

namespace Obrotro.DeliveryServices.Framework.Web.Deployment.WebSteps
{
    /// <summary>
    /// Contains constants used for application pool.
    /// </summary>
    public class AppPoolConstants
    {
        public static readonly string DEFAULT_APP_POOL_NAME = "Obrotro Delivery Services";
        public static readonly String DEFAULT_APP_POOL_ACCOUNT = NTAccountExtensions.NetworkService.Value;
        public static readonly String DEFAULT_APP_POOL_ACCOUNT_PASSWORD = null;
    }
}
