/*
 * Holds what Add-DSFeatureInstances needs to create one instance. ConfigurationWriterBL fills it
 * from a FeatureInstanceInfo, except Name, which comes from the matching FeatureClassInfo.
 */
using System;
using System.Collections.Generic;
using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.DeliveryServices.ConfigurationReplication.PowerShell.Helpers
{
    public class AddFeatureInstanceCmdData
    {
        public Dictionary<string, string> Data { get; set; }
        public ReadOnlyDictionary<string, string> ReadOnlyData { get; set; }
        public ReadOnlyDictionary<string, string> Parameters { get; set; }
        public String CmdletName { get; set; }
        public String Name { get; set; }
        public Guid DefinedInstanceId { get; set; }
        public String Snapin { get; set; }
    }
}
