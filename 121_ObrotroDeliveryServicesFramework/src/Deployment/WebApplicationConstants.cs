/*
 * Shared names for web application deployment: key names for settings such as event source,
 * application pool, site id, virtual path, directory and default documents, two cmdlet nouns, the
 * default event source, the web.config file name, and a fixed feature class id.
 */
using System;

namespace Obrotro.DeliveryServices.Framework.Web.Deployment
{
    public static class WebApplicationConstants
    {
        public const string EventSourceKey = "EventSource";
        public const string AppPoolKey = "ApplicationPool";
        public const string SiteIDKey = "SiteID";
        public const string VirtualPathKey = "VirtualPath";
        public const string DirectoryKey = "Directory";
        public const string DefaultDocumentsKey = "DefaultDocuments";
        /// <summary>
        /// A Guid cannot be declared const in C#, so the class id is a static readonly field built
        /// once when the type initializes.
        /// </summary>
        public readonly static Guid WebApplicationClassID = new Guid("1a6f66d6-1128-4c79-ad96-a7a0589f2d58");
        public const string WebApplicationNoun = "DSWebApplication";
        public const string DSEndpointsNoun = "DSEndpoints";
        public const string DefaultEventSource = "WebApplication";
        public const string WebConfigFile = "web.config";
    } 
}
