using System.Web;

namespace Obrotro.DeliveryServices.Web.Helpers
{
    /// <summary>
    /// The HTTP context of the request being served, as an <see cref="HttpContextBase"/>.
    /// </summary>
    public static class HttpContextBaseUtilities
    {
        /// <summary>
        /// The context of the current request; null outside a request.
        /// </summary>
        public static HttpContextBase Current
        {
            get
            {
                var context = HttpContext.Current;
                return context == null ? null : new HttpContextWrapper(context);
            }
        }
    }
}
