namespace Obrotro.Windows;

/// <summary>
/// Identifies the button or buttons displayed on a message box.
/// </summary>
public enum GalretiaMessageBoxButton : int {
    /// <summary>
    /// The message box displays an OK button.
    /// </summary>
    OK,
    /// <summary>
    /// The message box displays OK and Cancel buttons.
    /// </summary>
    OKCancel,
    /// <summary>
    /// The message box displays Yes and No buttons.
    /// </summary>
    YesNo,
    /// <summary>
    /// The message box displays Yes, No and Cancel buttons.
    /// </summary>
    YesNoCancel

}
