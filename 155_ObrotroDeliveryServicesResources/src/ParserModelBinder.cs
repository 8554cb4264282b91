namespace Obrotro.DeliveryServices.ResourcesCommon.Parsers
{
    using System;
    using System.Web.Mvc;

    /// <summary>
    /// Model binder that uses a parser to bind a value in a request for resource
    /// methods.
    /// </summary>
    /// <typeparam name="TParser">The type of parser to use</typeparam>
    /// <typeparam name="TParsedType">The type of parsed value returned</typeparam>
    public class ParserModelBinder<TParser, TParsedType> : IModelBinder
        where TParser : IParser<TParsedType>, new()
    {
        /// <summary>
        /// Bind the model explicitly
        /// </summary>
        /// <param name="controllerContext">the controller context</param>
        /// <param name="bindingContext">the binding context</param>
        /// <returns>The thing this model binder uses for its parser</returns>
        public object BindModel(ControllerContext controllerContext, ModelBindingContext bindingContext)
        {
            if (controllerContext == null)
            {
                throw new ArgumentNullException("controllerContext");
            }

            if (bindingContext == null)
            {
                throw new ArgumentNullException("bindingContext");
            }

            ValueProviderResult valueProviderResult;
            try
            {
                // A value provider that throws here, for instance on request validation, is
                // treated like an absent value.
                valueProviderResult = bindingContext.ValueProvider.GetValue(bindingContext.ModelName);
            }
            catch
            {
                return null;
            }

            if (valueProviderResult == null)
            {
                // A null result means the model name is not present in the request.
                return null;
            }

            var parser = new TParser();

            // A RawValue that is not a string, such as a string array from a repeated parameter,
            // is handed on as null.
            return parser.Parse(valueProviderResult.RawValue as string);
        }
    }
}
