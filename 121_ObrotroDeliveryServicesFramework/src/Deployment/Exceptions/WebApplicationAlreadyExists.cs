/*
 * Serializable exception that records a site id and virtual path in Data under the keys SiteId and
 * VirtualPath. They are set only through the properties, since the constructors just pass a
 * message and inner exception on.
 */
using System;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.Framework.Web.Deployment.Exceptions
{
    [Serializable]
    public class WebApplicationAlreadyExists : Exception
    {
        private const string SITE_KEY = "SiteId";
        private const string VIRTUAL_PATH_KEY = "VirtualPath";

        public long SiteId
        {
            // The getter unboxes the entry, so SiteId must have been assigned before it is read.
            get { return (long) this.Data[SITE_KEY]; }
            set { this.Data[SITE_KEY] = value; }
        }

        public string VirtualPath
        {
            // The as cast gives null when no path was set.
            get { return this.Data[VIRTUAL_PATH_KEY] as string; }
            set { this.Data[VIRTUAL_PATH_KEY] = value; }
        }
        
        protected WebApplicationAlreadyExists(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            
        }

        public WebApplicationAlreadyExists()
        {
        }

        public WebApplicationAlreadyExists(string message) : base(message)
        {
        }

        public WebApplicationAlreadyExists(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
