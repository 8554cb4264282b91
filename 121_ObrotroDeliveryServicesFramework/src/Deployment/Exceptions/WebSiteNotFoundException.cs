/*
 * Serializable exception that records a site id in Data under the key SiteId. It is set only
 * through the property, since no constructor takes an id.
 */
using System;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.Framework.Web.Deployment.Exceptions
{
    [Serializable]
    public class WebSiteNotFoundException : Exception
    {
        private const string SITE_KEY = "SiteId";
        
        public long SiteId
        {
            // The getter unboxes the entry, so SiteId must have been assigned before it is read.
            get { return (long) this.Data[SITE_KEY]; }
            set { this.Data[SITE_KEY] = value; }
        }
     
        protected WebSiteNotFoundException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public WebSiteNotFoundException()
        {
        }

        public WebSiteNotFoundException(string message)
            : base(message)
        {
        }

        public WebSiteNotFoundException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
