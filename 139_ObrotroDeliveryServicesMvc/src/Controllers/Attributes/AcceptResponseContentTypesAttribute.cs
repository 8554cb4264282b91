using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Web.Mvc;
using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;
using Obrotro.DeliveryServices.Mvc.Utilities;

namespace Obrotro.DeliveryServices.Mvc.Controllers.Attributes
{
    /// <summary>
    /// Controller action method attribute allowing content type negotiation.
    /// </summary>
    /// <remarks>
    /// Controllers may inherit from one of the base <see cref="IContentTypeHolder"/> classes to receive the
    /// negotiated MIME type for an action method through the controller's <see cref="IContentTypeHolder.AcceptedContentType"/> property.
    /// </remarks>
    [AttributeUsage(AttributeTargets.Method, Inherited = false, AllowMultiple = false)]
    public class AcceptResponseContentTypesAttribute : ActionFilterAttribute
    {
        private List<string> AllowedTypes { get; set; }
        public bool ClientMustAcceptAllTypes { get; set; }

        public AcceptResponseContentTypesAttribute(params string[] allowedTypes)
        {
            // Duplicates are removed, but null entries are kept.
            AllowedTypes = (allowedTypes ?? new string[0]).Distinct().ToList();
        }

        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            // Identify acceptable content types
            var helper = new ContentTypeHelper(filterContext.HttpContext.Request);

            // If we're demanding that the client accept only the content types we publish, check for this
            if (ClientMustAcceptAllTypes)
            {
                // With this flag set, every published type must be covered by the client's Accept
                // list. An empty Accept list also fails with 406.
                if (!helper.AreAllAcceptableContentTypes(AllowedTypes))
                {
                    filterContext.Result = new HttpStatusActionResult(HttpStatusCode.NotAcceptable);
                    return;
                }
            }

            // Conventional content type negotiation
            var contentType = helper.FindBestContentType(AllowedTypes);
            if (contentType == null)
            {
                filterContext.Result = new HttpStatusActionResult(HttpStatusCode.NotAcceptable);
                return;
            }

            var controller = filterContext.Controller as IContentTypeHolder;
            if (controller != null)
            {
                controller.AcceptedContentType = contentType;
            }
        }

        public override bool Equals(object obj)
        {
            var other = obj as AcceptResponseContentTypesAttribute;
            if (other == null)
            {
                return false;
            }

            if (Order != other.Order)
            {
                return false;
            }

            if (ClientMustAcceptAllTypes != other.ClientMustAcceptAllTypes)
            {
                return false;
            }

            if (AllowedTypes.Count != other.AllowedTypes.Count)
            {
                return false;
            }

            // The counts are equal and the lists are distinct, so a full intersection means the
            // sets are equal, matching the order-free hash.
            if (AllowedTypes.Intersect(other.AllowedTypes).Count() != AllowedTypes.Count)
            {
                return false;
            }

            return true;
        }

        public override int GetHashCode()
        {
            var allowedTypesHash = AllowedTypes.Aggregate(0, (current, allowedType) => current ^ allowedType.GetHashCode());

            // The flag is shifted to bit 8 and the count to bit 16. The XOR of the types ignores
            // their order.
            return Order.GetHashCode() ^ ClientMustAcceptAllTypes.GetHashCode() << 8 ^ AllowedTypes.Count.GetHashCode() << 16 ^ allowedTypesHash;
        }
    }
}
