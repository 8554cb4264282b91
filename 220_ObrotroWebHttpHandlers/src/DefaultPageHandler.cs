/*
 * Serves the requested HTML page after normalising its path and adding browser headers. A request
 * whose path does not begin with the application path is redirected to that path. Otherwise,
 * compatibility and framing headers are chosen from the user agent and from client settings read
 * through ConfigLoader. The requested file is then written as UTF-8 HTML. The only field is a
 * static trace source, so one instance can handle many requests.
 */
using Obrotro.Web.DeliveryServicesProxy;
using ConfigLoader = Obrotro.Web.DeliveryServicesProxy.ConfigLoader;
using System;
using System.Diagnostics;
using System.Web;

namespace Obrotro.Web.HttpHandlers
{
    public class DefaultPageHandler : IHttpHandler
    {
        private static readonly TraceSource SessTraceSource = new TraceSource("Obrotro.Web.Receiver.Session");

        #region IHttpHandler Members

        public bool IsReusable
        {
            get { return true; }
        }

        public void ProcessRequest( HttpContext context )
        {
            var reqUrl = context.Request.Path;
            var appPath = context.Request.ApplicationPath;
            SessTraceSource.TraceEvent(TraceEventType.Verbose, 0, "DefaultPageHandler: reqUrl=" + reqUrl + ", appPath=" + appPath);

            if (appPath != null)
            {
                var requestPathPrefix = reqUrl.Substring(0, appPath.Length);
                // The comparison is ordinal and so case-sensitive: with appPath "/app", a path of
                // "/App/x" gives a prefix of "/App" and is redirected to "/app".
                if (!requestPathPrefix.Equals(appPath, StringComparison.Ordinal))
                {
                    SessTraceSource.TraceInformation("DefaultPageHandler: redirecting to " + appPath);
                    context.Response.Redirect(appPath);
                    return;
                }
            }

            var frameOptions = ConfigLoader.Configuration.GetClientSettings().UserInterface.FrameOptions;
            SessTraceSource.TraceEvent(TraceEventType.Verbose, 0, "DefaultPageHandler: frameOptions=" + frameOptions);

            // For a user agent containing "Windows NT 6.2; ARM; Trident/6.0", all three flags are
            // true, so only the IE mode list is sent.
            var isWindows = context.Request.UserAgent != null && context.Request.UserAgent.Contains("Windows");
            var isWindowsRT = isWindows && context.Request.UserAgent.Contains("ARM");
            var isIe = context.Request.UserAgent != null && (context.Request.UserAgent.Contains("MSIE") || context.Request.UserAgent.Contains("Trident"));
            var html5Enabled = ConfigLoader.Configuration.GetClientSettings().PluginAssistant.HTML5.Enabled;

            var headerValue = String.Empty;
            if (isIe)
            {
                headerValue = "IE=10; IE=9; IE=8;";
            }

            if (isWindows && !isWindowsRT)
            {
                if (isIe)
                {
                    // Only the exact values "Fallback" and "Off" append requiresActiveX.
                    if (html5Enabled == "Fallback" || html5Enabled == "Off")
                    {
                        headerValue += "requiresActiveX=true;";
                    }
                }
            }

            // Non-IE agents leave the value empty and get no header.
            if (headerValue != String.Empty)
            {
                context.Response.AddHeader("X-UA-Compatible", headerValue);
            }

            // The value "allow" sends no frame header.
            if (frameOptions != "allow")
            {
                // Any value other than "allow", exactly "sameorgin" or exactly "sameorigin" gives DENY.
                var frameOptionsHeader = (frameOptions == "sameorgin" || frameOptions == "sameorigin") ? "SAMEORIGIN" : "DENY";
                                SessTraceSource.TraceEvent(TraceEventType.Verbose, 0, "DefaultPageHandler: adding header " + frameOptionsHeader);
                context.Response.AddHeader("X-FRAME-OPTIONS", frameOptionsHeader);
            }

            context.Response.ContentType = "text/html; charset=utf-8";
            // The file sent is the one the request maps to on disk, not a fixed page.
            var path = context.Request.PhysicalPath;
            context.Response.WriteFile(path);    
        }

        #endregion

    }
}
