namespace Obrotro.DeliveryServices.Install.Tools.Shared.PresentationModel.ViewModel
{
    /// <summary>
    /// Indicates that a view model or model supports notification that a
    /// window has been activated and deactivated.
    /// </summary>
    public interface ISupportActivationNotification
    {
        /// <summary>
        /// Sender is the window whose activation changed.
        /// </summary>
        void Activated(object sender);
        void Deactivated(object sender);
    }
}
