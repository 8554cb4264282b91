using System.Collections.Generic;
using com.obrotro.wing.core;
using com.obrotro.wing.types;

namespace com.obrotro.wing.webpn
{
  /// <summary>
  /// Contains information about an applications resource.
  /// </summary>
  /// <remarks>
  /// This is equivalent to the stuff you get from MPS through the AppEnum
  /// and AppProperty commands
  /// </remarks>
  public interface ApplicationInfo : PublishedItemInfo, ResourceInfo, Displayable
  {
    string InternalAppName { get; }

    ColorDepth ColorDepth { get; }

    /// <summary>
    ///   Nullable. May return null if no size is available
    /// </summary>
    AppDisplaySize DisplaySize { get; }

    AudioQuality AudioQuality { get; }

    EncryptionLevel EncryptionLevel { get; }

    bool SSLEnabled { get; }

    List<ClientCookie> ClientCookies { get; }

    List<FileType> FileTypes { get; }

    List<ClientType> ClientTypes { get; }

    bool AppIsDesktop { get; }

  }

  public interface DesktopInfo : ApplicationInfo, PublishedItemInfo, ResourceInfo, Displayable
  {
    bool CanPowerOff { get; }

    DesktopAssignmentType AssignmentType { get; }

    /// <summary>
    /// "Nullable" string which gives the host for a desktop.
    /// </summary>
    /// <remarks>
    /// In PNA Desktops, this will be the host for the 
    /// desktop that the user is currently connected to.
    /// .
    /// For a MPS Desktop, this gives the host the desktop was previously connected to.
    /// </remarks>
    string HostName { get; }
  }

  /// <summary>
  /// An object which simply has a DisplayPath and DisplayName.
  /// </summary>
  public interface Displayable
  {
    string DisplayPath { get; }
    string DisplayName { get; }
  }

  public interface DocumentInfo : PublishedItemInfo, ResourceInfo, Displayable
  {
    string DocumentURL { get; }
    string InternalDocName { get; }

    /// Nullable
    ApplicationInfo LaunchingAppInfo { get; }
  }

  public interface FolderInfo : ResourceInfo, Displayable
  {
    bool FolderHasDesktop { get; }
  }

  public interface MPSFarm : PasswordChanger, AccessTokenValidator, AccountFormatConverter, IdentityInfoRequester
  {
    string Name { get; }
  }

  /// <summary>
  /// Contains information about a published object - this is equivalent to the
  /// AppEnum and AppProperty outputs from MPS. This exists for both Apps and
  /// Desktops.
  /// </summary>
  public interface PublishedItemInfo : ResourceInfo, Displayable
  {
    bool ShowOnDesktop { get; }
    bool ShowOnStartMenu { get; }

    /// <summary>
    ///   The root folder for the start menu. This may have values like U, for user,
    ///   AP for Application Module, etc.
    /// </summary>
    string StartMenuRoot { get; }

    /// <summary>
    ///   The path portion of the start menu that should be used.
    /// </summary>
    string StartMenuPath { get; }

    bool RemoteAccessEnabled { get; }

    /// <summary>
    /// Order of the item within its source listing.
    /// </summary>
    int SequenceNumber { get; }

    string ServerType { get; }
  }

  public interface ResourceInfo : Displayable
  {
    string Id { get; }

    /// Nullable
    string Description { get; }

    Icon Icon { get; }

    /// <summary>
    /// MultiImageIconInfo gives the type of each of these icons, so the two lists are expected to
    /// line up.
    /// </summary>
    List<Icon> MultiImageIcon { get; }

    List<IconType> MultiImageIconInfo { get; }

    string FullIconHash { get; }

    IcoData FullIconData { get; }

    AccessMethod DefaultAccessMethod { get; }

    List<AccessMethod> AvailableAccessMethods { get; }

    bool IsAccessMethodAvailable(AccessMethod method);

    bool IsEnabled { get; }

    /// <summary>
    ///   Retrieve some other attribute defined on the resource item.
    /// </summary>
    string GetAttribute(string name);

    /// <summary>
    /// Returns a list of an attribute.
    /// Attributes on Received in PropertyName:##:Value or PropertyName:#:Value
    /// and sent as a list.
    /// For example: TransformedApp:3:true or TransformedApp:44:true
    /// will return "Transformed", "Transformed,", "Transformed,,", "Transformed,,,",
    /// "Transformed,,,," and all values up to and including "Transformed" with a
    /// possible 50 periods after it.  This is for best effort.
    /// </summary>
    /// <returns>List of attribute values</returns>
    List<string> GetAttributeValues(string name);

    /// <summary>
    /// Name of the source the resource came from, matching the value stored under the
    /// Obrotro.NameOfSource attribute.
    /// </summary>
    string NameOfSource { get; }

    /**
    * Nullable
    */
    bool? HasClientHostedApps { get; }

    /**
    * Nullable
    */
    bool? UseRTWIMode { get; }

    /// Nullable
    bool? UseConnectionBar { get; }
  }

  public interface SessionInfo : ResourceInfo, Displayable
  {
    ApplicationInfo InitialAppInfo { get; }
    string InternalAppName { get; }
    string HostId { get; }
    string HostIdType { get; }
    string SessionId { get; }
    string ServerType { get; }
  }
}
