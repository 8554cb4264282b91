/*
 * Builds the message-box content that sums up a store for export: name, URL and access form the
 * part that is always shown, while default gateway, other gateway names and internal and external
 * beacon addresses form the expandable part. The constructor copies its inputs into private lists,
 * and read-only properties join each list into one display string.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Obrotro.DeliveryServices.Admin.Presentation.Attributes;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.ExpandableMessageBox;
using Obrotro.DeliveryServices.Admin.Roaming.StoreExtensions.Properties;
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
using Obrotro.DeliveryServices.Admin.Stores.Model;

namespace Obrotro.DeliveryServices.Admin.Roaming.StoreExtensions.ViewModels
{
   public class StoreCfgExportProvFileExpandableViewModel : ExpandableMessageBoxContentViewModelBase
   {
      /// <summary>
      /// These stay empty unless the matching constructor argument is non-null; they hold gateway
      /// names and beacon addresses.
      /// </summary>
      private readonly List<string> otherGateways = new List<string>();
      private readonly List<string> internalBeacons = new List<string>();
      private readonly List<string> externalBeacons = new List<string>();

      public StoreCfgExportProvFileExpandableViewModel(
         StoreSiteSummary store,
         string defaultGatewayName,
         List<string> otherGatewayNames,
         List<BeaconDTO> intBeacons,
         List<BeaconDTO> extBeacons)
      {
         // The store must be non-null, since its details and URL are read at once.
         Name = store.IISSiteDetails.FriendlyName;
         Url = store.Url;
         DefaultGateway = defaultGatewayName;
         // An empty or null default gateway name means internal access; any other name, such as
         // "GW1", means public.
         Access = string.IsNullOrEmpty(DefaultGateway) ? Resources.StoreDisplayDTO_StoreAccessInternal : Resources.StoreDisplayDTO_StoreAccessPublic;

         if (otherGatewayNames != null)
         {
            otherGateways.AddRange(otherGatewayNames);
         }

         if (intBeacons != null)
         {
            // Only each beacon's Address is kept, so the display shows addresses rather than whole
            // beacon objects.
            internalBeacons.AddRange((from elem in intBeacons
               select elem.Address).ToList());
         }

         if (extBeacons != null)
         {
            externalBeacons.AddRange((from elem in extBeacons
               select elem.Address).ToList());
         }
      }

      [LocalizedDisplayName(typeof(Resources), "StoreCfgProvFileExpandableViewModel_StoreName")]
      public string Name { get; set; }

      [LocalizedDisplayName(typeof(Resources), "StoreCfgProvFileExpandableViewModel_TitleAccess")]
      public string Access { get; set; }

      [LocalizedDisplayName(typeof(Resources), "StoreCfgProvFileExpandableViewModel_StoreAddress")]
      public string Url { get; set; }

      [LocalizedDisplayName(typeof(Resources), "StoreCfgExportProvFileExpandableViewModel_DefaultGateway")]
      public string DefaultGateway { get; set; }

      /// <summary>
      /// Joined with the resource list separator; an empty list gives null, not an empty string.
      /// </summary>
      [LocalizedDisplayName(typeof(Resources), "StoreCfgExportExpandableViewModel_OtherGateways")]
      public string OtherGateways => otherGateways.Count > 0 ? String.Join(Resources.ListStringItemSeparator, otherGateways.ToArray()) : null;

      [LocalizedDisplayName(typeof(Resources), "StoreCfgExportProvFileExpandableViewModel_InternalBeacons")]
      public string InternalBeacons => internalBeacons.Count > 0 ? String.Join(Resources.ListStringItemSeparator, internalBeacons.ToArray()) : null;

      [LocalizedDisplayName(typeof(Resources), "StoreCfgExportProvFileExpandableViewModel_ExternalBeacons")]
      public string ExternalBeacons => externalBeacons.Count > 0 ? String.Join(Resources.ListStringItemSeparator, externalBeacons.ToArray()) : null;

      /// <summary>
      /// These strings name this class's own properties, so renaming one needs a matching change
      /// here.
      /// </summary>
      [Localizable(false)]
      public override IList<string> FixedContentPropertyNames => new List<string> {"Name", "Url", "Access"};

      [Localizable(false)]
      public override IList<string> ExpandableContentPropertyNames
      {
         get
         {
            // Null only when DefaultGateway is null and all three lists are empty; an empty-string
            // default still yields the list, which keeps an empty entry between the gateway and
            // beacon names.
            return DefaultGateway == null && otherGateways.Count == 0 && internalBeacons.Count == 0 && externalBeacons.Count == 0
               ? null
               : new List<string> {"DefaultGateway", "OtherGateways", "", "InternalBeacons", "ExternalBeacons"};
         }
      }
   }
}
