namespace Obrotro.Win32.ObjectPicker;

/// <summary>
/// The filter mode to use.
/// </summary>
public enum DsopFilterMode
{
    /// <summary>
    /// Values run from zero in declaration order.
    /// </summary>
    None,
    Native,
    Mixed,
    Both
}
