namespace Obrotro.DeliveryServices.Mvc.ModelBinders
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Web.Mvc;

    /// <summary>
    /// Model binder to deal with flags that have been specified in a HTTP query string. (i.e. '?flag1&amp;flag2')
    /// </summary>
    public class QueryStringFlagModelBinder : IModelBinder
    {
        /// <summary>
        /// The tracer.
        /// </summary>
        private static readonly Diagnostics.Tracer tracer = TraceHelper.Tracer;

        /// <summary>
        /// Binds a model name to a parameter defined.
        /// </summary>
        /// <param name="controllerContext">Controller context.</param>
        /// <param name="bindingContext">Model binding context.</param>
        /// <returns>Value of the flag.</returns>
        public object BindModel(ControllerContext controllerContext, ModelBindingContext bindingContext)
        {
            // A flag is a value-less query item, such as "?flag1&flag2", which ASP.NET stores
            // under a null key.
            var request = controllerContext.HttpContext.Request;

            // Hold the parameter name in a temporary variable.
            var modelName = bindingContext.ModelName;

            // Get flag parameters
            var flagParameters = GetFlagParameters(request);

            // Determine whether flag resolves to true or false based on whether it exists in the the list of flag parameters.
            var retVal = (flagParameters != null && flagParameters.Contains(modelName, StringComparer.OrdinalIgnoreCase));

            // A missing flag binds to false; the result is never null.
            tracer.WriteVerbose("HTTP query string flag parameter {0} value {1}", modelName, retVal);

            return retVal;
        }

        /// <summary>
        /// Extracts the flag parameters from the webrequest.
        /// </summary>
        /// <param name="request">The http web request.</param>
        /// <returns>Flag parameters.</returns>
        private static IEnumerable<string> GetFlagParameters(System.Web.HttpRequestBase request)
        {
            string[] flagParams = null;

            var urlParams = request.QueryString;

            // Every null-key entry is scanned, and the last one found is the one kept.
            for (var i = 0; i < urlParams.Count; i++)
            {
                // Parameters with a name, like "a=1", are not flags.
                if (urlParams.GetKey(i) == null)
                {
                    flagParams = urlParams.GetValues(i);
                }
            }

            return flagParams;
        }
    }
}
