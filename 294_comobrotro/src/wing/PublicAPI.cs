using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using com.obrotro.authentication.tokens;
using com.obrotro.wing.config;
using com.obrotro.wing.types;
using com.obrotro.wing.util.serviceselector;
using com.obrotro.wing.webpn;

namespace com.obrotro.wing
{
  /// <summary>
  /// Access a source or aggregation group. Exactly one of these will exist in a given
  /// query context.
  /// </summary>
  public interface AccessTokenValidator
  {
    /// <summary>
    /// Exactly one validator exists per query context, as it is supplied by the source or
    /// aggregation group.
    /// </summary>
    AccessTokenValidity checkAccessTokenWithExpiry(AccessToken token);

    AccessTokenValidity checkAccessTokenWithAccountInfo(SIDBasedToken token);
  }
}

namespace com.obrotro.wing
{
  /// <summary>
  /// This object transforms account information into the appropriate formats for a
  /// source or aggregation group.
  /// </summary>
  public interface AccountFormatConverter
  {
    /// <summary>
    /// Returns one entry per input account, keyed by that input object, so the caller can look up
    /// each converted result.
    /// </summary>
    Dictionary<AccountInformation, FullAccountInfo> getFullAccountInfo(
      IEnumerable<AccountInformation> accountInfos);
  }
}

namespace com.obrotro.wing
{
  /// <summary>
  /// Device-related information collected by the presentation layer in order to
  /// describe the client-side system capabilities.
  /// </summary>
  public interface DeviceInfo
  {
    string ClientName { get; set; }
    string DeviceId { get; set; }

    Address DetectedAddress { get; set; }
    void setDetectedAddress(string value);

    Address SuppliedAddress { get; set; }
    void setSuppliedAddress(string value);

    /// <summary>
    /// trustClient picks between the address the client supplied and the one detected on the server
    /// side.
    /// </summary>
    Address getAddress(bool trustClient);

    long DisplayWidth { get; set; }
    long DisplayHeight { get; set; }
  }
}

namespace com.obrotro.wing
{
  /// The data for an Icon from the MPS.
  public interface Icon
  {
    int Size { get; }
    int ColorDepth { get; }
    byte[] RawBytes { get; }
    string ImageMimeType { get; }

    /**
      * Gets the full image in PNG format
      *
      * @return An array of bytes.  Will return null if the image isn't available.
   */
    byte[] Image { get; }

    /**
         * Gets the small image in PNG format
         *
         * @return An array of bytes.  Will return null if the image isn't available.
         */
    byte[] SmallImage { get; }
  }
}

namespace com.obrotro.wing
{
  /// <summary>
  /// This object retrieves identity-related information for a user.
  /// </summary>
  public interface IdentityInfoRequester
  {
    void fillInUserIdentityInfo(SIDBasedToken token);
  }
}

namespace com.obrotro.wing
{
  /// <summary>
  /// This object updates information about an external user's password.
  /// </summary>
  public interface PasswordChanger
  {
    /// <summary>
    /// The result type reports the outcome, so failures are not limited to exceptions.
    /// </summary>
    ChangePasswordResult changePassword(AccessToken token, string oldPassword, string newPassword);
  }
}

namespace com.obrotro.wing
{
  /// <summary>
  ///   Marks an exception as being resolvable. An exception that is resolvable and
  ///   that is thrown from within an aggregator will be marked as to where the
  ///   exception was originally thrown from. This allows the presentation layer to
  ///   determine which client-side component caused the exception to be thrown.
  ///
  ///   In addition, all exceptions that are resolvable must supplement a list of
  ///   suggested solutions that may be provided to a user in case a resolution is
  ///   needed.
  /// </summary>
  public interface ResolvableException
  {
    ErrorResolution[] SuggestedResolutions { get; }

    bool HasSuggestedResolution(ErrorResolution resolution);
  }
}

namespace com.obrotro.wing
{
  /// <summary>
  /// An environment available during a static, infrequently-occurring, event, such
  /// as providing configuration information and handling aggregation events.
  /// </summary>
  public interface StaticEnvironmentAdaptor
  {
    string RequestingApplication { get; }

