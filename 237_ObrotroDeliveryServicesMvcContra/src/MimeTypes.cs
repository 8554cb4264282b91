/*
 * Media type constant for endpoint-list XML responses and requests.
 */
namespace Obrotro.DeliveryServices.Mvc.Contract
{
    public static class MimeTypes
    {
        public const string EndPointsContentType = "application/vnd.obrotro.endpoints+xml";
    }
}
