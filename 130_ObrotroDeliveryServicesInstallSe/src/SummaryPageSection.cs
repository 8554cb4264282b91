/*
 * Bindable data for a summary page: a section with header and subtitle text owns a list of items,
 * and each item is a display name with an integer Level.
 */
using Obrotro.DeliveryServices.Install.ServerSetup.Core;
using System.Collections.ObjectModel;

namespace Obrotro.DeliveryServices.Install.ServerSetup.UserInterface
{
    public class SummaryPageItem : DataModel
    {
        public string DisplayName
        {
            get { return Get<string>(); }
            set { Set(value); }
        }
        public int Level
        {
            get { return Get<int>(); }
            set { Set(value); }
        }
    }

    public class SummaryPageSection : DataModel
    {
        public SummaryPageSection()
        {
            // Created here so a new section starts with an empty list rather than with no list.
            Items = new ObservableCollection<SummaryPageItem>();
        }

        public string HeaderText
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        public string SubtitleText
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        public ObservableCollection<SummaryPageItem> Items
        {
            get { return Get<ObservableCollection<SummaryPageItem>>(); }
            set { Set(value); }
        }
    }
}
