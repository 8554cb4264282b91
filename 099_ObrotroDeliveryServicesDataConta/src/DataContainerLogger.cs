/*
 * Reports lock timeouts in two places: as an English warning through the DataContainer tracer, and
 * as a warning in the service log under category 2401. The service-log message uses the localised
 * resource text, formatted with the action that timed out.
 */
using Obrotro.DeliveryServices.DataContainer.Properties;
using Obrotro.DeliveryServices.Logging.Attributes;
using Obrotro.DeliveryServices.Logging.Common;

namespace Obrotro.DeliveryServices.DataContainer
{
    /// <summary>
    /// The events that the data container writes to the service log.
    /// </summary>
    [LoggingConstantsClass]
    public static class DataContainerLogger
    {
        [LoggingCategory("Data Container")]
        public const short DataContainerCategory = 2401;

        /// <summary>
        /// Codes 1 and 2 share DataContainerCategory, so the pair of code and category tells a
        /// write-lock timeout from an upgradeable-lock timeout.
        /// </summary>
        private const short TimeoutAcquiringWriteLockCode = 1;
        private const short TimeoutAcquiringUpgradeableLockCode = 2;

        public static void FailedToAcquireWriteLock(string action)
        {
            TraceHelper.Tracer.WriteWarning("A timeout occurred waiting for a write lock for: {0}", action);
            // The resource text is a format string, and its single placeholder is filled with the
            // action.
            Logger.LogMessage(TimeoutAcquiringWriteLockCode, DataContainerCategory, MessageType.Warning, null,
                string.Format(Resources.TimeoutAcquiringWriteLock, action));
        }

        public static void FailedToAcquireUpgradeableLock(string action)
        {
            TraceHelper.Tracer.WriteWarning("A timeout occurred waiting for an upgradeable lock for: {0}", action);
            // Does the same as the write-lock case, but with code 2 and the upgradeable-lock
            // resource.
            Logger.LogMessage(TimeoutAcquiringUpgradeableLockCode, DataContainerCategory, MessageType.Warning, null,
                string.Format(Resources.TimeoutAcquiringUpgradeableLock, action));
        }
    }
}
