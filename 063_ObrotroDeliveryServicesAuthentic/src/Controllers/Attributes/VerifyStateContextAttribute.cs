using System;
using System.Collections.Specialized;
using System.Security.Permissions;
using System.Web;
using System.Web.Mvc;
using Obrotro.DeliveryServices.Authentication.FormsProtocol.Controllers;
using Obrotro.DeliveryServices.Mvc;
using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;
using Obrotro.DeliveryServices.Mvc.Controllers.Attributes;

namespace Obrotro.DeliveryServices.Authentication.FormsProtocol.Controllers.Attributes
{
    /// <summary>
    /// Instances of this class when attached to a controller method will check that the state context field is present in the
    /// HTTP form when the request content type is application/x-www-form-urlencoded.
    /// If the state context cannot be found for the current request, then <see cref="ActionExecutingContext.Result"/> of the
    /// <see cref="ActionExecutingContext"/> will be set to ensure that the requested <see cref="ActionResult"/> is
    /// processed and the associated controller method is halted.
    /// </summary>
    /// <remarks>
    /// The check is only made when the <see cref="FormsControllerBase"/> implementation is in use, in which case the <see cref="ActionResult"/>
    /// will be set to <see cref="FormsControllerBase.FailureView()"/>.
    /// Note that this filter should only be used at the method level.
    /// </remarks>
    [AttributeUsage(AttributeTargets.Method, Inherited = false, AllowMultiple = false)]
    public class VerifyStateContextAttribute : ActionFilterAttribute
    {
        /// <summary>
        /// The name of the form field that definitely indicates an authentication action state. This field is required for all authentication
        /// requests where the content type is application/x-www-form-urlencoded.
        /// </summary>
        public const string StateContextFieldName = "StateContext";

        /// <summary>
        /// See <see cref="ActionFilterAttribute.OnActionExecuting"/>.
        /// </summary>
        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            // The check runs only for FormsControllerBase; any other controller always passes
            // through.
            var controller = filterContext.Controller as FormsControllerBase;
            if (controller != null)
            {
                // The content type comes from the controller, so a controller that does not
                // implement IRequestContentTypeHolder always skips the check.
                var contentTypeConsumer = filterContext.Controller as IRequestContentTypeHolder;
                if (contentTypeConsumer != null)
                {
                    string contentType = contentTypeConsumer.RequestContentType;
                    // The comparison is exact and ordinal, so a value with a charset suffix or
                    // different casing does not match and skips the check.
                    if (FormsControllerBase.WWWFormMimeType.Equals(contentType, StringComparison.Ordinal))
                    {
                        NameValueCollection form = filterContext.HttpContext.Request.Form;
                        // An empty StateContext value still passes; only an absent field fails.
                        if (form[StateContextFieldName] == null)
                        {
                            controller.ClientStatus = "error-params-not-expected";
                            filterContext.Result = controller.FailureView();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Determines whether the specified <see cref="Object"/> is equal to the <see cref="VerifyStateContextAttribute"/>.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as VerifyStateContextAttribute;
            if (other == null)
            {
                return false;
            }

            // This attribute has no other state, so instances with the same Order are equal.
            if (Order != other.Order)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns the <see cref="VerifyStateContextAttribute"/>'s hash code.
        /// </summary>
        public override int GetHashCode()
        {
            return (Order.GetHashCode() * 293);
        }
    }
}
