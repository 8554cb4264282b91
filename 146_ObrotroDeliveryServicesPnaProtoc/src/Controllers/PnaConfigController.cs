/*
 * Serves the PNA agent configuration page and its DTD. Config reads PnaResourcesSection from the
 * service locator and converts each setting to the string form the view expects. It stores the
 * results in ViewData under the keys in PnaConfigViewConstants. The store base URL is computed
 * once from the first request's host and application path, then kept in a static field for the
 * life of the AppDomain. Enum values the converters do not recognize are traced as warnings and
 * replaced by the most restrictive option.
 */
using System;
using System.Security.Principal;
using System.Web;
using System.Web.Mvc;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.PnaProtocol.Resources.Configuration;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServices.Web.Helpers;
using Obrotro.DeliveryServices.Web.Route;
using com.obrotro.wi.config;
using com.obrotro.wi.types;
using static Obrotro.DeliveryServices.PnaProtocol.Resources.Configuration.ChangePasswordAllowedValue;
using static Obrotro.DeliveryServices.PnaProtocol.Resources.Configuration.ChangePasswordMethodValue;

namespace Obrotro.DeliveryServices.PnaProtocol.Resources.Controllers
{
    /// <summary>
    /// Keys shared by Config and its view; renaming one means the view must read the same new name.
    /// </summary>
    public static class PnaConfigViewConstants
    {
        public static readonly string StoreBaseUrlId = "StoreBaseUrl";
        public static readonly string LogonMethodId = "LogonMethod";
        public static readonly string EnableKerberosId = "EnableKerberos";
        public static readonly string ChangePasswordUrlId = "ChangePasswordUrl";
        public static readonly string ChangePasswordAllowedId = "ChangePasswordAllowed";
        public static readonly string ChangePasswordMethodId = "ChangePasswordMethod";
    }

    public class PnaConfigController : Controller
    {
        private static readonly Tracer Tracer = TraceHelper.Tracer;

        /// <summary>
        /// Process-wide cache, null until the first Config call; it holds "" if the URL could not
        /// be built, which still counts as computed.
        /// </summary>
        private static string storeBaseUrl;

        public ActionResult Config()
        {
            var pnaConfig = ServiceLocation.GetInstance<PnaResourcesSection>();

            ViewData[PnaConfigViewConstants.StoreBaseUrlId] = GetStoreBaseUrl();
            ViewData[PnaConfigViewConstants.LogonMethodId] = ToPnaConfigString(pnaConfig.LogonMethod);
            ViewData[PnaConfigViewConstants.EnableKerberosId] = ToPnaConfigBoolString(pnaConfig.KerberosEnabled);
            // do not show change pw URL if its disabled in config or otherwise not possible
            if (pnaConfig.GetChangePasswordAllowedValue() == ExpiredOnly &&
                pnaConfig.LogonMethod == LogonMethodValue.prompt &&
                !String.IsNullOrEmpty(pnaConfig.ChangePasswordUrl))
            {
                // With the sson logon method, or an empty URL, this key is absent from ViewData
                // rather than set to an empty value.
                ViewData[PnaConfigViewConstants.ChangePasswordUrlId] = pnaConfig.ChangePasswordUrl;
            }
            // The allowed value is written whether or not the URL was shown above.
            ViewData[PnaConfigViewConstants.ChangePasswordAllowedId] = ToPnaConfigString(pnaConfig.GetChangePasswordAllowedValue());
            ViewData[PnaConfigViewConstants.ChangePasswordMethodId] = ToPnaConfigString(pnaConfig.GetChangePasswordMethodValue());

            return View();
        }

        private static string GetStoreBaseUrl()
        {
            // CompareExchange stores the computed value only while the field is still null.
            // Concurrent first callers may each compute a URL, but only one is kept and every
            // later call returns it.
            if (storeBaseUrl == null)
                System.Threading.Interlocked.CompareExchange(ref storeBaseUrl, CalculateStoreBaseUrl(), null);

            return storeBaseUrl;
        }

        private static string CalculateStoreBaseUrl()
        {
            // The current request's context is used, so the cached URL reflects whichever host the
            // first request arrived on.
            var context = HttpContextBaseUtilities.Current;

            var hostBaseUrl = RoutingHelper.GetHostBaseUrl();
            var relativeUrl = RoutingHelper.ToRelativePath("/", context);
            // A missing host base or relative path gives "". Otherwise the two are combined and
            // trailing slashes are trimmed, so the result never ends in "/".
            var completeSiteUrl = (hostBaseUrl == null || relativeUrl == null)
                ? ""
                : RoutingHelper.PathCombine(hostBaseUrl, relativeUrl).TrimEnd('/');
            return completeSiteUrl;
        }

        private static string ToPnaConfigBoolString(bool value)
        {
            // Lowercase "true" and "false", unlike bool.ToString(), which yields "True" and
            // "False".
            if (!value)
                return "false";

            return "true";
        }

        private static string ToPnaConfigString(LogonMethodValue logonMethod)
        {
            // for enum names we can just use the advanced config names
            return logonMethod.ToString();
        }

        private static string ToPnaConfigString(ChangePasswordMethodValue changePasswordMethod)
        {
            // Each known value maps to the name of its PNAChangePasswordMethod counterpart; an
            // unknown value is logged and treated as direct-only.
            switch (changePasswordMethod)
            {
                case ChangePasswordMethodValue.DirectOnly:
                    return PNAChangePasswordMethod.DIRECT_ONLY.ToString();
                case ChangePasswordMethodValue.Proxy:
                    return PNAChangePasswordMethod.PROXY.ToString();
                case ChangePasswordMethodValue.DirectWithFallback:
                    return PNAChangePasswordMethod.DIRECT_WITH_FALLBACK.ToString();
                default:
                    Tracer.WriteWarning("Unexpected ChangePasswordMethodValue: {0}, using Direct-Only instead", changePasswordMethod);
                    return PNAChangePasswordMethod.DIRECT_ONLY.ToString();
            }
        }

        private static string ToPnaConfigString(Configuration.ChangePasswordAllowedValue changePasswordAllowed)
        {
            switch (changePasswordAllowed)
            {
                // ExpiredOnly maps to the expired-only key, not to an always-allowed value.
                case ExpiredOnly:
                    return ConfigurationKeys.AllowUserPasswordChange_ExpiredOnly;
                case Never:
                    return ConfigurationKeys.AllowUserPasswordChange_Never;
                // An unknown value falls back to Never, the setting that does not allow a change.
                default:
                    Tracer.WriteWarning("Unexpected ChangePasswordAllowedValue: {0}, using Never instead", changePasswordAllowed);
                    return ConfigurationKeys.AllowUserPasswordChange_Never;
            }
        }

        public ActionResult PnAgentDtd()
        {
            // Server.MapPath resolves the DTD under the application's App_Data folder, and the
            // file is served with a DTD content type and a UTF-8 charset.
            return File(Server.MapPath("~/App_Data/PNAgent.dtd"), "application/xml-dtd; charset=UTF-8");
        }
    }
}
