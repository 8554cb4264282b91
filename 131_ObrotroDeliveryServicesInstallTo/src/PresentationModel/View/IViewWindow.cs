/*
 * Extends IView with a flag for showing the window as modal.
 */
using System.Windows;

namespace Obrotro.DeliveryServices.Install.Tools.Shared.PresentationModel.View
{
    public interface IViewWindow : IView
    {
        bool ShowAsModalDialog { get; set; }
    }
}
