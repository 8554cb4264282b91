/*
 * Minimal view contract: only a settable DataContext object for data binding.
 */
using System.Windows.Controls;

namespace Obrotro.DeliveryServices.Install.Tools.Shared.PresentationModel.View
{
    public interface IView
    {
        object DataContext { get; set; }
    }
}
