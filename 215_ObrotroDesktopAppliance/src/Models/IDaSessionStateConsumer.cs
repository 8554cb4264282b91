namespace Obrotro.DesktopAppliance.Models
{
    /// <summary>
    /// A controller that DaSessionStateConsumerAttribute hands the session's state to.
    /// </summary>
    public interface IDaSessionStateConsumer
    {
        DaSessionState DaSessionState { get; set; }
    }
}
