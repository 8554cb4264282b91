namespace Obrotro.Windows;

/// <summary>
/// Identifies the symbol to display on the message box.
/// </summary>
public enum GalretiaMessageBoxIcon : int {
    /// <summary>
    /// The message box displays an error message.
    /// </summary>
    Error,
    /// <summary>
    /// The message box displays a warning.
    /// </summary>
    Warning,
    /// <summary>
    /// The message box displays an informational message.
    /// </summary>
    Information,
    /// <summary>
    /// The message box displays a question.
    /// </summary>
    Question
}
