using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Web.Mvc;
using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;

namespace Obrotro.DeliveryServices.Mvc.Controllers.Attributes
{
    /// <summary>
    /// Controller action method attribute allowing access to the selected MIME type.
    /// </summary>
    /// <remarks>
    /// Controllers may inherit from one of the base <see cref="IRequestContentTypeHolder"/> classes to receive the
    /// negotiated MIME type for an action method through the controller's <see cref="IRequestContentTypeHolder.RequestContentType"/> property.
    /// </remarks>
    public class AcceptRequestContentTypesAttribute : ActionFilterAttribute
    {
        private readonly char[] contentTypeSplitChar = new[] { ';' };
        private readonly bool allowAll;
        private readonly List<string> allowedTypes;

        public AcceptRequestContentTypesAttribute(params string[] allowedTypes)
        {
            // Null entries and duplicates are dropped, so the count used by Equals and GetHashCode
            // reflects only distinct, non-null types.
            this.allowedTypes = (allowedTypes ?? new string[0]).Where(x => x != null).Distinct().ToList();
            this.allowAll = this.allowedTypes.Count == 0 || this.allowedTypes.Contains("*/*");
            AllowMissingContentType = false;
        }

        public bool AllowMissingContentType { get; set; }

        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            string matchFoundContentType = null;

            // If there is a content type and it is a type we allow (or we allow all), see if it fits
            var requestContentType = filterContext.HttpContext.Request == null ? null : filterContext.HttpContext.Request.ContentType;
            if (!string.IsNullOrEmpty(requestContentType))
            {
                // Parameters after ';' are ignored, so "text/xml; charset=utf-8" is compared as
                // "text/xml". The match is exact and case-sensitive.
                var requestContentTypeParts = requestContentType.Split(contentTypeSplitChar);
                var cleanRequestContentType = requestContentTypeParts[0];
                if (allowAll)
                {
                    matchFoundContentType = cleanRequestContentType;
                }
                else if (allowedTypes.Contains(cleanRequestContentType))
                {
                    matchFoundContentType = cleanRequestContentType;
                }
            }

            // If the content type is invalid, or bails on one of the not-allowed bits above, reject the request.
            if (matchFoundContentType == null)
            {
                // A missing content type is let through only when AllowMissingContentType is true.
                // A present but unmatched type is always rejected with 415.
                if (!string.IsNullOrEmpty(requestContentType) || !AllowMissingContentType)
                {
                    filterContext.Result = new HttpStatusActionResult(HttpStatusCode.UnsupportedMediaType);
                    return;
                }
            }

            // All in: let controller know what we found
            var controller = filterContext.Controller as IRequestContentTypeHolder;
            if (controller != null)
            {
                // RequestContentType is null when the request carried no content type and that was
                // allowed.
                controller.RequestContentType = matchFoundContentType;
            }
        }

        public override bool Equals(object obj)
        {
            var other = obj as AcceptRequestContentTypesAttribute;
            if (other == null)
            {
                return false;
            }

            if (Order != other.Order)
            {
                return false;
            }

            if (allowedTypes.Count != other.allowedTypes.Count)
            {
                return false;
            }

            // The counts are already equal and both lists are distinct, so a full intersection
            // means the two sets are the same regardless of order.
            if (allowedTypes.Intersect(other.allowedTypes).Count() != allowedTypes.Count)
            {
                return false;
            }

            if (AllowMissingContentType != other.AllowMissingContentType)
            {
                return false;
            }

            return true;
        }

        public override int GetHashCode()
        {
            var allowedTypesHash = 0;
            foreach (var allowedType in allowedTypes)
            {
                allowedTypesHash ^= allowedType.GetHashCode();
            }

            // XOR over the types makes the hash independent of order, which is consistent with
            // Equals. Shifts bind tighter than XOR, so the count is placed at bit 8 and the flag
            // at bit 16.
            return Order.GetHashCode() ^ allowedTypes.Count.GetHashCode() << 8 ^ AllowMissingContentType.GetHashCode() << 16 ^ allowedTypesHash;
        }
    }
}
