/*
 * Names the Get-DSGlobalServicesUsingGateways command and collects each returned object's
 * ServiceRef and Name into the Services dictionary, keyed by ServiceRef.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using System.ComponentModel;



namespace Obrotro.DeliveryServices.Admin.RoamingModel.Powershell.Commands
{
    [Localizable(false)]
    public class GetServicesUsingGatewaysCommand : PowerShellCommandWithResultsBase
    {
        public GetServicesUsingGatewaysCommand()
        {
            CommandText = "Get-DSGlobalServicesUsingGateways";
            Services = new Dictionary<string, string>();
        }

        /// <summary>
        /// The dictionary: Service RefId, Service Name;
        /// </summary>
        public IDictionary<string,string> Services
        {
            get; 
            private set;
        }

        /// <summary>
        /// Entries are added, not replaced: two results with the same ServiceRef, or a null
        /// ServiceRef, make Dictionary.Add throw. Entries from an earlier run stay, because the
        /// dictionary is not cleared here.
        /// </summary>
        protected override void ExtractResults(Collection<PSObject> result)
        {
            foreach (var serviceData in result)
            {
                string serviceRef = serviceData.GetStringValue("ServiceRef");
                string serviceName = serviceData.GetStringValue("Name");
                Services.Add(serviceRef, serviceName);
            }
        }
    }
}