    string[] listResourcePath(string root, string path);

    Stream getResourceStream(string root, string path);

    string getConfigurationValue(string key);

    /**
   * Return an application-scope attribute previously stored in the servlet context
   * associated with this presentation layer interface, or <code>null</code> if none
   * is found.
   *
   * @param name the name of the attribute to retrieve
   * @return The application-scoped attribute, or <code>null</code>
   */
    object getApplicationAttribute(string name);

    /**
   * Set an application-scope attribute that will be stored within the servlet
   * context, or associated through another application-specific mechanism with this
   * physical or transformed source.
   *
   * @param name the name of the application-scoped attribute to set
   * @param value the value of the attribute to set
   */
    void setApplicationAttribute(string name, object value);
  }
}

namespace com.obrotro.wing
{
  /// <summary>
  /// An environment that exists and becomes available during user interactions with
  /// the presentation layer. This encapsulate the presentation layer's services to
  /// store session attributes.
  /// </summary>
  public interface UserEnvironmentAdaptor
  {
    /**
     * Returns items from the user session appropriate to the Wing framework's session
     * cache. The presentation layer may provide a mechanism to handle some part of
     * state caching for Wing. This cache is <i>not</i>, however, what will be
     * provided to user-provided aggregators and sources at the file.
     *
     * @return a <code>Dictionary</code> representing the session's storage of the
     *         various aggregators and sources that should be cached.
     */
    Dictionary<String, Object> getSessionCache();

    /**
     * Returns a representation of user-specific state values. These are the state
     * values which should be visible to transformers and aggregators.
     *
     * @return a <code>Dictionary</code> representing the state held in a user session.
     */
    Dictionary<String, Object> getSessionState();

    /**
     * Returns a representation of a client session-specific state values. These are the state
     * values which should be visible to transformers and aggregators during a client session.
     *
     * @return a <code>Dictionary</code> representing the state held in a client session.
     */
    Dictionary<String, Object> getClientSessionState();

    /**
   * Returns a representation of all state values which are target at a specific
   * user.
   *
   * @return a <code>Dictionary</code> representing all state held for a user.
   */
    Dictionary<String, Object> getUserState();

    /**
   * Returns a representation of all state values which are specific to a particular
   * device.
   *
   * @return a <code>Dictionary</code> representing all state held for a device.
   */
    Dictionary<String, Object> getDeviceState();

    /**
   * To be called after the Wing framework has completed its processing of all new
   * state. At this point, the state storage mechanism may write the updated state to
   * disk.
   *
   * Note that transformers which update state should not be using the same instance
   * of the UserEnvironmentAdapter. The UserEnvironmentAdapter should only be given to
   * the top-level aggregator to update everything in one transaction.
   */
    void CommitState();

    /**
     * Returns whether the user environment currently represents a transaction which
     * was committed, or one which is still mutable.
     */
    bool IsCommitted();

    /// <summary>
    /// Releases the environment's resources; the interface states no rule on calling it before or
    /// after CommitState.
    /// </summary>
    void Destroy();
  }
}

namespace com.obrotro.wing.config
{
  /// <summary>
  /// An abstract specification of an <code>AddressCondition</code> which may be
  /// evaluated at runtime later.
  /// </summary>
  public interface AddressCondition
  {
    /// <summary>
    /// Evaluated at run time against a client address string; the pattern it checks is up to the
    /// implementation.
    /// </summary>
    bool test(string address);
  }
}

namespace com.obrotro.wing.core
{
  /// <summary>
  /// Contains a list of standard attribute names.
  /// </summary>
  public static class AttributeName
  {
    /// <summary>
    ///   Property inside the resource that would hold the resource id.
    /// </summary>
    public const string ID = "Obrotro.Id";

    /// <summary>
    /// Keys are namespaced with "Obrotro." so that standard attributes do not clash with attributes
    /// defined by a source.
    /// </summary>
    public const string AGGREGATION_ID = "Obrotro.AggregationId";

    public const string DISPLAY_PATH = "Obrotro.DisplayPath";

