/*
 * Wraps a store site summary for display in a bindable list, adding a selection flag and a public
 * or internal access label. Selected and PublicNetworks raise PropertyChanged when set, so bound
 * views refresh. Name and AccessType are read-only and worked out on each read, with localized
 * captions.
 */
using System.ComponentModel;

using Obrotro.DeliveryServices.Admin.Presentation.Attributes;
using Obrotro.DeliveryServices.Admin.Stores.Model;
using Obrotro.DeliveryServices.Admin.Roaming.StoreExtensions.Properties;

namespace Obrotro.DeliveryServices.Admin.Roaming.StoreExtensions.Model
{
    public class StoreDisplayDTO : INotifyPropertyChanged
    {
        private bool isSelected;
        private bool isPublicNetworks;

        public StoreDisplayDTO()
        {
        }

        /// <summary>
        /// PublicNetworks is fixed here from the gateway count: a count of 2 marks the store
        /// public, while zero or a negative count marks it internal.
        /// </summary>
        public StoreDisplayDTO(StoreSiteSummary storeSiteSummary, int gatewaysCount)
        {
            Selected = false;
            StoreSiteSummary = storeSiteSummary;
            PublicNetworks = gatewaysCount > 0 ;
        }

        public StoreSiteSummary StoreSiteSummary { get; set; }

        public bool Selected
        {
            get
            {
                return isSelected;
            }
            set
            {
                isSelected = value;
                OnPropertyChanged("Selected");
            }
        }

        public bool PublicNetworks
        {
            get
            {
                return isPublicNetworks;
            }

            // The setter is private, so only the constructor sets the value.
            private set
            {
                isPublicNetworks = value;
                OnPropertyChanged("PublicNetworks");         
            }
        }

        [LocalizedDisplayName(typeof(Resources), "StoreDisplayDTO_Store")]
        public string Name
        {
            get
            {
                // Requires StoreSiteSummary to be set; the parameterless constructor leaves it
                // null.
                return StoreSiteSummary.IISSiteDetails.FriendlyName;
            }
        }

        [LocalizedDisplayName(typeof(Resources), "ResourcesDesigner_Access")]
        public string AccessType
        {
            get
            {
                // AccessType raises no change event of its own, even when PublicNetworks changes.
                return PublicNetworks
                       ? Resources.StoreDisplayDTO_StoreAccessPublic
                       : Resources.StoreDisplayDTO_StoreAccessInternal;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string fieldName)
        {
            // With no subscribers the event is null, so nothing is raised.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(fieldName));
            }
        }

    }
}
