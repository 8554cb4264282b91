using com.obrotro.wing.types;

namespace com.obrotro.wing.util.serviceselector
{
  /// <summary>
  /// A discriminator indicating the mode of the selector.
  /// </summary>
  public enum ServiceSelectorType
  {
    /// <summary>
    /// Failover tries services in order; the other mode spreads requests across them.
    /// </summary>
    Failover,
    LoadBalancer,
    // The names that other parts of the code give the same two modes.
    ORDERED = Failover,
    NEXT_LOCATION = Failover,
    First = Failover,
    LOADBALANCED = LoadBalancer,
    ROUND_ROBIN = LoadBalancer,
    Iterate = LoadBalancer,
  }

  /// <summary>
  /// Manages selection of generic types for failover, load-balancing,
  /// and service-group purposes.
  /// </summary>
  public interface ServiceSelector<TService> where TService : class
  {
    /// <summary>
    /// Selects a suitable service based on failover rules.
    /// </summary>
    /// <returns>A service selected based on the rules of this selector.</returns>
    TService getService();

    /// <summary>
    /// Selects a suitable service based on failover rules.
    /// </summary>
    /// <returns>A service selected based on the rules of this selector.</returns>
    /// <remarks>
    /// This overload allows service failover to be controlled delibrately
    /// not using the configured period.
    /// </remarks>
    TService getService(bool reduceBypassDuration);
   
    /// <summary>
    /// The tried and failed marks are separate: clearTriedServices resets only the tried marks from
    /// the current round.
    /// </summary>
    bool isFailed(TService service);

    void markFailed(TService service);

    void markTried(TService service);

    void clearTriedServices();
  }
}
