namespace Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox
{
    /// <summary>
    /// The button that closed a custom message box.
    /// </summary>
    public enum CustomMessageBoxResult
    {
        /// <summary>
        /// Closed another way.
        /// </summary>
        None,

        /// <summary>
        /// The OK button.
        /// </summary>
        OK,

        /// <summary>
        /// The Cancel button.
        /// </summary>
        Cancel,

        /// <summary>
        /// The same buttons under the names the feature plug-ins read them by: a yes/no question
        /// is answered with OK.
        /// </summary>
        Ok = OK,
        Yes = OK
    }

}
