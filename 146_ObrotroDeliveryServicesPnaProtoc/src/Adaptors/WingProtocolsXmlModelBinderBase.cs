// as xml marshalling classes are generated to match windows (ie no class hierarchy).
// silence StyleCop validations issues due to xml marshalling class non-conformance
// and about different members names that differ only by case (i.e. ConnectInfo versus connectInfo)
#pragma warning disable 0108
#pragma warning disable 1591
#pragma warning disable 0419

namespace Obrotro.DeliveryServices.PnaProtocol.Resources.Adaptors
{
    using System;
    using System.IO;
    using System.Web;
    using System.Web.Mvc;

    using com.obrotro.xml.rt;

    /// <summary>
    /// Generic binder for binding XML message requests to WingMessage classes.
    /// </summary>
    /// <typeparam name="T">Marshalling class (XmlMarshall derived class)</typeparam>
    public abstract class WingProtocolsXmlModelBinderBase<T> : IModelBinder where T : XmlMarshall, new()
    {
        /// <summary>
        /// Replaced on each call to Deserialize. Only the most recent bind's marshaller is held.
        /// </summary>
        protected XmlMarshall Marshaller { get; private set; }

        #region IModelBinder Members

        public object BindModel(ControllerContext controllerContext, ModelBindingContext bindingContext)
        {
            HttpRequestBase request = controllerContext.HttpContext.Request;
            // The requested model type is checked against the unmarshalled message type.
            return Deserialize(request, bindingContext.ModelType);
        }

        /// <summary>
        /// Derived classes implement this to unmarshall the request body using the Marshaller.
        /// </summary>
        /// <param name="convertedBody">convert body stream to a byte array and pass that into the marshall function.</param>
        protected abstract XmlMessage Marshall(byte[] convertedBody);

        /// <summary>
        /// Reads the request body and asks the derived class to unmarshall it.
        /// </summary>
        /// <param name="request">the http request being made</param>
        /// <param name="modelType">the type of the model the result of the marshalling is to be.</param>
        /// <returns>An XmlMessage assuming the marshalling process went ok, otherwise null.</returns>
        private object Deserialize(HttpRequestBase request, Type modelType)
        {
            // Catches every exception, including those thrown by the derived Marshall, so binding
            // never throws to MVC.
            try
            {
                //need to pass a byte array to the xml marshalling code.
                byte[] xmlBytes;
                using (MemoryStream body = new MemoryStream())
                {
                    // CopyTo reads from the stream's current position onward. An empty body
                    // reaches Marshall as a zero-length array.
                    request.InputStream.CopyTo(body);
                    xmlBytes = body.ToArray();
                }
                
                // A fresh T is created on every bind and stored before Marshall runs, so the
                // derived class's Marshall always sees the marshaller for the current request.
                Marshaller = new T();
                
                //ask the derived class to call unmarshall in its way
                XmlMessage xmlObj = Marshall(xmlBytes);

                if (xmlObj == null)
                {
                    TraceHelper.Tracer.WriteError("WingProtocolsXmlModelBinderBase: Xml did not define a suitable Protocol message:\n{0}", xmlBytes.ToString());
                    PnaResourcesLogger.XmlMarshallingFailure(Marshaller.GetType(), xmlBytes.ToString());
                }
                else if (modelType.IsInstanceOfType(xmlObj))
                {
                    return xmlObj;
                }
                else
                {
                    TraceHelper.Tracer.WriteError("WingProtocolsProtocolXmlModelBinder: Xml defined suitable Protocol message, but was not the correct type, Expected {0} got {1}", modelType.FullName, xmlObj.GetType().FullName);
                    PnaResourcesLogger.XmlMarshallingTypeError(modelType, xmlObj.GetType());
                }
            }
            catch (Exception e)
            {
                TraceHelper.Tracer.WriteError("WingProtocolsProtocolXmlModelBinder: Error deserializing request input stream to xml: {0}", e); 
                PnaResourcesLogger.XmlMarshallingError(e);
            }

            // Null is the single failure result. It covers a null message, a message of the wrong
            // type, and any exception from reading or unmarshalling. Callers cannot tell these
            // cases apart except through the trace and log.
            return null;
        }

        #endregion IModelBinder Members
    }
}
