namespace Obrotro.DeliveryServices.Install.Tools.Shared.PresentationModel.ViewModel
{
    /// <summary>
    /// Indicates that a view model or model supports notification that a window
    /// has closed.
    /// </summary>
    public interface ISupportCloseNotification
    {
        /// <summary>
        /// Notifies that the window is closing and provides the opportunity to cancel the close request.
        /// </summary>
        /// <returns>True to allow closing, false to cancel.</returns>
        bool CanClose(object sender);

        /// <summary>
        /// Notifies that the window has closed.
        /// </summary>
        void Closed(object sender);
    }
}
