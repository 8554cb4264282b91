using System.Windows.Input;
using Obrotro.DeliveryServices.Install.Tools.Shared.PresentationModel.Collections;

namespace Obrotro.DeliveryServices.Install.Tools.Shared.PresentationModel.ViewModel
{
    /// <summary>
    /// Indicates that a type will provide a collection of input bindings.
    /// </summary>
    public interface IHaveInputBindings
    {
        /// <summary>
        /// Observable so that bindings added or removed later can be noticed by whoever applies
        /// them.
        /// </summary>
        ObservableList<InputBinding> InputBindings { get; }
    }
}
