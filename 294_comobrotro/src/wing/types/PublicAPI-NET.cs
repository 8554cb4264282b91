using System;
using System.IO;
using System.Net.Sockets;
using System.Globalization;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Obrotro.DeliveryServices.Diagnostics;
using com.obrotro.wing;
using com.obrotro.wing.config;
using com.obrotro.wing.core;
using com.obrotro.wing.rade;
using com.obrotro.wing.types;
using com.obrotro.wing.util;
using com.obrotro.wing.util.serviceselector;
using com.obrotro.wing.webpn;
using PublicAPI.coreapi;
using Utilities;

namespace com.obrotro.wing.types
{
  /** Constants for the different types of ssl sslProtocol. */
  public sealed class SSLProtocol
  {
    /// <summary>
    /// Instances are compared by reference or by their text; the private constructor means only
    /// these two values can exist.
    /// </summary>
    public static readonly SSLProtocol SSL = new SSLProtocol("SSL protocol");

    public static readonly SSLProtocol TLS = new SSLProtocol("TLS protocol");

    /// <summary>
    /// The display text doubles as the identity key that ToICAString matches on, so renaming a
    /// label is safe only if both values stay distinct.
    /// </summary>
    private readonly string protocol;

    private SSLProtocol(string protocol)
    {
      this.protocol = protocol;
    }

    public override string ToString()
    {
      return protocol;
    }

    /// <summary>
    /// Maps this protocol to the secure-channel value written into launch files; any protocol that
    /// is neither SSL nor TLS falls back to the detect value.
    /// </summary>
    public string ToICAString()
    {
      string icaStr = ICAConstants.VALUE_SECURE_CHANNEL_PROTOCOL_DETECT;

      // String == on these labels compares contents, so a matching label is enough even without
      // the same instance.
      if (protocol == SSLProtocol.SSL.protocol)
      {
        icaStr = ICAConstants.VALUE_SECURE_CHANNEL_PROTOCOL_SSL;
      }
      else if (protocol == SSLProtocol.TLS.protocol)
      {
        icaStr = ICAConstants.VALUE_SECURE_CHANNEL_PROTOCOL_TLS;
      }
      return icaStr;
    }
  }

  /** Class for the different types of streaming license */
  public sealed class StreamingLicenseType
  {
    /// <summary>
    /// These strings are the serialised form read back by fromString, so changing one breaks
    /// parsing of stored or received values.
    /// </summary>
    public static readonly StreamingLicenseType ONLINE = new StreamingLicenseType("online");
    public static readonly StreamingLicenseType ONLINE_STREAMING = new StreamingLicenseType("online-streaming");
    public static readonly StreamingLicenseType OFFLINE = new StreamingLicenseType("offline");
    public static readonly StreamingLicenseType OFFLINE_STREAMING = new StreamingLicenseType("offline-streaming");

    private readonly string type;

    private StreamingLicenseType(string type)
    {
      this.type = type;
    }

    public override string ToString()
    {
      return type;
    }

    /// <summary>
    /// Matching is exact and case-sensitive: "Online" or " online" gives null, as does a null str,
    /// since the constant's text is the receiver of Equals.
    /// </summary>
    public static StreamingLicenseType fromString(string str)
    {
      if (StreamingLicenseType.ONLINE.ToString().Equals(str))
      {
        return ONLINE;
      }
      if (StreamingLicenseType.ONLINE_STREAMING.ToString().Equals(str))
      {
        return ONLINE_STREAMING;
      }
      if (StreamingLicenseType.OFFLINE.ToString().Equals(str))
      {
        return OFFLINE;
      }
      if (StreamingLicenseType.OFFLINE_STREAMING.ToString().Equals(str))
      {
        return OFFLINE_STREAMING;
      }
      // Unknown input is reported as null rather than an exception, so callers must check before
      // use.
      return null;
    }
  }

  /**
   * Places the status of a subscription event.
   */
  public class SubscriptionEventResponse
  {
    /// <summary>
    /// Plain data holder with no validation; every property may be null.
    /// </summary>
    public string InName { get; set; }
    public string SubscriptionId { get; set; }
    public string Status { get; set; }
    public string StatusMessage { get; set; }
    public string WorkflowQuestion { get; set; }
    public string WorkflowQuestionUrl { get; set; }
  }

  /**
   * Status of user's subscription.
   */
  public class SubscriptionState
  {
    /// <summary>
    /// Same shape as the event response but without the workflow question fields.
    /// </summary>
    public string InName { get; set; }
    public string SubscriptionId { get; set; }
    public string Status { get; set; }
    public string StatusMessage { get; set; }
  }
}

namespace com.obrotro.authentication.tokens
{
  public interface SupportsTicketing
  {
    bool UsesTicketing { get; }
  }


  /// <summary>
  /// Token for a signed-in user; destroy is meant to discard what the token holds once it is no
  /// longer needed.
  /// </summary>
  public interface AccessToken
  {
    string UserIdentity { get; }
    string ShortUserName { get; }

    AccountIdentity AccountIdentity { get; }

