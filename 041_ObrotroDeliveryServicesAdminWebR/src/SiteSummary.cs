using System;
using Obrotro.DeliveryServices.Admin.Utils;

namespace Obrotro.DeliveryServices.Admin.WebReceiver.Model
{
    public enum HTML5Settings
    {
        Always,
        Fallback,
        Off
    }

    public enum LogonMethod
    {
        Auto,
        AtAccessGateway,

        // The names the web receiver's commands and views use: the site's "Auto" mode passes the
        // user's logon through, "AGSSO" switches context at the access gateway.
        PassThrough = Auto,
        ContextSwitch = AtAccessGateway,
        DomainPass,
        ExplicitForms,
        ReferToWebConfig
    }

    public class SiteSummary : SiteSummaryBase
    {
        public string StoreUrl { get; set; }
        public string StoreFriendlyName { get; set; }
        public LogonMethod LogonMethod { get; set; }
        public bool IsRemoteStore { get; set; }

        /// <summary>
        /// This site type has no service URL of its own, so both service members return an empty
        /// string.
        /// </summary>
        public override string ServiceUrlName
        { get { return String.Empty; } }

        public override string ServiceUrl
        { get { return String.Empty; } }

        /// <summary>
        ///     Gets or sets a value controlling HTML5 support.
        /// </summary>
        public string HTML5Setting { get; set; }

        /// <summary>
        ///     Gets or sets a value indicating whether access is allowed internally.
        /// </summary>
        public bool InternalAccess { get; set; }

        /// <summary>
        ///     Gets or sets a value indicating whether access is allowed externally.
        /// </summary>
        public bool ExternalAccess { get; set; }

        /// <summary>
        /// Value equality covers only the base fields, StoreUrl and LogonMethod; friendly name,
        /// remote flag, HTML5 and access settings are ignored.
        /// </summary>
        public bool Equals(SiteSummary other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            return base.Equals(other) && other.StoreUrl == StoreUrl && other.LogonMethod == LogonMethod;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // An object that is not a SiteSummary becomes null here and so compares unequal.
            return Equals(obj as SiteSummary);
        }

        public override int GetHashCode()
        {
            // The hash uses the same fields as Equals so equal summaries hash alike; a null
            // StoreUrl contributes 0.
            var result = base.GetHashCode();
            result = (result*397) ^ (StoreUrl != null ? StoreUrl.GetHashCode() : 0);
            result = (result*397) ^ LogonMethod.GetHashCode();
            return result;
        }
    }
}
