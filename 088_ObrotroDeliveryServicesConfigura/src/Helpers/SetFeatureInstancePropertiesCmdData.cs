/*
 * Pairs an instance id with its data dictionary, forming one entry sent to
 * Set-DSFeatureInstanceProperties.
 */
using System;
using System.Collections.Generic;
using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.DeliveryServices.ConfigurationReplication.PowerShell.Helpers
{
    public class SetFeatureInstancePropertiesCmdData
    {
        public Dictionary<string, string> Data { get; set; }
        public Guid InstanceId { get; set; }
    }
}
