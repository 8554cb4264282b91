/*
 * Lists HTTP and HTTPS as protocol values, plus a separate Unsupported value.
 */
namespace Obrotro.DeliveryServices.Admin.Utils.IIS
{
    public enum Protocol
    {
        HTTP,
        HTTPS,
        Unsupported
    }
}
