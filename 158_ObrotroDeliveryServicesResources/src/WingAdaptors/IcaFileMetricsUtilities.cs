using System.Globalization;
using com.obrotro.wing;

namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors
{
    /// <summary>
    /// Writes the launch timings into the ICA file's application section, in milliseconds.
    /// </summary>
    public static class IcaFileMetricsUtilities
    {
        public static void ApplyMetrics(ICAFile icaFile, MetricsHolder metrics)
        {
            foreach (var duration in metrics.Durations)
            {
                icaFile.setValue(ICAConstants.SECTION_APPLICATION, duration.Key.ToString(),
                    ((long)duration.Value.TotalMilliseconds).ToString(CultureInfo.InvariantCulture));
            }
        }
    }
}
