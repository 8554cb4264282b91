namespace Obrotro.DeliveryServices.Mvc.Controllers.Timing
{
    using System;
    using System.Diagnostics;
    using System.Web.Mvc;

    /// <summary>
    /// Custom Action Invoker which invokes a specific <see cref="IActionInvoker"/> and then records the time taken to invoke the action
    /// </summary>
    public class TimedControllerActionInvoker : IActionInvoker
    {
        /// <summary>
        /// The invoker that will be wrapped for result timing.
        /// </summary>
        private readonly IActionInvoker wrappedInvoker;

        /// <summary>
        /// Initializes a new instance of the <see cref="TimedControllerActionInvoker"/> class.
        /// </summary>
        /// <param name="invoker">The invoker to be wrapped.</param>
        public TimedControllerActionInvoker(IActionInvoker invoker)
        {
            this.wrappedInvoker = invoker;
        }

        /// <summary>
        /// Handles invoking the action, wrapping the execution with a timer to allow the duration of the action to be reported
        /// </summary>
        /// <param name="controllerContext">The context of the controller containing request details.</param>
        /// <param name="actionName">The name of the controller action to be invoked.</param>
        /// <returns>True if the action outcome was successfully resolved, otherwise false.</returns>
        public bool InvokeAction(ControllerContext controllerContext, string actionName)
        {
            // Define timer
            var timer = new Stopwatch();

            // Start timing
            timer.Start();

            // The finally block records the duration even when the action throws.
            try
            {
                // Invoke action using the wrapped invoker
                return this.wrappedInvoker.InvokeAction(controllerContext, actionName);
            }
            finally
            {
                // Stop timing
                timer.Stop();

                // If the action consumes the timed action interface then invoke it
                var action = controllerContext.Controller as ITimedActionConsumer;
                // Controllers that do not implement ITimedActionConsumer are timed but not
                // reported.
                if (action != null)
                {
                    // Elapsed covers the full invocation by the wrapped invoker, filters and
                    // result included.
                    action.TimedActionOccurred(timer.Elapsed, controllerContext, actionName);
                }
            }
        }
    }
}
