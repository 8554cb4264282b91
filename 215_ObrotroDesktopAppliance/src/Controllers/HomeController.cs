/*
 * Sets up the browser's device-id cookie and turns authentication settings into view data for the
 * sign-in page. Index and SSquare follow the same steps. Each creates the cookie when it is absent
 * and reads the explicit-forms and certificate settings from configuration. Each then picks one
 * auth-method string and passes the embedded smartcard SSO flag and PIN timeout to its view. Only
 * Index also passes the UI language.
 */
using System;
using System.Diagnostics;
using System.Web;
using System.Web.Mvc;

using Obrotro.DesktopAppliance.ConfigLoader;
using Obrotro.Web.AuthenticationManager;
using Obrotro.Web.Proxy.Filters;
using Obrotro.Web.Proxy.Utilities;

namespace Obrotro.DesktopAppliance.Controllers
{
    /// <summary>
    /// Main Controller for the home page.
    /// </summary>
    public class HomeController : DaControllerBase
    {
        private static readonly TraceSource TraceSource = new TraceSource("Obrotro.DesktopAppliance.Home");

        /// <summary>
        /// The CSRF filter runs with Validate = false, so a first request that carries no token can
        /// still reach this page.
        /// </summary>
        [CsrfToken(Validate = false, Order = 4)]
        public ActionResult Index()
        {
            // The cookie is written only when the request lacks one, so a returning browser keeps
            // the client name it was first given.
            if (Request.Cookies[DEVICEID_COOKIE] == null)
                CookieHelper.CreatePersistentCookie(HttpContext, DEVICEID_COOKIE, ClientNameGenerator.CreateClientName());

            bool enableExplicit = Obrotro.DesktopAppliance.ConfigLoader.Configuration.GetConfiguration().Authentication.ExplicitForms.Enabled;
            bool enableSmartcard = Obrotro.DesktopAppliance.ConfigLoader.Configuration.GetConfiguration().Authentication.Certificate.Enabled;
            bool useEmbeddedSmartcardSso = Obrotro.DesktopAppliance.ConfigLoader.Configuration.GetConfiguration().Authentication.Certificate.UseEmbeddedSmartcardSso;
            TimeSpan embeddedSmartcardSsoPinTimeout = Obrotro.DesktopAppliance.ConfigLoader.Configuration.GetConfiguration().Authentication.Certificate.EmbeddedSmartcardSsoPinTimeout;

            TraceSource.TraceInformation("Home/Index: enableExplicit=" + enableExplicit + ", enableSmartcard=" + enableSmartcard);

            // Two-letter code of the current UI culture; for example, en-US gives "en".
            ViewData["Language"] = System.Threading.Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName;

            // The insecure-connection test comes first, so it wins over every other case. With
            // both methods enabled, plain HTTP gives "smartcardnotsecure" and HTTPS gives
            // "smartcardwithexplicit".
            if (enableSmartcard && !Request.IsSecureConnection)
            {
                ViewData["AuthMethod"] = "smartcardnotsecure";
            }
            else if (enableExplicit && (enableSmartcard == true))
            {
                    ViewData["AuthMethod"] = "smartcardwithexplicit";
            }
            else if (enableExplicit)
            {
                ViewData["AuthMethod"] = "explicit";
            }
            else if (enableSmartcard)
            {
                ViewData["AuthMethod"] = "smartcard";
            }
            else
            {
                // Neither explicit forms nor smartcard is enabled.
                ViewData["AuthMethod"] = "invalid";
            }

            // The view receives the text "true" or "false" rather than a bool.
            ViewData["UseEmbeddedSmartcardSso"] = (useEmbeddedSmartcardSso) ? "true" : "false";
            // The timeout is sent as total seconds; for example, a TimeSpan of 1 minute 30 seconds
            // becomes 90.
            ViewData["EmbeddedSmartcardSsoPinTimeout"] = embeddedSmartcardSsoPinTimeout.TotalSeconds;

            return View();
        }

        [CsrfToken(Validate = false, Order = 4)]
        public ActionResult SSquare()
        {
            // Repeats Index step for step, except that it sets no Language entry and traces under
            // its own label.
            if (Request.Cookies[DEVICEID_COOKIE] == null)
                CookieHelper.CreatePersistentCookie(HttpContext, DEVICEID_COOKIE, ClientNameGenerator.CreateClientName());

            bool enableExplicit = Obrotro.DesktopAppliance.ConfigLoader.Configuration.GetConfiguration().Authentication.ExplicitForms.Enabled;
            bool enableSmartcard = Obrotro.DesktopAppliance.ConfigLoader.Configuration.GetConfiguration().Authentication.Certificate.Enabled;
            bool useEmbeddedSmartcardSso = Obrotro.DesktopAppliance.ConfigLoader.Configuration.GetConfiguration().Authentication.Certificate.UseEmbeddedSmartcardSso;
            TimeSpan embeddedSmartcardSsoPinTimeout = Obrotro.DesktopAppliance.ConfigLoader.Configuration.GetConfiguration().Authentication.Certificate.EmbeddedSmartcardSsoPinTimeout;

            TraceSource.TraceInformation("Home/SSquare: enableExplicit=" + enableExplicit + ", enableSmartcard=" + enableSmartcard);

            if (enableSmartcard && !Request.IsSecureConnection)
            {
                ViewData["AuthMethod"] = "smartcardnotsecure";
            }
            else if (enableExplicit && (enableSmartcard == true))
            {
                ViewData["AuthMethod"] = "smartcardwithexplicit";
            }
            else if (enableExplicit)
            {
                ViewData["AuthMethod"] = "explicit";
            }
            else if (enableSmartcard)
            {
                ViewData["AuthMethod"] = "smartcard";
            }
            else
            {
                ViewData["AuthMethod"] = "invalid";
            }

            ViewData["UseEmbeddedSmartcardSso"] = (useEmbeddedSmartcardSso) ? "true" : "false";
            ViewData["EmbeddedSmartcardSsoPinTimeout"] = embeddedSmartcardSsoPinTimeout.TotalSeconds;

            
            return View();
        }


    }
}
