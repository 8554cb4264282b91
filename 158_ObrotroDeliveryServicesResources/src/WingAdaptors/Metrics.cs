namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors
{
    /// <summary>
    /// The timings of a launch that are written into its ICA file.
    /// </summary>
    public enum Metrics
    {
        LAUNCH_PAGE_DURATION,
        NAME_RESOLUTION_DURATION,
        TICKET_REQUEST_DURATION
    }
}
