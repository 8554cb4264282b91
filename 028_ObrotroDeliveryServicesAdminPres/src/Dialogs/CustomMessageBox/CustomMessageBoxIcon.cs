/*
 * Icon choices for custom message boxes, with several alias names.
 */
namespace Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox
{
    public enum CustomMessageBoxIcon
    {
        Info,
        Warning,
        Error,
        OK,
        Exclamation = Warning,
        Information = Info,
        /// <summary>
        /// Question has the same value as Info, so code can't tell them apart.
        /// </summary>
        Question = Info
    }

}
