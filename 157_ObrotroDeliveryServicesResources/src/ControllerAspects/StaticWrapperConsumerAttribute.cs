namespace Obrotro.DeliveryServices.ResourcesCommon.Web.ControllerAspects
{
    using System;

    using System.Web.Mvc;
    using Obrotro.DeliveryServices.ServiceLocator;
    using Obrotro.DeliveryServices.ResourcesCommon.Web.Helpers;
    using Obrotro.DeliveryServices.WING.Adaptors;
    using Obrotro.DeliveryServices.Diagnostics;
    using TraceHelper = Obrotro.DeliveryServices.ResourcesCommon.Web.Helpers.TraceHelper;

    /// <summary>
    /// Injects a static wrapper into the controller
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, Inherited = false, AllowMultiple = false)]
    public sealed class StaticWrapperConsumerAttribute : ActionFilterAttribute
    {
        /// <summary>
        /// Used to trace
        /// </summary>
        private static readonly Tracer Tracer = TraceHelper.Tracer;

        /// <summary>
        /// Before the controller has something done, add the static wrapper to the controller
        /// property (this allows us to write just a base class)
        /// </summary>
        /// <param name="filterContext">context</param>
        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            var staticController = filterContext.Controller as IStaticWrapperConsumer;

            // Unlike the request wrapper filter, a missing interface throws here instead of
            // setting a 500 result.
            if (staticController == null)
            {
                Tracer.WriteError("Controller {0} does not implement IStaticWrapperConsumer", filterContext.Controller);
                throw new Exception("Controller does not implement required interface IStaticWrapperConsumer");
            }

            // The static wrapper is resolved again for every action call; any sharing between
            // calls depends on its registration.
            staticController.StaticWrapper = ServiceLocation.GetInstance<IStaticWrapper>();

            base.OnActionExecuting(filterContext);
        }
    }
}
