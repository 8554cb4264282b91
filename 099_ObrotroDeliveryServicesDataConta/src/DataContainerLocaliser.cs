/*
 * Exposes the data container's message formats from the assembly resources. Each property reads
 * the resource on every access and does not cache it.
 */
using Obrotro.DeliveryServices.DataContainer.Properties;

namespace Obrotro.DeliveryServices.DataContainer
{
    /// <summary>
    /// The data container's localised message formats.
    /// </summary>
    public static class DataContainerLocaliser
    {
        public static string TimeoutAcquiringWriteLock
        {
            // DataContainerLogger formats this same resource with one argument, the action.
            get { return Resources.TimeoutAcquiringWriteLock; }
        }

        public static string FailedToUpgradeToWriteLock
        {
            get { return Resources.FailedToUpgradeToWriteLock; }
        }
    }
}
