using System.Diagnostics.CodeAnalysis;

namespace Obrotro.Windows
{
    /// <summary>
    /// Specifies constants defining which buttons to display on a GalretiaMessageBox.
    /// </summary>
    public enum GalretiaMessageBoxButton
    {
        /// <summary>
        /// The message box displays an OK button.
        /// </summary>
        /// <filterpriority>1</filterpriority>
        [SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "OK")]
        OK,

        /// <summary>
        /// The message box displays OK and Cancel buttons.
        /// </summary>
        /// <filterpriority>1</filterpriority>
        [SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "OK")]
        OKCancel,

        /// <summary>
        /// The message box displays Yes and No buttons.
        /// </summary>
        /// <filterpriority>1</filterpriority>
        YesNo,

        /// <summary>
        /// The message box displays Yes, No, and Cancel buttons.
        /// </summary>
        /// <filterpriority>1</filterpriority>
        YesNoCancel,
    }
}