    void destroy();
  }

  /// <summary>
  /// ExpirePassword is expected to make HasPasswordExpired report true afterwards.
  /// </summary>
  public interface PasswordBasedToken : AccessToken, SupportsTicketing
  {
    string Password { get; }

    bool HasPasswordExpired { get; }

    void ExpirePassword();
  }

  public interface ChangeableSecretToken : AccessToken
  {
    void setSecret(string value);
  }

  /// <summary>
  /// SID lists are settable so an identity requester can fill them in after sign-in.
  /// </summary>
  public interface SIDBasedToken: AccessToken
  {
    string UserSid { get; set; }
    string[] GroupSids { get; set; }
  }
}

namespace com.obrotro.wi.config
{
  public interface ConfigurationProvider
  {
    WIConfiguration getWIConfiguration();

    string getConfigurationLocation();

    PNAConfiguration getPNAServerSideConfiguration();

    string getPNAClientSideConfiguration();

    string getPNAClientSideConfigurationDTD();

    /// <summary>
    /// Reloads configuration without the usual checks, so it is meant only for callers inside the
    /// configuration path.
    /// </summary>
    void trustedReloadConfiguration();

    void setSiteInfo(string baseSiteURL, string sitePath);

    CultureInfo getDefaultLocale();
  }

  public interface ReloadHandler
  {
    void reloadConfiguration(ConfigurationProvider configProvider);
  }
}

namespace com.obrotro.wing
{
  /// <summary>
  /// An object encapsulating version information about the Wing Framework.
  /// This is <i>not</i> a complete version, just the version of NFuse, (the
  /// "Web Interface Server API" or "ServiceExchange" API), that we're
  /// compatible with.
  /// </summary>
  public class Version
  {
    /// <summary>
    /// Private constructor: this type only carries static constants and is never instantiated.
    /// </summary>
    private Version()
    {
    }

    /// <summary>
    /// These are static readonly rather than const, so other assemblies read the values at run time
    /// instead of baking them in when they compile.
    /// </summary>
    public static readonly int MAJOR = 3;

    public static readonly int MINOR = 4;

    public static readonly long REVISION = 0;

    public static readonly string VENDOR = "Example Vendor";
  }
}

namespace PublicAPI.coreapi
{
  /// <summary>
  /// A simple enum to designate a fault-tolerance mode, a load-balancing mode
  /// or a load-balancing with backup mode.
  /// </summary>
  public enum LoadBalanceMode
  {
    /// <summary>
    /// Always contact addresses of a server group in the order presented within
    /// the group.
    /// </summary>
    Failover,
    /// <summary>
    /// Attempt to balance addresses used within a server array.
    /// </summary>
    LoadBalanced,
    // The names that the aggregator gives the same two modes.
    SerialSequential = Failover,
    ParallelRandom = LoadBalanced,
    // The name the store's farm sets give the ordered mode.
    Prioritise = Failover,
  }
}

namespace Utilities
{
  /// <summary>
  /// An abstract interface for a <code>Socket</code>, to allow for alternate implementations
  /// which might use proxy servers, Tcp/ip socket connections, etc.
  /// </summary>
  public interface IWingSocket
  {
    /// <summary>
    /// Gets the target host name of this socket. If it was created by the
    /// acceptation of a <code>ServerSocket</code>, it is the address of the
    /// client.
    /// </summary>
    string Host { get; }

    /// <summary>
    /// Gets the port of the target host to which this socket is connected. If
    /// the socket was created by the acceptation of a <code>ServerSocket</code>,
    /// it is a port on the client machine.
    /// </summary>
    int Port { get; }

    /// <summary>
    /// Gets the input and output streams for this socket.
    /// </summary>
    Stream Stream { get; }

    /// <summary>
    /// Gets or sets the socket read timeout. 0 indicates an infinite read
    /// timeout. If the read timeout expires, the call is not blocked anymore.
    /// </summary>
    int SoTimeout { get; set; }

    /// <summary>
    /// Gets the socket connection timeout. If the connection is not established
    /// in timeout milliseconds, and a SocketTimeoutException is raised. 0
    /// indicates an infinite timeout. This value is always set to 0.
    /// </summary>
    int SocketConnectionTimeout { get; }

    /// <summary>
    /// Gets or sets the SO_LINGER value. Currently unimplemented. For future
    /// compatibility, when a non-null value is supplied, the corresponding
    /// alternative implementation for this property should throw an
    /// NotSupportedException.
    /// </summary>
    int? SoLinger { get; set; }

    /// <summary>
    /// Gets or sets the value of TCP_NODELAY. Currently unimplemented. For
    /// future compatibility, when an assignment is made, the corresponding
    /// alternative implementation for this property should throw an
    /// NotSupportedException.
    /// </summary>
    bool TcpNoDelay { get; set; }

    /// <summary>
    /// Gets the underlying socket object.
    /// </summary>
    Socket UnderlyingNetSocket { get; }

    /// <summary>
    /// Closes this socket.
    /// </summary>
    void Close();
  }
}
