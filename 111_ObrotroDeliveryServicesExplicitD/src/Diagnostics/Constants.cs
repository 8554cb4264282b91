/*
 * Holds the performance counter category name that the installer registers.
 */
namespace Obrotro.DeliveryServices.Explicit.Delegated.Server.Diagnostics
{
    public static class Constants
    {
        public const string Category = "Obrotro Delegated Explicit Authentication";
    }
}
