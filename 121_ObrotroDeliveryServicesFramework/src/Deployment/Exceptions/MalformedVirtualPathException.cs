/*
 * Serializable exception that records a virtual path in Data under the key VirtualPath. No
 * constructor takes a path, so the value is only set through the property.
 */
using System;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.Framework.Web.Deployment.Exceptions
{
    [Serializable]
    public class MalformedVirtualPathException : Exception
    {
        private const string VIRTUAL_PATH_KEY = "VirtualPath";

        public string VirtualPath
        {
            // The as cast gives null when no path was set.
            get { return this.Data[VIRTUAL_PATH_KEY] as string; }
            set { this.Data[VIRTUAL_PATH_KEY] = value; }
        }

        protected MalformedVirtualPathException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            
        }

        public MalformedVirtualPathException()
        {
        }

        public MalformedVirtualPathException(string message)
            : base(message)
        {
        }

        public MalformedVirtualPathException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