    public const string DISPLAY_NAME = "Obrotro.DisplayName";

    public const string DISPLAY_ICON = "Obrotro.DisplayIcon";

    public const string MULTI_IMAGE_ICON = "Obrotro.MultiImageIcon";

    public const string MULTI_IMAGE_ICON_INFO = "Obrotro.MultiImageIconInfo";

    public const string FULL_ICON_HASH = "Obrotro.FullIconHash";

    public const string FULL_ICON_DATA = "Obrotro.FullIconData";

    public const string DESCRIPTION = "Obrotro.Description";

    public const string NAME_OF_SOURCE = "Obrotro.NameOfSource";

    public const string TYPE_OF_SOURCE = "Obrotro.TypeOfSource";

    public const string AGGREGATION_GROUP = "Obrotro.AggregationGroup";

    public const string ACTIVE_SESSION_BEHAVIOUR = "Obrotro.PreserveActiveSession";

    public const string ID_AT_SOURCE = "Obrotro.IdAtSource";

    public const string ACCESS_URL = "Obrotro.AccessURL";

    public const string ENABLED = "Obrotro.Enabled";

    public const string RESOURCE_TYPE = "Obrotro.ResourceType";

    public const string KEYWORDS = "Obrotro.Keywords";

    public const string ORIGINALDESCRIPTION = "Obrotro.OriginalDesc";

    public const string PROPERTIES = "Obrotro.Properties";
  }
}

namespace com.obrotro.wing.core
{
  /// <summary>
  ///   The context for a given query. This has two main responsibilities: 1.) Provide
  ///   access to any necessary information to do with the aggregation context; and 2.)
  ///   Provide environmental information for a particular aggregation operation.
  /// </summary>
  public interface Context
  {
    /// <summary>
    /// Tokens are looked up per source name, so different sources can sign the same user in with
    /// different credentials.
    /// </summary>
    AccessToken getAccessToken(string sourceName);

    AccessConditions AccessConditions { get; }

    DeviceInfo ClientDeviceInfo { get; }

    AccessPrefs AccessPrefs { get; }

    UserEnvironmentAdaptor UserEnvironment { get; }

    /**
     * Acquire access to a particular cache provided by the aggregation framework.
     *
     * @param type the type of cache to be acquired. May not be <code>null</code>.
     * @return the requested cache as a <code>Dictionary</code>, or <code>null</code> if the
     *         requested cache type is unknown.
     */
    Dictionary<String, Object> getCache(CacheType type);

    /**
        * Acquire access to the operation cache
        *
        * @return the requested cache as a <code>Dictionary</code>, or <code>null</code>
        *         if the <code>CacheType.OPERATION</code> cache is unknown.
        */
    Dictionary<String, Object> OperationCache { get; }

    /**
        * Acquire access to the Screen cache
        *
        * @return the requested cache as a <code>Dictionary</code>, or <code>null</code>
        *         if the <code>CacheType.SCREEN</code> cache is unknown.
        */
    Dictionary<String, Object> ScreenCache { get; }

    /**
     * The scope information used by the aggregation framework to scope query
     * results. This value should <i>not</i> be set by user code, as the
     * aggregation framework is internally responsible for maintaining it.
     */
    string ScopeInfo { get; set; }
  }
}

namespace com.obrotro.wing.core
{
  /// <summary>
  /// Aggregators are provider which have multiple sources and possibly merging or
  /// other post-processing tasks.
  /// </summary>
  public interface IAggregator : IProvider, IDisposable
  {
    /// <summary>
    /// An aggregator holds many sources, while a transformer wraps exactly one.
    /// </summary>
    List<IProvider> Sources { get; }

    MultiFarmAuthMode MultiFarmAuthenticationMode { get; set; }
  }
}

