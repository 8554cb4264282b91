/*
 * Each class wraps one PowerShell cmdlet. Its constructor puts the cmdlet name in CommandText and
 * adds named parameters, and a runner elsewhere executes it. The three setters pass a store site
 * id and virtual path plus the value to write. The install command takes a site id and virtual
 * path under lowercase parameter names. Only the feature-properties query reads back output,
 * copying a hashtable out of the result object.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.ServiceRecords.Admin.Model.PowerShell.Commands
{
    /// <summary>
    /// PowerShell command to run the Set-DSStoreStoreEndpoint command.
    /// </summary>
    [Localizable(false)]
    public class SetStoreEndpointCommand : PowerShellCommandNoResultBase
    {
        /// <summary>
        /// The store is addressed by site id and virtual path together; StoreServiceRecordBL fills
        /// both from the one site it found.
        /// </summary>
        public SetStoreEndpointCommand(long storeSiteId, string storeVirtualPath, string storeEndpoint)
        {
            CommandText = "Set-DSStoreStoreEndpoint";
            Parameters.Add("StoreServiceSiteId", storeSiteId);
            Parameters.Add("StoreServiceVirtualPath", storeVirtualPath);
            Parameters.Add("StoreEndpoint", storeEndpoint);
        }
    }

    /// <summary>
    /// PowerShell command to run the Set-DSStoreAuthEndpoint command.
    /// </summary>
    [Localizable(false)]
    public class SetAuthEndpointCommand : PowerShellCommandNoResultBase
    {
        public SetAuthEndpointCommand(long storeSiteId, string storeVirtualPath, string authEndpoint)
        {
            CommandText = "Set-DSStoreAuthEndpoint";
            Parameters.Add("StoreServiceSiteId", storeSiteId);
            Parameters.Add("StoreServiceVirtualPath", storeVirtualPath);
            Parameters.Add("AuthEndpoint", authEndpoint);
        }
    }

    [Localizable(false)]
    public class SetServiceRecordCommand : PowerShellCommandNoResultBase
    {
        /// <summary>
        /// serviceRecord is already-formatted XML text, or an empty string when
        /// StoreServiceRecordBL had no DTO to format.
        /// </summary>
        public SetServiceRecordCommand(long storeSiteId, string storeVirtualPath, string serviceRecord)
        {

            CommandText = "Set-DSStoreServiceRecord";
            Parameters.Add("StoreServiceSiteId", storeSiteId);
            Parameters.Add("StoreServiceVirtualPath", storeVirtualPath);
            Parameters.Add("ServiceRecord", serviceRecord);
        }
    }

    [Localizable(false)]
    public class GetFeatureInstancePropertiesCommand : PowerShellCommandWithResultBase
    {
        public GetFeatureInstancePropertiesCommand(string featureName, List<string> properties) 
        {
            CommandText = "Get-DSFeatureInstanceProperties";
            Parameters.Add("FeatureName", featureName);
            Parameters.Add("Properties", properties);
            // Starts as an empty table so FeatureProperties is never null, even before a result
            // arrives or when none does.
            FeatureProperties = new Hashtable();
        }

        protected override void ExtractResult(PSObject result)
        {
            // When the result holds no FeatureProperties value, the ?? keeps the current table
            // instead of storing null.
            FeatureProperties = result.GetValue<Hashtable>("FeatureProperties") ?? FeatureProperties;
        }

        public Hashtable FeatureProperties
        {
            get;
            private set;
        }
    }

    [Localizable(false)]
    public class InstallSRFeatureInstanceCommand : PowerShellCommandNoResultBase
    {
        public InstallSRFeatureInstanceCommand(long id, string siteVirtualPath)
        {
            CommandText = "Install-DSStoreServiceRecordFeature";
            Parameters.Add("siteId", id);
            Parameters.Add("virtualPath", siteVirtualPath);
        }
    }
}
