using System;
using System.Net;
using System.Security.Permissions;
using System.Web.Mvc;
using Obrotro.DeliveryServices.Authentication.FormsProtocol.Controllers;
using Obrotro.DeliveryServices.Mvc;
using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;

namespace Obrotro.DeliveryServices.Authentication.FormsProtocol.Controllers.Attributes
{
    /// <summary>
    /// Instances of this class when attached to a <see cref="Controller"/> class will detect HTTP error status codes set in
    /// <see cref="ActionResult"/> instances and forward the request to <see cref="FormsControllerBase.FailureView()"/>.
    /// </summary>
    /// <remarks>
    /// Note that this filter should be used at the class level only.
    /// </remarks>
    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
    public class HttpStatusCodeResultFilterAttribute : ActionFilterAttribute
    {
        /// <summary>
        /// See <see cref="ActionFilterAttribute.OnActionExecuted"/>.
        /// </summary>
        public override void OnActionExecuted(ActionExecutedContext filterContext)
        {
            // Only HttpStatusActionResult is examined; other results pass through unchanged.
            var theResult = filterContext.Result as HttpStatusActionResult;
            if (theResult != null)
            {
                var controller = filterContext.Controller as FormsControllerBase;
                if (controller != null)
                {
                    // Status codes not listed here, such as NotFound, are left as plain status
                    // results.
                    switch (theResult.StatusCode)
                    {
                        case HttpStatusCode.BadRequest:
                        case HttpStatusCode.NotAcceptable:
                        case HttpStatusCode.UnsupportedMediaType:
                            controller.ClientStatus = "error-bad-request";
                            filterContext.Result = controller.FailureView();
                            break;
                        // This replaces the client status that the action set, so the failure page
                        // reports error-internal-failure.
                        case HttpStatusCode.InternalServerError:
                            controller.ClientStatus = "error-internal-failure";
                            filterContext.Result = controller.FailureView();
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Determines whether the specified <see cref="Object"/> is equal to the <see cref="HttpStatusCodeResultFilterAttribute"/>.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as HttpStatusCodeResultFilterAttribute;
            if (other == null)
            {
                return false;
            }

            if (Order != other.Order)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns the <see cref="HttpStatusCodeResultFilterAttribute"/>'s hash code.
        /// </summary>
        public override int GetHashCode()
        {
            // Must agree with Equals, which compares only Order.
            return Order.GetHashCode();
        }
    }
}
