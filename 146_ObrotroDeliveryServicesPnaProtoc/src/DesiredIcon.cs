/*
 * Holds an optional bpp value, an optional size and a format string.
 */
namespace Obrotro.DeliveryServices.PnaProtocol.Resources
{
    internal class DesiredIcon
    {
        internal int? Bpp { get; set; }

        internal int? Size { get; set; }

        internal string Format { get; set; }
    }
}
