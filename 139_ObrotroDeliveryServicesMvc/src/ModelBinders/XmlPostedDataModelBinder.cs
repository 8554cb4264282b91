using System;
using System.Web;
using System.Web.Mvc;
using System.IO;
using System.Xml.Serialization;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.DeliveryServices.Mvc.ModelBinders
{
    /// <summary>
    /// A model binder that attempts to "bind" Xml fragments posted to a controller's action method to a model, performing only one-way data flow to the model. 
    /// When applied with a suitable attribute to model parameters, data within the model will be populated. This is in contrast with Http POST method data
    /// which is populated to a model directly by MVC by reflection.
    /// </summary>
    public class XmlPostedDataModelBinder : IModelBinder
    {
        private static readonly Tracer tracer = TraceHelper.Tracer;

        /// <summary>
        /// Performs model binding from posted Xml content to an instance of a Obrotro managed model parameter, applied to a controller action method.
        /// </summary>
        /// <param name="controllerContext">Automatically supplied by MVC at runtime. Contains the HTTP request and request content type.</param>
        /// <param name="bindingContext">Automatically supplied by MVC at runtime</param>
        /// <returns>Null or a valid instance of a Obrotro managed model type containing Xml fragment data from the request.</returns>
        public object BindModel(ControllerContext controllerContext, ModelBindingContext bindingContext)
        {
            HttpRequestBase request = controllerContext.HttpContext.Request;

            return Deserialize(request, bindingContext.ModelType);
        }

        private static object Deserialize(HttpRequestBase request, Type modelType)
        {
            try
            {
                using (StreamReader reader = new StreamReader(request.InputStream, request.ContentEncoding))
                {
                    // A serializer is built for the model type on every request, so any type MVC
                    // asks for must be one XmlSerializer can handle.
                    XmlSerializer serializer = new XmlSerializer(modelType);
                    object parsedContent = serializer.Deserialize(reader);

                    // Formatting the parsed object back to XML is done only when verbose tracing
                    // is on, since it costs a full serialization.
                    if (tracer.TraceVerbose)
                    {
                        tracer.WriteVerbose("Parsed xml content of type '{0}':\r\n{1}", modelType.FullName, XmlFormatterUtilities.Format(parsedContent));
                    }

                    // A root element that deserializes to something other than the model type is
                    // treated as no match and yields null.
                    if (modelType.IsInstanceOfType(parsedContent))
                    {
                        return parsedContent;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any parse failure, including malformed XML or an empty body, is logged at
                // information level and swallowed, so the action receives null rather than an
                // exception.
                tracer.WriteInformation("Failed to parse xml content of type '{0}': {1}", modelType.FullName, ex);
            }

            return null;
        }
    }
}
