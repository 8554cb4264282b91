/*
 * Serializable exception with a site id and virtual path held in Data; LocateWebApplicationBase
 * throws it with neither set when the IIS manager factory returns null.
 */
using System;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.Framework.Web.Deployment.Exceptions
{
    [Serializable]
    public class WebApplicationNotFoundException : Exception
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

        protected WebApplicationNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            
        }

        public WebApplicationNotFoundException()
        {
        }

        public WebApplicationNotFoundException(string message) : base(message)
        {
        }

        public WebApplicationNotFoundException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
