using System;

namespace Obrotro.Windows
{
    /// <summary>
    /// Specifies constants defining which options to use to display and position a GalretiaMessageBox.
    /// </summary>
    [Flags]
    public enum GalretiaMessageBoxOptions
    {
        /// <summary>
        /// No options defined.
        /// </summary>
        None = 0,

        /// <summary>
        /// The message box is displayed on the active desktop.
        /// </summary>
        /// <filterpriority>1</filterpriority>
        DefaultDesktopOnly = 0x00000001,

        /// <summary>
        /// The text is right-aligned.
        /// </summary>
        /// <filterpriority>1</filterpriority>
        RightAlign = 0x00000002,

        /// <summary>
        /// In Arabic and Hebrew, the text is displayed from right to left.
        /// </summary>
        /// <filterpriority>1</filterpriority>
        RtlReading = 0x00000004,

        /// <summary>
        /// The message box appears on the default workstation. For Windows operating systems other than Windows
        /// NT version 3.1, this parameter is required for message boxes that are displayed while the calling 
        /// thread is impersonating another user.
        /// </summary>
        /// <filterpriority>1</filterpriority>
        ServiceNotification = 0x00000008
    }
}
