using System.Web;
using System.Web.Mvc;
using Obrotro.DeliveryServices.Diagnostics;
using System.IO;

namespace Obrotro.DeliveryServices.Mvc.ModelBinders
{
    /// <summary>
    /// A model binder that attempts to bind Xml fragments posted to a controller's action method to a model. Intended to be used when the model is a string. Should be
    /// applied to the posted xml model parameter only.
    /// </summary>
    public class StringPostedDataModelBinder : IModelBinder
    {
        private static readonly Tracer tracer = TraceHelper.Tracer;

        /// <summary>
        /// Performs model binding from posted Xml content to a string method parameter. No model binding occurs for any other type of model parameter.
        /// </summary>
        /// <param name="controllerContext">Automatically supplied by MVC at runtime. Contains the HTTP request and request content type.</param>
        /// <param name="bindingContext">Automatically supplied by MVC at runtime. Used to determine the model type being bound to.</param>
        /// <returns>Null if the model being bound to is not a string. If the model is a string the entire content of the request is returned.</returns>
        public object BindModel(ControllerContext controllerContext, ModelBindingContext bindingContext)
        {
            string returnObject = null;

            // Only string-typed parameters are bound; any other model type falls through with a
            // null result, so this binder should be attached to the posted string parameter alone.
            if (typeof(string).IsAssignableFrom(bindingContext.ModelType))
            {
                HttpRequestBase request = controllerContext.HttpContext.Request;

                returnObject = Deserialize(request);
            }

            // The check avoids formatting the whole request body into the trace message when
            // verbose tracing is off.
            if (tracer.TraceVerbose)
            {
                tracer.WriteVerbose("Posted HTTP parameter {0} value {1}", bindingContext.ModelName, returnObject);
            }

            return returnObject;
        }

        private static string Deserialize(HttpRequestBase request)
        {
            // The reader is disposed here, which also closes the request input stream; nothing
            // later in the request can read the body again.
            using (StreamReader reader = new StreamReader(request.InputStream, request.ContentEncoding))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
