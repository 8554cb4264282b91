using System;
using System.Web;
using System.Web.Mvc;
using Obrotro.DeliveryServices.PnaProtocol.Authentication.Properties;

namespace Obrotro.DeliveryServices.PnaProtocol.Authentication.Adaptors
{
    /// <summary>
    /// AdminProtocol xml model binder for action parameters
    /// </summary>
    public class AdminProtocolXmlModelBinder : IModelBinder
    {
        /// <summary>
        /// Bind the action parameter to request input stream
        /// </summary>
        /// <param name="controllerContext">Controller context</param>
        /// <param name="bindingContext">Binding context</param>
        /// <returns>Bound parameter value</returns>
        public object BindModel(ControllerContext controllerContext, ModelBindingContext bindingContext)
        {
            // Only the raw request body is used. Form values, route data and the binding context's
            // value provider are ignored.
            HttpRequestBase request = controllerContext.HttpContext.Request;
            return Deserialize(request, bindingContext.ModelType);
        }

        /// <summary>
        /// Deserialize Admin Protocol xml message from http request input stream
        /// </summary>
        /// <param name="request">Http request</param>
        /// <param name="modelType">Expected parameter type</param>
        /// <returns>Deserialized Admin Protocol xml message (or null)</returns>
        private static object Deserialize(HttpRequestBase request, Type modelType)
        {
            // Each failure path (no message, wrong type, exception) is traced and logged, then
            // ends in the null return. The controller's null check is therefore the one place that
            // turns a bad body into an error reply.
            try
            {
                /*Byte Array containing XML message bytes*/
                var inputArray = new byte[request.ContentLength];
                // The buffer is sized from the declared Content-Length, so an empty body hands a
                // zero-length array to the parser.
                request.InputStream.Read(inputArray, 0, request.ContentLength);

                /*Unmarshall the binary Byte Array input to XmlMessage Object*/
                var marshallerObj = new AdminProtocol.AdminProtocolMarshaller();
                var xmlMessage = marshallerObj.ParseXmlBytes(inputArray);

                // Null means the bytes were not recognised as an Admin Protocol message. Parser
                // exceptions go to the catch below instead.
                if (xmlMessage == null)
                {
                    TraceHelper.Tracer.WriteError(
                        "AdminProtocolXmlModelBinder: Xml did not define Admin Protocol message");
                    TraceHelper.Tracer.WriteInformation("AdminProtocolXmlModelBinder: Xml contained: {0}",
                        inputArray.ToString());
                    LogHelper.AdminProtocolXmlMarshallingFailure();
                }
                else
                {
                    /*Check if returned object is instance of Model*/
                    if (modelType.IsInstanceOfType(xmlMessage))
                    {
                        return xmlMessage;
                    }

                    // Reached only when the message is of another Admin Protocol type. It is not
                    // returned, so the action never receives an object of the wrong type.
                    TraceHelper.Tracer.WriteError(
                        "AdminProtocolXmlModelBinder: " +
                        "Xml defined Admin Protocol message, but was not the correct type, " +
                        "Expected {0} got {1}",
                        modelType.FullName,
                        xmlMessage.GetType().FullName);
                    LogHelper.AdminProtocolXmlMarshallTypeError(modelType, xmlMessage.GetType());
                }
            }
            catch (Exception ex)
            {
                TraceHelper.Tracer.WriteError("AdminProtocolXmlModelBinder: " +
                                              "Error deserializing request input stream to Admin Protocol xml: {0}", ex);
                LogHelper.AdminProtocolXmlMarshallingError(ex);
            }

            return null;
        }
    }
}
