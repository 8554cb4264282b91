namespace Obrotro.Windows
{
    /// <summary>
    /// Specifies constants defining which icon to display on a GalretiaMessageBox.
    /// </summary>
    public enum GalretiaMessageBoxIcon
    {
        /// <summary>
        /// The message box contains a symbol consisting of a white X in a circle with a red background.
        /// </summary>
        /// <filterpriority>1</filterpriority>
        Error,

        /// <summary>
        /// The message box contains a symbol consisting of an exclamation point in a triangle with a yellow background.
        /// </summary>
        /// <filterpriority>1</filterpriority>
        Warning,

        /// <summary>
        /// The message box contains a symbol consisting of a lowercase letter i in a circle.
        /// </summary>
        /// <filterpriority>1</filterpriority>
        Information,

        /// <summary>
        /// The message box contains a symbol consisting of a question mark in a circle. The question mark 
        /// message icon is no longer recommended because it does not clearly represent a specific type of 
        /// message and because the phrasing of a message as a question could apply to any message type. In 
        /// addition, users can confuse the message symbol question mark with Help information. Therefore, 
        /// do not use this question mark message symbol in your message boxes. The system continues to 
        /// support its inclusion only for backward compatibility.
        /// </summary>
        /// <filterpriority>1</filterpriority>
        Question,
    }
}
