using System.ComponentModel;

namespace Obrotro.GroupPolicy.Filters.ViewModel
{
    /// <summary>
    /// The view model behind the UserFilter edit view: the filter being edited.
    /// </summary>
    public class UserFilterViewModel : INotifyPropertyChanged
    {
        private IFilter _filter;

        public IFilter Filter
        {
            get { return _filter; }
            set
            {
                _filter = value;
                var handler = PropertyChanged;
                if (handler != null)
                {
                    handler(this, new PropertyChangedEventArgs("Filter"));
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
