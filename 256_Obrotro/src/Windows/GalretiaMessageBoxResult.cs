using System.Diagnostics.CodeAnalysis;

namespace Obrotro.Windows
{
    /// <summary>
    /// Specifies constants defining the return value of a GalretiaMessageBox.
    /// </summary>
    public enum GalretiaMessageBoxResult
    {
        /// <summary>
        /// The result value of the message box is OK.
        /// </summary>
        /// <filterpriority>2</filterpriority>
        [SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "OK")]
        OK,

        /// <summary>
        /// The result value of the message box is Cancel.
        /// </summary>
        /// <filterpriority>2</filterpriority>
        Cancel,
        /// <summary>
        /// The result value of the message box is Yes.
        /// </summary>
        /// <filterpriority>2</filterpriority>
        Yes,
        /// <summary>
        /// The result value of the message box is No.
        /// </summary>
        /// <filterpriority>2</filterpriority>
        No,

        /// <summary>
        /// The message box returns no result.
        /// </summary>
        /// <filterpriority>2</filterpriority>
        None,
    }
}
