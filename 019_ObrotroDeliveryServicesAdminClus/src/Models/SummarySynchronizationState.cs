/*
 * Defines the summary synchronization states. The values are implicit, so NotStarted is 0 and is
 * what an unset field of this type holds.
 */
namespace Obrotro.DeliveryServices.Admin.Cluster.ScopeNode.Models
{
    using Obrotro.DeliveryServices.Admin.Cluster.ScopeNode.Properties;
    using Obrotro.DeliveryServices.Admin.Utils;
    using Obrotro.DeliveryServices.Admin.Cluster.Model;

    public enum SummarySynchronizationState
    {
        NotStarted,
        InProgress,
        Completed,
        Errored,
        /// <summary>
        /// Unknown is last, with value 4.
        /// </summary>
        Unknown

    }
}
