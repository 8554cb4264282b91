using System.Windows;

namespace Obrotro.DeliveryServices.Install.Tools.Shared.PresentationModel.ViewModel
{
    /// <summary>
    /// Indicates that a view model or model supports notification that a
    /// window has initialized.
    /// </summary>
    public interface ISupportInitializedNotification
    {
        /// <summary>
        /// Notifies that the window has been initialized.
        /// </summary>
        void Initialized(object sender);
    }
}
