using System;
using System.Security.Permissions;
using System.Web;
using System.Web.Mvc;
using Obrotro.DeliveryServices.Authentication.FormsProtocol.Controllers;
using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;

namespace Obrotro.DeliveryServices.Authentication.FormsProtocol.Controllers.Attributes
{
    /// <summary>
    /// Instances of this class when attached to a controller method will check that the session variable named
    /// by <see cref="Key"/> is available in the <see cref="HttpSessionStateBase"/> of the current <see cref="HttpContext"/>.
    /// If this session variable is not present, instances of this class will set the <see cref="ActionExecutingContext.Result"/>
    /// of the <see cref="ActionExecutingContext"/> to ensure that the requested <see cref="ActionResult"/> is processed and
    /// the associated controller method is halted.
    /// </summary>
    /// <remarks>
    /// If the <see cref="FormsControllerBase"/> is the current controller then the <see cref="ActionResult"/> will be set
    /// to <see cref="FormsControllerBase.FailureView()"/> mimicking:
    /// <example>
    /// ClientStatus = "error-sessionid-invalid";
    /// return FailureView();
    /// </example>
    /// Otherwise the request will be halted by setting <see cref="ActionExecutingContext.Result"/> to a <see cref="HttpStatusActionResult"/>
    /// with a status code of <see cref="System.Net.HttpStatusCode.BadRequest"/>.
    /// Note that this filter is not intended for use at the class level only at the method level.
    /// </remarks>
    [AttributeUsage(AttributeTargets.Method, Inherited = false, AllowMultiple = true)]
    public class VerifySessionAttribute : ActionFilterAttribute
    {
        /// <summary>
        /// Set through the Key property, which rejects null and empty strings, so a value here is
        /// never empty.
        /// </summary>
        private string sessionKey;
        /// <summary>
        /// Set through the Type property, which rejects null; the session check reads this field
        /// directly.
        /// </summary>
        private Type sessionType;

        /// <summary>
        /// Gets and sets the key of the session variable to look for.
        /// </summary>
        /// <value>
        /// The key of the session state variable to find.
        /// </value>
        /// <exception cref="InvalidOperationException">Getting before a key has been set.</exception>
        /// <exception cref="ArgumentOutOfRangeException">Setting to a <see langword="null" /> or empty <see cref="string">string</see>.</exception>
        public string Key
        {
            // Throws instead of returning null, so Equals and GetHashCode fail loudly on an
            // attribute that has no key.
            get
            {
                if (sessionKey == null)
                {
                    throw new InvalidOperationException();
                }
                return sessionKey;
            }
            set
            {
                // An empty key is rejected as well as null, because an empty key would never name
                // a session variable.
                if (String.IsNullOrEmpty(value))
                {
                    throw new ArgumentOutOfRangeException("value", "Key");
                }
                sessionKey = value;
            }
        }

        /// <summary>
        /// Gets and sets the <see cref="Type"/> of the session variable to look for.
        /// </summary>
        /// <value>
        /// The type of the session state variable to find.
        /// </value>
        /// <exception cref="InvalidOperationException">Getting before a type has been set.</exception>
        /// <exception cref="ArgumentNullException">Setting to a <see langword="null" />.</exception>
        /// <remarks>
        /// This type will be asserted against the type of the found session variable. If the <see cref="Type"/> cannot be assigned from
        /// the session variable's type then the action will be halted.
        /// </remarks>
        public Type Type
        {
            // Throws instead of returning null, so Equals and GetHashCode fail loudly on an
            // attribute that has no type.
            get
            {
                if (sessionType == null)
                {
                    throw new InvalidOperationException();
                }
                return sessionType;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value", "Type");
                }
                sessionType = value;
            }
        }

        /// <summary>
        /// See <see cref="ActionFilterAttribute.OnActionExecuting"/>.
        /// </summary>
        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            // Session is null when session state is disabled for the request; that case is treated
            // the same as a missing variable.
            HttpSessionStateBase session = filterContext.HttpContext.Session;
            object savedSessionObject;
            // Passes only when the session exists, the variable is set and its runtime type is
            // Type or derives from it. For example, with Type set to object any non-null value
            // passes.
            if ((session != null) && ((savedSessionObject = session[Key]) != null) && sessionType.IsAssignableFrom(savedSessionObject.GetType()))
            {
                return;
            }

            // Only FormsControllerBase can render the failure page, so other controllers get a
            // plain status result instead.
            var controller = filterContext.Controller as FormsControllerBase;
            if (controller != null)
            {
                controller.ClientStatus = "error-sessionid-invalid";
                // Setting Result stops the action method from running. FailureView also clears and
                // abandons the session.
                filterContext.Result = controller.FailureView();
            }
            else
            {
                // The class-level HttpStatusCodeResultFilterAttribute only handles results after
                // an action runs, so this BadRequest reaches the client unchanged.
                filterContext.Result = new HttpStatusActionResult(System.Net.HttpStatusCode.BadRequest);
            }
        }

        /// <summary>
        /// Determines whether the specified <see cref="Object"/> is equal to the <see cref="VerifySessionAttribute"/>.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as VerifySessionAttribute;
            if (other == null)
            {
                return false;
            }

            // Order is part of identity, because MVC may treat equal filter attributes as the same
            // filter.
            if (Order != other.Order)
            {
                return false;
            }

            // Keys are compared ordinally, so keys that differ only in case are different
            // attributes.
            if (!Key.Equals(other.Key, StringComparison.Ordinal))
            {
                return false;
            }

            if (!Type.Equals(other.Type))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns the <see cref="VerifySessionAttribute"/>'s hash code.
        /// </summary>
        public override int GetHashCode()
        {
            // The multiplier and shifts spread the three parts so that equal attributes, by the
            // rules of Equals, always hash the same.
            return (Order.GetHashCode() * 293) ^
                   (Key.GetHashCode() << 8) ^
                   (Type.GetHashCode() << 16);
        }
    }
}
