/*
 * Reads a store's external endpoints by running Get-DSStoreExternalEndpoints for an IIS site and
 * turning each returned PowerShell object into an Endpoint. Results arrive through the
 * ExtractResults override, which fills Endpoints; until that runs, Endpoints is null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Obrotro.DeliveryServices.Admin.Stores.Model;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using System.Collections.ObjectModel;
using System.Management.Automation;

namespace Obrotro.DeliveryServices.Admin.Stores.PowerShell.Commands
{
    [Localizable(false)]
    public class GetExternalEndpointsCommand : PowerShellCommandWithResultsBase
    {
        public GetExternalEndpointsCommand(IISSiteDetails iisSiteDetails)
        {
            CommandText = "Get-DSStoreExternalEndpoints";
            Parameters.Add("StoreServiceSiteId", iisSiteDetails.Id);
            Parameters.Add("StoreServiceVirtualPath", iisSiteDetails.VirtualPath);
        }

        public List<Endpoint> Endpoints { get; private set; }

        protected override void ExtractResults(Collection<PSObject> psEndpoints)
        {
            // Objects that fail conversion come back as null and are dropped here, so three
            // results where one lacks a Url yield a two-item list.
            Endpoints = psEndpoints.Select(ConvertToEndpoint).WhereNotNull().ToList();
        }

        private static Endpoint ConvertToEndpoint(PSObject psEndpoint)
        {
            var endpointId = psEndpoint.GetStringValue("Id");
            var endpointUrl = psEndpoint.GetStringValue("Url");
            // A missing Capabilities value becomes an empty array, so every Endpoint that is kept
            // has a non-null Capabilities list.
            var capabilities = psEndpoint.GetValue<string[]>("Capabilities") ?? new string[] { };

            if(String.IsNullOrEmpty(endpointId) || String.IsNullOrEmpty(endpointUrl))
            {
                return null;
            }

            return new Endpoint { Id = endpointId, Url = endpointUrl, Capabilities = capabilities.ToList() };
        }
    }
}
