namespace Obrotro.DeliveryServices.Admin.Utils.PowerShell.Interfaces
{
    /// <summary>
    /// Defines statuses of a restart.
    /// </summary>
    public enum RestartNeeded
    {
        /// <summary>
        /// Yes, restart is needed.
        /// </summary>
        Yes = 0,

        /// <summary>
        /// No, restart is not needed.
        /// </summary>
        No = 1,

        /// <summary>
        /// Restart state not known yet
        /// </summary>
        Maybe = 2
    }
}
