/*
 * Describes a view model over an observable item list with a settable selection and a
 * has-selection flag.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Obrotro.DeliveryServices.Admin.Presentation.Commands.AddEditRemoveList
{
	public interface IAddEditRemoveListViewModel<T> : INotifyPropertyChanged
	{
		T SelectedItem { get; set; }
		bool HasSelectedItem { get; }

		ObservableCollection<T> Items { get; }
	}
}
