using System.Web.Routing;

namespace Obrotro.DeliveryServices.Web.Route.Configuration
{
    public static class RouteDataUtils
    {
        /// <summary>
        /// The value stored under the key when it is a T; default(T) when the key is missing or
        /// holds another type.
        /// </summary>
        public static T GetRouteDataObject<T>(this RouteValueDictionary values, string key)
        {
            object value;
            if (values != null && key != null && values.TryGetValue(key, out value) && value is T)
            {
                return (T)value;
            }
            return default(T);
        }
    }
}
