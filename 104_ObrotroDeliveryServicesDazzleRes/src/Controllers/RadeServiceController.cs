/*
 * Accepts posted rade request text and passes it to a RadeService taken from the service locator,
 * returning the parsed response as a RadeResult. Empty input, or any exception thrown while
 * getting or using the service, gives a RadeErrorResult instead. OutputCache with zero duration
 * and NoStore keeps responses out of the cache. The filter order turns request validation off
 * first, then applies the encoding filter, then the rade error handler.
 */
using System;
using System.Web.Mvc;
using com.obrotro.wing.rade;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Mvc.Controllers;
using Obrotro.DeliveryServices.Mvc.Controllers.Attributes;
using Obrotro.DeliveryServices.Mvc.ModelBinders;
using Obrotro.DeliveryServices.ResourcesCommon.Web.ActionResults;
using Obrotro.DeliveryServices.ResourcesCommon.Web.ControllerAspects;
using Obrotro.DeliveryServices.ResourcesCommon.Web.Helpers;
using Obrotro.DeliveryServices.ServiceLocator;

namespace Obrotro.DeliveryServices.DazzleResources.Web.Controllers
{
    /// <summary>
    /// RadeService controller
    /// </summary>
    [OutputCache(Duration=0, VaryByParam="*", NoStore=true)]
    public class RadeServiceController : BaseMvcController
    {
        private static readonly Tracer Tracer = TraceHelper.Tracer;

        /// <summary>
        /// RadeService action
        /// </summary>
        /// <param name="message">The rade request</param>
        [ValidateInput(false, Order = 1)]
        [AcceptVerbs(HttpVerbs.Post)]
        [EncodingFilter(Order = 2)]
        [RadeErrorHandler(Order = 4)]
        public ActionResult RadeService([ModelBinder(typeof (StringPostedDataModelBinder))] string message)
        {
            Tracer.WriteVerbose("RadeService request: {0}", message);

            // Null and empty messages are both rejected before the service is resolved, and are
            // logged as a warning rather than an error.
            if (String.IsNullOrEmpty(message))
            {
                Tracer.WriteWarning("Empty or missing message posted to RadeService");
                return new RadeErrorResult();
            }

            try
            {
                // The service is resolved from the locator on every request, not held in a field.
                RadeService serv = ServiceLocation.GetInstance<RadeService>();
                string response = serv.parseRadeRequests(message);

                Tracer.WriteVerbose("RadeService response: {0}", response);
                return new RadeResult { Message = response};
            }
            catch (Exception e)
            {
                // Only the exception message is traced, not the stack trace, and the caller
                // receives the same error result as for empty input.
                Tracer.WriteError("Unable to process rade message: {0}", e.Message);
                return new RadeErrorResult();
            }
        }
    }
}
