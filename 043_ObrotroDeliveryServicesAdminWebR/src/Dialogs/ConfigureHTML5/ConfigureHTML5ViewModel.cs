/*
 * Lets the user choose how the HTML5 client is deployed for one receiver site and saves that
 * choice through the business layer. The three choices come from one static list that every
 * instance shares. SetWebReceiver must run before the dialog saves, because it picks the current
 * choice by matching the site's HTML5Setting text to an enum name. Saving then sends both the
 * chosen enum value and the site's previous setting text.
 */
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.Admin.WebReceiver.PowerShell;
using Obrotro.DeliveryServices.Admin.WebReceiver.ScopeNode.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.Admin.WebReceiver.Model;

namespace Obrotro.DeliveryServices.Admin.WebReceiver.ScopeNode.Dialogs.ConfigureHTML5
{
    public class ConfigureHTML5ViewModel : WebReceiverDialogViewModelBase
    {
        /// <summary>
        /// Each entry pairs a resource caption with an HTML5Settings value, and only the Fallback
        /// entry carries InfoText. Because the list is static, any change to an entry is seen by
        /// every dialog instance.
        /// </summary>
        private static readonly List<HTML5SettingType> settingsTypes =
            new List<HTML5SettingType>
                {
                    new HTML5SettingType { Caption = Properties.Resources.ConfigureHTML5_DeployOptions_InstallLocally, Type = HTML5Settings.Off },
                    new HTML5SettingType { Caption = Properties.Resources.ConfigureHTML5_DeployOptions_UseIfLocalFails, Type = HTML5Settings.Fallback, InfoText = Properties.Resources.ConfigureHTML5_DeployOptions_UseIfLocalFails_InfoText},
                    new HTML5SettingType { Caption = Properties.Resources.ConfigureHTML5_DeployOptions_UseOnlyHTML5, Type = HTML5Settings.Always }
                };

        private HTML5SettingType settingType;
        private string selectedStoreUrl;
        static ConfigureHTML5ViewModel()
        {
        }

        public ConfigureHTML5ViewModel(IWebReceiversBL webReceiverBl, Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox.IMessageBoxProvider messageBoxProvider)
            :base(messageBoxProvider)
        {
            WebReceiversBL = webReceiverBl;
            var siteSummaries = webReceiverBl.GetStores() ?? new List<SiteSummary>();
            siteSummaries.Add(GetRemoteStoreSummaryItem());
        }

        public override void SetWebReceiver(SiteSummary receiver)
        {
            base.SetWebReceiver(receiver);

            // Enum names are compared with the stored text, so a setting of "Fallback" selects the
            // second entry. First throws InvalidOperationException if no name matches.
            HTML5SettingType =
                HTML5SettingTypes.First(t => t.Type.ToString() == receiver.HTML5Setting);
        }

        public HTML5SettingType HTML5SettingType
        {
            get
            {
                return settingType;
            }
            // A null value is ignored, so the selection can't be cleared once set. Entries are
            // compared by Type only, not by Equals, so a different caption with the same Type
            // raises no change.
            set
            {
                if (value == null)
                {
                    return;
                }

                if (settingType == null || settingType.Type != value.Type)
                {
                    settingType = value;
                    InvokePropertyChanged("HTML5SettingType");
                }
            }
        }

        public List<HTML5SettingType> HTML5SettingTypes
        {
            get { return settingsTypes; }
        }

        public string SelectedStoreUrl
        {
            get { return selectedStoreUrl; }
            set
            {
                // This check runs before trimming, so setting " a " while "a" is stored still
                // raises a change notification and stores "a" again.
                if (selectedStoreUrl == value)
                {
                    return;
                }
                selectedStoreUrl = value != null ? value.Trim() : null;
                InvokePropertyChanged("SelectedStoreUrl");
            }
        }

        /// <summary>
        /// The attribute lets the Unity container inject this property, and the constructor also
        /// sets it.
        /// </summary>
        [Unity.Dependency]
        protected IWebReceiversBL WebReceiversBL { get; set; }

        protected override void SaveChangesInternal()
        {
            Logger.TraceInfo("ConfigureHTML5ViewModel.SaveChanges");

            // The previous setting text is read from the site summary, which this dialog does not
            // update, so the business layer receives both the old value and the new one.
            WebReceiversBL.UpdateHTML5Config(receiverSiteSummary.IISSiteDetails, HTML5SettingType.Type, receiverSiteSummary.HTML5Setting);
        }

        /// <summary>
        /// Builds a placeholder entry with an empty URL that is flagged as a remote store.
        /// </summary>
        private SiteSummary GetRemoteStoreSummaryItem()
        {
            return new SiteSummary()
                                {
                                    StoreFriendlyName = Properties.Resources.CreateSiteWizard_StoreUrl_Select_Remote_Store,
                                    StoreUrl = string.Empty,
                                    IsRemoteStore = true
                                };
        }
    }
}
