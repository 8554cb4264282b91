namespace Obrotro.DeliveryServices.ResourcesCommon.Web.Helpers
{
    #region Using Directives

    using System;
    using System.Web.Mvc;

    using Obrotro.DeliveryServices.ResourcesCommon.Contract.Helpers;

    #endregion

    /// <summary>
    /// An <see cref="IModelBinder">IModelBinder</see> implementation that sanitises a supplied 
    /// ID string value.
    /// </summary>
    /// <example>
    /// Bind example: <code>
    ///  [ModelBinder(typeof(SanitisedStringBinder))] string id
    /// </code>
    /// </example>
    /// <threadsafety static="true" instance="true"/>
    public class SanitisedStringBinder : IModelBinder
    {
        /// <summary>
        /// Binds the model.
        /// </summary>
        /// <remarks>This method binds the specified <paramref name="bindingContext"/> based on the given
        /// <paramref name="controllerContext"/> and <see cref="ModelMetadata"/> / type specified.</remarks>
        /// <param name="controllerContext">The context within which the controller operates. The context information includes 
        /// the controller, HTTP content, request context, and route data.</param>
        /// <param name="bindingContext">The context within which the model is bound. The context includes information such as 
        /// the model object, model name, model type, model state, and value provider.</param>
        /// <returns>A sanitised ID string.  If the binding failed null will be returned.</returns>
        public object BindModel(ControllerContext controllerContext, ModelBindingContext bindingContext)
        {
            // Both contexts are required; null is rejected at once rather than treated as a failed
            // binding.
            if (controllerContext == null)
            {
                throw new ArgumentNullException("controllerContext");
            }

            if (bindingContext == null)
            {
                throw new ArgumentNullException("bindingContext");
            }

            ValueProviderResult value;
            // A throwing value provider is logged and turned into null, so binding failures never
            // escape to the caller.
            try
            {
                value = bindingContext.ValueProvider.GetValue(bindingContext.ModelName);
                // A missing value returns null silently, without the warning given for an invalid
                // one.
                if (value == null)
                {
                    return null;
                }
            }
            catch
            {
                TraceHelper.Tracer.WriteError("Failed to find model '{0}' for binding", bindingContext.ModelName);
                return null;
            }

            // RawValue may be a single string or a string array; the "as" cast gives null for an
            // array, sending it to the second attempt.
            string stringValue = IdSanitiser.GetRawId(value.RawValue as string);

            if (stringValue == null)
            {
                // If the first attempt to sanitise the string failed, try a second 
                // time as a string[] (i.e. in case the model was supplied in an unhelpful format).
                var stringValues = value.RawValue as string[];
                // Only the first element of an array is used; an empty array leaves the result
                // null.
                if (stringValues != null && stringValues.Length > 0)
                {
                    stringValue = IdSanitiser.GetRawId(stringValues[0]);
                }
            }

            // A null result is logged but still returned, so the action receives null for an
            // absent or invalid ID.
            if (stringValue == null)
            {
                TraceHelper.Tracer.WriteWarning("Invalid sanitised value supplied: {0}", value.RawValue);
            }

            return stringValue;
        }
    }
}
