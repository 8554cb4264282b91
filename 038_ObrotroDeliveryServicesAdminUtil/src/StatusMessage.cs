/*
 * Describes one status line for a service: an id, display text, a severity and an optional
 * command, with a flag per severity for binding. It also provides a comparison that orders
 * messages by severity.
 */
using System.Windows.Input;


namespace Obrotro.DeliveryServices.Admin.Utils
{
    public class StatusMessage
    {
        public string Id { get; set; }

        public string Text { get; set; }

        public StatusType StatusType { get; set; }

        public ICommand Command { get; set; }

        public bool IsOk
        {
            get { return StatusType == StatusType.Ok; }
        }

        public bool IsInformation
        {
            get { return StatusType == StatusType.Information; }
        }

        public bool IsWarning
        {
            get { return StatusType == StatusType.Warning; }
        }

        public bool IsError
        {
            get { return StatusType == StatusType.Error; }
        }

        public static int CompareByType(StatusMessage x, StatusMessage y)
        {
            // Subtracting the enum values sorts in descending order. With x = Error (3) and y = Ok
            // (0) the result is -3, so Error comes first.
            return y.StatusType - x.StatusType;
        }
    }
}
