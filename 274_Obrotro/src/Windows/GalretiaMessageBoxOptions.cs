namespace Obrotro.Windows;

using System;

/// <summary>
/// Specifies options on a Windows message box.
/// </summary>
[Flags]
public enum GalretiaMessageBoxOptions : int {
    /// <summary>
    /// No options.
    /// </summary>
    None = 0,
    /// <summary>
    /// Specifies that the message box is displayed on the active desktop.
    /// </summary>
    DefaultDesktopOnly = 1,
    /// <summary>
    /// Specifies that the message box is right-aligned.
    /// </summary>
    RightAlign = 2,
    /// <summary>
    /// Specifies that the message box right-to-left reading.
    /// </summary>
    RtlReading = 4,
    /// <summary>
    /// Specifies that the message box is a service notification.
    /// </summary>
    ServiceNotification = 8
}
