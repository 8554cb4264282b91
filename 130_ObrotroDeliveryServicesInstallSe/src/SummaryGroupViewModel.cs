/*
 * One summary-page group: action and description texts plus a bindable item list refilled from the
 * GetItems delegate.
 */
using System.Collections.ObjectModel;
using System;
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.Install.ServerSetup.UserInterface
{
    public class SummaryGroupViewModel
    {
        public string ActionText { get; set; }
        public string ItemsDescription { get; set; }
        public Func<List<InstallableItemViewModel>> GetItems { get; set; }

        public ObservableCollection<InstallableItemViewModel> SummaryItems
        {
            get { return _items; }
        }

        /// <summary>
        /// Clears and refills the same collection instance, so bindings to SummaryItems keep
        /// working; while GetItems is null the current items stay as they are.
        /// </summary>
        public void Refresh()
        {
            if (GetItems != null)
            {
                _items.Clear();
                foreach (InstallableItemViewModel item in GetItems())
                {
                    _items.Add(item);
                }
            }
        }

        private ObservableCollection<InstallableItemViewModel> _items = new ObservableCollection<InstallableItemViewModel>();
    }
}
