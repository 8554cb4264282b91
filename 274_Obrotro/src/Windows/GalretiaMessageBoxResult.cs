namespace Obrotro.Windows;

/// <summary>
/// Specifies which <see cref="GalretiaMessageBoxButton"/> that a user clicked in the message box.
/// </summary>
public enum GalretiaMessageBoxResult : int {
    /// <summary>
    /// The result is OK.
    /// </summary>
    OK,
    /// <summary>
    /// The result is Cancel.
    /// </summary>
    Cancel,
    /// <summary>
    /// The result is Yes.
    /// </summary>
    Yes,
    /// <summary>
    /// The result is No.
    /// </summary>
    No,
    /// <summary>
    /// The message box returns no result.
    /// </summary>
    None
}
