using System;

namespace Obrotro.DeliveryServices.Framework.Deployment.Steps
{
    /// <summary>
    /// Sets an attribute of a configuration file's element to a new GUID (an identity the
    /// deployment gives the feature).
    /// </summary>
    public class SetConfigurationAttributeToGuidStep : SetConfigurationAttributeStep
    {
        public SetConfigurationAttributeToGuidStep(string configFilePath, string elementXPath, string attributeName)
            : base(configFilePath, elementXPath, attributeName, Guid.NewGuid().ToString())
        {
        }
    }
}
