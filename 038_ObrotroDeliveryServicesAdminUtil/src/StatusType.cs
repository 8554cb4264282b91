/*
 * Severity levels in ascending order, which the status sorting relies on.
 */
namespace Obrotro.DeliveryServices.Admin.Utils
{
    public enum StatusType
    {
        Ok,
        Information,
        Warning,
        Error
    }
}
