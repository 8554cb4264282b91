/*
 * Static helpers that turn wizard settings into ReviewItem key/value pairs for display. Each
 * builder sets Key to a caption and Value to a display string. The farm and merchandising-server
 * builders share CreateCollectionSummaryString. It joins names with a resource separator, or
 * returns a resource "none" text when the list is empty.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Obrotro.DeliveryServices.Admin.Common.Properties;
using Obrotro.DeliveryServices.Admin.Presentation.Model;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;

namespace Obrotro.DeliveryServices.Admin.Common
{
    public class ReviewItemUtils
    {
        public static ReviewItem BuildIISSiteSettings( ServiceLocationViewModel viewModel, string caption )
        {
            ReviewItem iisSettings = new ReviewItem();
            iisSettings.Key = caption;
            // Only the virtual folder is shown for the IIS site; the rest of the view model is not
            // used.
            iisSettings.Value = viewModel.VirtualFolder;
            return iisSettings;
        }

        public static ReviewItem BuildFarmSettings( ObservableCollection<string> xmlServiceServers, string farmName, string caption )
        {
            // For example, farm "F1" with servers A and B gives F1, the farm separator, A, the
            // list separator, then B. With no farm name, the value is just the server list.
            string summary = CreateFarmString( farmName, xmlServiceServers );
            ReviewItem farmSettings = new ReviewItem();
            farmSettings.Key = caption;
            farmSettings.Value = summary;
            return farmSettings;
        }

        public static ReviewItem BuildMerchandisingServersViewModelSummary( ObservableCollection<string> merchandisingServers )
        {
            ReviewItem merchandisingServersSettings = new ReviewItem();
            merchandisingServersSettings.Key = Resources.AuthenticationReviewSettingsViewModel_BuildMerchandisingServersViewModelSummary_Merchandising_Servers;
            merchandisingServersSettings.Value = CreateCollectionSummaryString( merchandisingServers );
            return merchandisingServersSettings;
        }

        static string CreateFarmString( string farmName, IEnumerable<string> servers )
        {
            return CreateFarmNameString( farmName ) + CreateCollectionSummaryString( servers );
        }
        
        static string CreateFarmNameString( string farmName )
        {
            string serverName = "";
            // A null or empty farm name yields an empty prefix, so no separator is added.
            if( !string.IsNullOrEmpty( farmName ) )
            {
                serverName = farmName + Resources.ReviewSettingsViewModelBase_CreateFarmString_FarmStringSeparator;
            }
            return serverName;
        }

        public static string CreateCollectionSummaryString( IEnumerable<string> servers )
        {
            // servers must not be null, because Any throws on null. An empty sequence gets the
            // "none" text instead of an empty string.
            if( servers.Any() )
            {
                return string.Join( Resources.ReviewSettingsViewModelBase_CreateServerList_Separator, servers.ToArray() );
            }
            return Resources.ReviewSettingsViewModelBase_CreateCollectionSummaryString_None_String;
        }
    }
}