namespace com.obrotro.wing.core
{
  /// <summary>
  /// A factory for constructing aggregators as a part of the Wing presentation system
  /// controller. Implementing factories should set any input, output, and error
  /// streams to null in order to avoid unnecessary pinning, but may reset these for
  /// their own use if desired. Implementing aggregators are guaranteed to be
  /// instantiated within a call to <code>createAggregator</code>, though they will be
  /// used later. Implementations should not rely on receiving an additional call;
  /// they have exclusive access to the objects passed as parameters at the time of
  /// creation.
  /// </summary>
  public interface IAggregatorFactory
  {
    /// <summary>
    /// Factories get exclusive use of the passed objects only during this call; the aggregator they
    /// return is used later, outside that call.
    /// </summary>
    IAggregator CreateAggregator(
      StaticEnvironmentAdaptor staticEnv,
      IEnumerable<IProvider> sources,
      com.obrotro.wing.config.Configuration configuration,
      Dictionary<string, object> aggregatorParams);
  }
}

namespace com.obrotro.wing.core
{
  /// <summary>
  /// A <code>Provider</code> is a unifying base class for <code>Source</code>,
  /// <code>Aggregator</code>, and <code>Transformer</code>.
  /// </summary>
  public interface IProvider : IDisposable
  {
    /// <summary>
    /// Every provider type shares this single query entry point, which is why sources, aggregators
    /// and transformers can be nested.
    /// </summary>
    QueryResult findResources(Query query, Context env);
  }
}

namespace com.obrotro.wing.core
{
  /// <summary>
  /// <para>
  ///   A source which provides publishes information about various entities which may
  ///   be of interest to users.
  /// </para>
  /// <para>
  ///   Sources also should describe any protocol-level information required and which
  ///   they support for themselves and Context (with respect to things such as roaming
  ///   behaviour, which are too protocol dependent for the Context to know about
  ///   directly.)
  /// </para>
  /// </summary>
  public interface ISource : IProvider, IDisposable, PasswordChanger, AccessTokenValidator, AccountFormatConverter, IdentityInfoRequester
  {
    string Name { get; }
  }
}

namespace com.obrotro.wing.core
{
  /// <summary>
  ///   A factory for constructing sources as a part of the Wing presentation system
  ///   controller. Implementing factories should set any input, output, and error
  ///   streams to null in order to avoid unnecessary pinning, but may reset these for
  ///   their own use if desired. Implementing sources are guaranteed to be instantiated
  ///   within a call to <code>createSource</code>, though they will be used later.
  ///   Implementations should not rely on receiving an additional call; they have
  ///   exclusive access to the objects passed as parameters at the time of creation.
  /// </summary>
  public interface ISourceFactory
  {
    /// <summary>
    /// Each source produced must expose a Name, which is what Context.getAccessToken uses as its
    /// key.
    /// </summary>
    ISource CreateSource(
      StaticEnvironmentAdaptor staticEnv,
      com.obrotro.wing.config.Configuration configuration,
      Dictionary<string, object> sourceParams);
  }
}

namespace com.obrotro.wing.core
{
  /// <summary>
  ///   Transformers are a form of provider which have a single <code>Source</code> and
  ///   transform the results or perform other calculations after the results are
  ///   retrieved from the source.
  /// </summary>
  public interface ITransformer : IProvider, IDisposable
  {
    IProvider Source { get; }
  }
}

namespace com.obrotro.wing.core
{
  /// <summary>
  /// A factory for constructing transformers as a part of the Wing presentation system
  /// controller. Implementing factories should set any input, output, and error
  /// streams to null in order to avoid unnecessary pinning, but may reset these for
  /// their own use if desired. Implementing transformers are guaranteed to be
  /// instantiated within a call to <code>createTransformer</code>, though they will
  /// be used later.
  /// Implementations should not rely on receiving an additional call; they have
  /// exclusive access to the objects passed as parameters at the time of creation.
  /// </summary>
  public interface ITransformerFactory
  {
    /// <summary>
    /// The transformer returned should wrap the given source and expose it through its Source
    /// property.
    /// </summary>
    ITransformer CreateTransformer(
      StaticEnvironmentAdaptor staticEnv,
      IProvider source,
      com.obrotro.wing.config.Configuration configuration,
      Dictionary<string, object> transformerParams);
  }
}

