/*
 * Integer-backed enums for Windows client session policy settings. Every member has an explicit
 * value, so the integers stay fixed even if members are reordered or added.
 */
namespace Obrotro.ICAPolicies
{
    #region Windows Client Sessions Enums

    /// <summary>
    /// Each member's value equals its bits-per-pixel count, so casting to int gives the colour
    /// depth directly.
    /// </summary>
    public enum ColorDepth : int
    {
        BitsPerPixel8 = 8,
        BitsPerPixel15 = 15,
        BitsPerPixel16 = 16,
        BitsPerPixel24 = 24,
        BitsPerPixel32 = 32
    }

    public enum EncryptionLevel : int
    {
        Basic = 1,
        LogOn = 2,
        Bits40 = 3,
        Bits56 = 4,
        Bits128 = 5,
    }

    /// <summary>
    /// Values are not contiguous: None is -1 and nothing is defined for 1.
    /// </summary>
    public enum MultiPortPolicyPriority : int
    {
        None = -1,
        VeryHigh = 0,
        Medium = 2,
        Low = 3
    }

    public enum KeepAlive : int
    {
        DoNotSendKeepAlives = 0,
        SendKeepAlives = 1,
    }

    public enum AutoClientReconnectLoggingOption : int
    {
        DoNotLogAutoReconnectEvents = 0,
        LogAutoReconnectEvents = 1
    }

    public enum AutoClientReconnectAuthentication : int
    {
        DoNotRequireAuthentication = 0,
        RequireAuthentication = 1
    }

    /// <summary>
    /// StateDefault, StateAllowed and State all use 0 for NotConfigured and differ only in what 1
    /// and 2 mean.
    /// </summary>
    public enum StateDefault : int
    {
        NotConfigured = 0,
        Enabled = 1,
        UseDefault = 2
    }

    public enum StateAllowed : int
    {
        NotConfigured = 0,
        Allowed = 1,
        Prohibited = 2
    }


    public enum State : int
    {
        NotConfigured = 0,
        Enabled = 1,
        Disabled = 2
    }

    #endregion

  
}
