using System;
using System.Web;
using System.Web.Mvc;

namespace Obrotro.Web.AuthenticationManager
{
    /// <summary>
    /// AuthManagerConsumerAttribute is an MVC filter attribute that
    /// can be added to an MVC Controller or individual Controller Action
    /// to make it an AuthManager consumer
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
    public class AuthManagerConsumerAttribute : ActionFilterAttribute
    {
        /// <summary>
        /// Runs before each action so the controller always sees the session's AuthManager.
        /// </summary>
        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            IAuthManagerConsumer mvcConsumer = filterContext.Controller as IAuthManagerConsumer;

            if (mvcConsumer == null)
            {
                // Fails the request instead of skipping, so a controller missing
                // IAuthManagerConsumer is caught on its first call.
                throw new ArgumentOutOfRangeException("filterContext", "Trying to set AuthManagerState in incorrectly interfaced controller");
            }
            else
            {
                AuthManager asAuthManager = AuthManager.GetAuthManager(filterContext.HttpContext);

                mvcConsumer.AuthManager = asAuthManager;
                
                return;
            }
        }
    }
}
