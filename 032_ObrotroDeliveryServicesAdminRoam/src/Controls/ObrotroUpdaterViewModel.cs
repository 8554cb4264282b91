/*
 * Builds one plugin view model for each entry of ObrotroUpdaterPlugin.Plugins at construction and
 * exposes that fixed list. Validate sets the view model to valid and clears the reason.
 * InvokePropertyChanged lets code in the same assembly raise change notifications for any property
 * name.
 */
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.Admin.Presentation.Controls;
using Obrotro.DeliveryServices.Admin.Roaming.StoreExtensions.Model;
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;

namespace Obrotro.DeliveryServices.Admin.Roaming.StoreExtensions.Controls
{
    public class ObrotroUpdaterViewModel : ControlViewModelBase
    {
        private readonly List<ObrotroUpdaterPluginViewModel> plugins;

        public ObrotroUpdaterViewModel()
        {
            // ToList takes a snapshot, so plugins added to the source later do not appear here.
            plugins = (from p in ObrotroUpdaterPlugin.Plugins select new ObrotroUpdaterPluginViewModel(p)).ToList();
        }

        public List<ObrotroUpdaterPluginViewModel> Plugins
        {
            get { return plugins; }
        }

    

        internal void InvokePropertyChanged(string property)
        {
            OnPropertyChanged(property);
        }

        public void Validate()
        {
            IsValid = true;
            this.InvalidReason = null;
     }
    }
}
