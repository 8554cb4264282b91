/*
 * Defines the callback performance counter in the "Obrotro AG Basic" category and provides its
 * creation data to the installer.
 */
using Obrotro.DeliveryServices.PerformanceCounters;
using System.Diagnostics;

namespace Obrotro.DeliveryServices.Authentication.GallaVik.PerformanceCounters
{
    public partial class AGCallbackCounter : AverageRateTotalCounterStopWatch
    {
        public const string AGCallbackName = "AG Callback";

        /// <summary>
        /// Category and counter names here must match what CountersInstaller registers.
        /// </summary>
        public AGCallbackCounter() : base( "Obrotro AG Basic", "AG Callback", true )
        {
        }


        static public CounterCreationData[] CreateCounterCreationData()
        {
            return CreateCounterCreationData( AGCallbackName );
        }
    }

}
