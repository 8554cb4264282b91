/*
 * Returns the service record text from the server settings as a receiver-configuration document.
 * Each call reads the current settings through ConfigLoader. When no record is set it logs the
 * fact and answers 404; otherwise it writes the record unchanged with the custom content type, and
 * the response may be cached under the ServiceRecordCache output-cache profile.
 */
using System.Diagnostics;
using System.Net;
using System.Web.Mvc;
using Obrotro.Web.Proxy.Filters;
using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;
using Obrotro.Web.Proxy.Utilities;
using Obrotro.Web.DeliveryServicesProxy;
using ConfigLoader = Obrotro.Web.DeliveryServicesProxy.ConfigLoader;
using Obrotro.Web.StoreProxy.Logging;

namespace Obrotro.Web.StoreProxy.Controllers
{
    /// <summary>
    /// Controller to Serve Service Record
    /// </summary>
    public class ServiceRecordController : StoreBaseController
    {
        #region Constants

        /// <summary>
        /// Media type attached to the returned record, so Content sends the string with this type
        /// instead of the default text/html.
        /// </summary>
        private const string CONTENT_TYPE = "application/vnd.obrotro.receiver.configure";

        #endregion Constants

        /// <summary>
        /// Serve ServiceRecord Document
        /// </summary>
        /// <returns>ActionResult</returns>
        [OutputCache(CacheProfile = "ServiceRecordCache")]
        [IsUsingHttps(Validate = false)] // Allow http and redirect to https
        public ActionResult GetDocument()
        {
            SrTraceSource.TraceEvent(TraceEventType.Verbose, (int)TraceId.Miscellaneous, "GetDocument: called.");

            var serverSettings = ConfigLoader.Configuration.GetServerSettings();
            // Null and empty both count as no record, so a configured empty string yields 404
            // rather than an empty 200 body.
            if (string.IsNullOrEmpty(serverSettings.ServiceRecord))
            {
                Logger.LogNoServiceRecordAvailable();
                return new HttpStatusActionResult(HttpStatusCode.NotFound);
            }

            SrTraceSource.TraceEvent(TraceEventType.Verbose, (int)TraceId.Miscellaneous, "GetDocument: returning document: " + serverSettings.ServiceRecord);
            return Content(serverSettings.ServiceRecord, CONTENT_TYPE);
        }

        /// <summary>
        /// Shared by every instance; Logger below writes its failure entries through this same
        /// source, so they appear under one name with the verbose traces.
        /// </summary>
        private static readonly TraceSource SrTraceSource = new TraceSource("Obrotro.Web.DeliveryServicesProxy.ServiceRecord");
        private static readonly StoreProxyLogger Logger = new StoreProxyLogger(SrTraceSource);
    }
}
