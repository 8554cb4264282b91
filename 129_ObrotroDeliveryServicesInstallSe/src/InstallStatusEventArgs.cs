using System;

namespace Obrotro.DeliveryServices.Install.ServerSetup.Core
{
    /// <summary>
    /// Used by the installer to convey progress and status updates
    /// to the ViewModel
    /// </summary>
    public class InstallStatusEventArgs : EventArgs
    {
        #region Properties
        /// <summary>
        /// Message content
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// Current step
        /// </summary>
        public double Value { get; set; }

        /// <summary>
        /// Number of total steps
        /// </summary>
        public double Total { get; set; }

        #endregion
    }
}
