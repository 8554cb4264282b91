using System.Globalization;
using System.Management.Automation;
using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
using Obrotro.DeliveryServices.SubscriptionsManagement.Commands.Properties;

namespace Obrotro.DeliveryServices.SubscriptionsManagement.Commands
{
    /// <summary>
    /// Base of the store subscriptions cmdlets: the chunk size of the transfers to the subscriptions
    /// management service and the progress of the current operation.
    /// </summary>
    public abstract class DsStoreSubscriptionsCmdletBase : DSCmdletBase
    {
        private const int ProgressActivityId = 1;

        private string progressActivity = string.Empty;

        protected DsStoreSubscriptionsCmdletBase()
        {
            ChunkSize = SubscriptionsController.DefaultChunkSize;
        }

        /// <summary>
        /// The number of subscriptions sent to or read from the service in each call.
        /// </summary>
        [Parameter]
        [ValidateRange(1, int.MaxValue)]
        public int ChunkSize { get; set; }

        /// <summary>
        /// Starts the progress of a new activity at zero.
        /// </summary>
        protected void ClearProgress(string activity)
        {
            progressActivity = activity;
            ReportProgress(0);
        }

        /// <summary>
        /// Reports the percentage done of the current activity.
        /// </summary>
        protected void ReportProgress(int percentComplete)
        {
            WriteProgress(new ProgressRecord(ProgressActivityId, progressActivity,
                string.Format(CultureInfo.CurrentCulture, Resources.ProgressStatusFormat, percentComplete))
                {
                    PercentComplete = percentComplete
                });
        }
    }
}
