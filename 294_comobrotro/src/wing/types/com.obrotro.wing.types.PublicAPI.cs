using com.obrotro.authentication.tokens;
using com.obrotro.wing.util.serviceselector;

namespace com.obrotro.wing.types
{
  /// <summary>
  /// Specifies a type of proxy to use.
  /// </summary>
  public interface ProxySpecification
  {
    /// <summary>
    /// Implementations report which proxy kind applies so callers can branch on it before
    /// connecting.
    /// </summary>
    ProxyType ProxyType { get; }
  }
}

namespace com.obrotro.wing.types
{
  /// <summary>
  /// A provider of a location for a service.
  /// </summary>
  public interface ServiceLocation
  {
    string toICAAddress();
  }
}

namespace com.obrotro.wing.types
{
  /// <summary>
  /// Actions to subscribe and unsubscribe.
  /// </summary>
  public enum SubscriptionAction
  {
    Unsubscribe,
    Subscribe,
    UNSUBSCRIBE_APP = Unsubscribe,
    SUBSCRIBE_APP = Subscribe,
    UNSUBSCRIBE = Unsubscribe,
    SUBSCRIBE = Subscribe,
  }
}
