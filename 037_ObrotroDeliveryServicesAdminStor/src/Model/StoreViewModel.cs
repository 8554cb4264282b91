 /*
  * Wraps one store site summary for display, exposing the summary's friendly name, URL,
  * application sync flag and status messages. The status messages are copied into an observable
  * collection once, in the constructor, so later changes to the summary's own message list are not
  * reflected in StatusItems.
  */
 using System.Collections.ObjectModel;
 using Obrotro.DeliveryServices.Admin.Stores.Properties;
 using Obrotro.DeliveryServices.Admin.Utils;
 using Obrotro.DeliveryServices.Admin.Utils.Logging;

 namespace Obrotro.DeliveryServices.Admin.Stores.Model
 {
     public class StoreViewModel : ServiceSummary<StoreSiteSummary>, IStoreViewModel
     {
         private readonly ObservableCollection<StatusMessage> statusItems = new ObservableCollection<StatusMessage>();

         public StoreViewModel(StoreSiteSummary storeSiteSummary)
             : base(storeSiteSummary)
         {
             Logger.TraceInfo("StoreViewModel Constructor");
             Logger.TraceInfo("FriendlyName     : {0}", FriendlyName);
             Logger.TraceInfo("URL              : {0}", Url);

             // Each message is added in the order the summary enumerates it, and this is the only
             // place the collection is filled.
             foreach (var message in storeSiteSummary.StatusMessages)
                 statusItems.Add(message);
         }

         public ObservableCollection<StatusMessage> StatusItems
         {
             get
             {
                 return this.statusItems;
             }
         }

         public bool IsApplicationSyncEnabled
         {
             get
             {
                 return SiteSummary.IsApplicationSyncEnabled;
             }
         }

         /// <summary>
         /// The interface is implemented explicitly, so this summary is reachable only through an
         /// IStoreViewModel reference. StoresViewModel reads it that way when it publishes
         /// selection changes.
         /// </summary>
         StoreSiteSummary IStoreViewModel.SiteSummary
         {
             get { return SiteSummary; }
         }
     }
 }
