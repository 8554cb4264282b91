/*
 * Times one operation into the averaging counters. When startTiming is true, the stopwatch runs
 * from construction. Dispose records the elapsed time only if the stopwatch is still running,
 * which is not the case after RecordDuration has been called.
 */
using System;
using System.Diagnostics;

namespace Obrotro.DeliveryServices.PerformanceCounters
{
    /// <summary>
    /// Records one operation: the duration handed to RecordDuration, or else, on Dispose, the time
    /// since it was started.
    /// </summary>
    public class AverageRateTotalCounterStopWatch : AveragingRateTotalCounter
    {
        private readonly Stopwatch stopwatch = new Stopwatch();

        public AverageRateTotalCounterStopWatch(string categoryName, string counterBaseName, bool startTiming)
            : this(categoryName, counterBaseName, null, startTiming)
        {
        }

        public AverageRateTotalCounterStopWatch(string categoryName, string counterBaseName, string instanceName, bool startTiming)
            : base(categoryName, counterBaseName, instanceName)
        {
            if (startTiming)
            {
                stopwatch.Start();
            }
        }

        public override void RecordDuration(TimeSpan duration)
        {
            // Reset stops the stopwatch, so Dispose will not add a second record for the same
            // operation.
            stopwatch.Reset();
            base.RecordDuration(duration);
        }

        public override void Dispose()
        {
            // A stopwatch that was never started, or was reset by RecordDuration, records nothing
            // here.
            if (stopwatch.IsRunning)
            {
                stopwatch.Stop();
                // Calls the base method directly, which skips this class's Reset.
                base.RecordDuration(stopwatch.Elapsed);
            }
            base.Dispose();
        }
    }
}
