/*
 * Supplies the WPF Window that dialogs can use as their owner.
 */
using System.Windows;

namespace Obrotro.DeliveryServices.Install.Tools.Shared.PresentationModel
{
    public interface IDialogOwnerProvider
    {
        Window Owner { get; }
    }
}
