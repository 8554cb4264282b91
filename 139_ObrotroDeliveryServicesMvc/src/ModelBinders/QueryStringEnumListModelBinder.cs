namespace Obrotro.DeliveryServices.Mvc.ModelBinders
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Web;
    using System.Web.Mvc;
    using Obrotro.DeliveryServices.Diagnostics;
    using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;
    using Obrotro.DeliveryServices.Mvc.Controllers.Attributes;

    /// <summary>
    /// A model binder that binds an HTTP query enum parameter with an IEnumerable of Enum
    /// that is declared in the controller action.
    /// </summary>
    /// <remarks>
    /// Use this model binder for a query string parameter that can have multiple values.
    /// 
    /// If the enum is declared using the Flags attribute, HTTP would treat the parameter as an unordered comma 
    /// separated list.  
    /// 
    /// If the enum was not declared using the Flags attribute, HTTP would treat the parameter as an ordered 
    /// comma separated list.  
    /// </remarks>
    /// <typeparam name="TEnum">An enum type.</typeparam>
    public class QueryStringEnumListModelBinder<TEnum> : IModelBinder
    {
        /// <summary>
        /// The tracer.
        /// </summary>
        private readonly Tracer tracer = TraceHelper.Tracer;

        /// <summary>
        /// Binds a model name to a parameter defined.
        /// </summary>
        /// <param name="controllerContext">Controller context.</param>
        /// <param name="bindingContext">Model binding context.</param>
        /// <returns>Value of the flag.</returns>
        public object BindModel(ControllerContext controllerContext, ModelBindingContext bindingContext)
        {
            // Repeated parameters such as "?x=A&x=B" arrive as separate values.
            HttpRequestBase request = controllerContext.HttpContext.Request;

            // Hold the parameter name in a temporary variable.
            string modelName = bindingContext.ModelName;

            // Get parameter values
            string[] flagParameters = request.QueryString.GetValues(modelName);

            // A missing parameter binds to null, leaving validation to decide the response.
            if (flagParameters == null)
            {
                this.tracer.WriteVerbose("HTTP query string enum {0} not found", modelName);

                // Model binding will be performed followed by validation. The controller will
                // also check the ModelState for errors and throw an ActionException with a 404.
                return null;
            }

            Type enumType = typeof(TEnum);
            // The HashSet drops duplicates; enumeration order is not guaranteed to follow the
            // query order.
            var enumValues = new HashSet<TEnum>();
            TEnum enumValue;

            foreach (string flagParameter in flagParameters)
            {
                try
                {
                    // Parsing ignores case; numeric strings and comma lists such as "A,B" are
                    // accepted by Enum.Parse.
                    enumValue = (TEnum)Enum.Parse(enumType, flagParameter, true);
                    // Duplicates are traced and skipped; they are not an error.
                    if (!enumValues.Add(enumValue))
                    {
                        tracer.WriteVerbose("ignoring duplicated value '{0}'", enumValue);
                    }
                }
                catch (ArgumentException)
                {
                    tracer.WriteVerbose("Invalid value for enum type {0} : '{1}'", enumType.FullName, flagParameter);

                    // One invalid value fails the whole parameter with a 400 through
                    // ControllerExceptionHandler.
                    throw new ControllerActionException(
                        new HttpStatusActionResult(System.Net.HttpStatusCode.BadRequest));
                }
            }

            // The string join is built only when verbose tracing is enabled.
            if (this.tracer.TraceVerbose)
            {
                var enumValuesVerbose = enumValues.Select(value => value.ToString()).ToArray();
                var log = string.Join(", ", enumValuesVerbose);
                this.tracer.WriteVerbose("HTTP query string enum {0} of type '{1}' values {2}", modelName, enumType.FullName, log);
            }

            return enumValues;
        }
    }
}
