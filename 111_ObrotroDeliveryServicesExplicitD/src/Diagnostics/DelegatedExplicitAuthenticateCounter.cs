/*
 * Defines the "Authenticate" counter in the delegated explicit authentication category, timing
 * each Authenticate call. CreateCounterCreationData gives the matching definitions to the
 * installer, so the category literal must stay equal to Constants.Category.
 */
namespace Obrotro.DeliveryServices.Explicit.Delegated.Server.Diagnostics
{
    using System.Diagnostics;

    using Obrotro.DeliveryServices.PerformanceCounters;

    public class DelegatedExplicitAuthenticateCounter : AverageRateTotalCounterStopWatch
    {
        public const string AuthenticationCounterName = "Authenticate";

        public DelegatedExplicitAuthenticateCounter()
            : base("Obrotro Delegated Explicit Authentication", AuthenticationCounterName, true)
        {
        }

        public static CounterCreationData[] CreateCounterCreationData()
        {
            return AverageRateTotalCounterStopWatch.CreateCounterCreationData(AuthenticationCounterName);
        }
    }
}
