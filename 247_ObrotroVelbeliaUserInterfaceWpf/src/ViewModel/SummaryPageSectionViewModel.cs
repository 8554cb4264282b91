/*
 * Holds one titled section of a summary page: a title string and an observable list of text lines.
 */
using System.Collections.ObjectModel;
using Obrotro.Velbelia.Common;
using Obrotro.Velbelia.UserInterface.Wpf.Resources;

namespace Obrotro.Velbelia.UserInterface.Wpf.ViewModel
{
    public class SummaryPageSectionViewModel : ViewModelBase
    {
        public SummaryPageSectionViewModel()
        {
            // Both start non-null, as an empty list and an empty title, so bindings never see null
            // here.
            Items = new ObservableCollection<string>();
            TitleText = string.Empty;
        }

        public string TitleText
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        public ObservableCollection<string> Items
        {
            get { return Get<ObservableCollection<string>>(); }
            set { Set(value); }
        }
    }
}