namespace com.obrotro.wing.core
{
  /// <summary>
  /// Abstractly represents an operator which is applied to query values within a
  /// <code>Query</code>.
  /// </summary>
  public enum QueryOperator
  {
    HAS_VALUE,
    HAS_VALUE_STARTING,
    // The names that other parts of the code give the same two operators.
    EQUALS = HAS_VALUE,
    Equals = HAS_VALUE,
    EXACTLY_MATCHING = HAS_VALUE,
    HAS_ANY_VALUE = HAS_VALUE_STARTING,
    Contains = HAS_VALUE_STARTING,
  }
}

namespace com.obrotro.wing.core
{
  /// <summary>
  /// Status values used to indicate the status of a source against a particular query.
  /// </summary>
  public enum QueryStatus
  {
    /// <summary>
    /// Negative value, set apart from the 0..2 result states, for a source the query does not
    /// concern.
    /// </summary>
    NOT_APPLICABLE = -1,
    /// <summary>
    /// Indicates that the returned objects represent everything which could have been
    /// returned by the source which matched the query.
    /// </summary>
    FULL = 0,
    /// <summary>
    /// Indicates that the returned objects represent objects which were returned as
    /// the result of a query, but also that the source may still match additional
    /// objects, and that these additional matches may be retrieved in the future.
    /// </summary>
    PARTIAL_PERSISTENT = 1,
    /// <summary>
    /// <para>
    ///   Indicates that the returned objects represent objects which were returned as
    ///   the result of a query. In addition, at the time of the query, more objects
    ///   existed in the source which could have been returned, however, in the future,
    ///   those additional objects may not be retrievable from the source.
    /// </para>
    /// <para>
    ///   Typically, sources will return this in the case that their protocol is not
    ///   persistent.
    /// </para>
    /// </summary>
    PARTIAL_TEMPORARY = 2,
    // The names that other parts of the code give the same states: a complete answer, a partial
    // one, and a source that failed or could not be reached.
    NORMAL = FULL,
    Success = FULL,
    Successful = FULL,
    ALL_SOURCES_COMPLETED = FULL,
    PARTIAL = PARTIAL_PERSISTENT,
    UNAVAILABLE = PARTIAL_TEMPORARY,
    SEE_ART_FOR_FAILURES = PARTIAL_TEMPORARY,
    Error = PARTIAL_TEMPORARY,
    Completed = FULL,
    NoResults = FULL,
    Waiting = PARTIAL_PERSISTENT,
    Retry = PARTIAL_TEMPORARY,
  }
}

namespace com.obrotro.wing.core
{
  /// <summary>
  /// Defines a set of common resource types.
  /// </summary>
  public static class ResourceType
  {
    public const string FOLDER = "Obrotro.Folder";
  }
}

namespace com.obrotro.wing
{
  /// <summary>
  ///   Encapsulates information about how clients are supposed to be able to access a
  ///   given application. This should only be present on Source item results, never
  ///   aggregation group results.
  /// </summary>
  public interface AccessPrefs
  {
    ClearTypeRemoting AllowClearTypeRemoting { get; set; }

    AppDisplaySize AppDisplaySize { get; set; }

    BandwidthProfile BandwidthProfile { get; set; }

    ColorDepth ColorDepth { get; set; }

    AudioQuality AudioQuality { get; set; }

    KeyPassthroughOption KeyPassthroughOption { get; set; }

    /// <summary>
    /// null means no preference, leaving the setting to other configuration; true and false
    /// override it.
    /// </summary>
    Nullable<bool> PrinterEnabled { get; set; }

    Nullable<bool> SpecialFolderRedirectionEnabled { get; set; }

    Nullable<bool> COMPortEnabled { get; set; }

    Nullable<bool> VirtualCOMPortEnabled { get; set; }

    Nullable<bool> SmartCardAuth { get; set; }

    Nullable<bool> PassthroughAuth { get; set; }

    Nullable<bool> SSPIAuth { get; set; }

    CultureInfo PrefLocale { get; set; }

  }
}

namespace com.obrotro.wing.rade
{
  /// <summary>
  /// Handles streaming service requests supplied as XML.
  /// </summary>
  public interface RadeService
  {
    string parseRadeRequests(string xml);
  }
}
