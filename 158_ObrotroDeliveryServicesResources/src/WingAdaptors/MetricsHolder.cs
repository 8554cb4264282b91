using System;
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors
{
    /// <summary>
    /// The timings measured during one launch: started and ended, or set as a whole.
    /// </summary>
    public class MetricsHolder
    {
        private readonly Dictionary<Metrics, DateTime> starts = new Dictionary<Metrics, DateTime>();
        private readonly Dictionary<Metrics, TimeSpan> durations = new Dictionary<Metrics, TimeSpan>();

        public void StartMetricTiming(Metrics metric, DateTime startTime)
        {
            starts[metric] = startTime;
        }

        /// <summary>
        /// Ends a timing that was started; one that never started is left unmeasured.
        /// </summary>
        public void EndMetricTiming(Metrics metric, DateTime endTime)
        {
            DateTime start;
            if (starts.TryGetValue(metric, out start))
            {
                durations[metric] = endTime - start;
            }
        }

        public void SetMetricDuration(Metrics metric, TimeSpan duration)
        {
            durations[metric] = duration;
        }

        /// <summary>
        /// The measured durations.
        /// </summary>
        public IDictionary<Metrics, TimeSpan> Durations
        {
            get { return durations; }
        }
    }
}
