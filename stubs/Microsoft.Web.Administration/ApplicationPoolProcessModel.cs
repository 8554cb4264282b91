// Stand-in: IIS configuration as Microsoft.Web.Administration names it (only the members the code
// calls). The state lives in one XML file, applicationHost.xml, in the folder that IIS_ROOT names.
using System;
using System.Globalization;
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    /// <summary>
    /// How the worker processes of an application pool run: their account and time limits.
    /// </summary>
    public class ApplicationPoolProcessModel : ConfigurationElement
    {
        internal ApplicationPoolProcessModel(XElement element)
            : base(element)
        {
        }

        public ProcessModelIdentityType IdentityType
        {
            get { return (ProcessModelIdentityType)Enum.Parse(typeof(ProcessModelIdentityType), Get("identityType", "ApplicationPoolIdentity")); }
            set { SetAttributeValue("identityType", value); }
        }

        public string UserName
        {
            get { return Get("userName", null); }
            set { SetAttributeValue("userName", value); }
        }

        public string Password
        {
            get { return Get("password", null); }
            set { SetAttributeValue("password", value); }
        }

        public TimeSpan IdleTimeout
        {
            get { return GetTime("idleTimeout", "00:20:00"); }
            set { SetAttributeValue("idleTimeout", value); }
        }

        public TimeSpan ShutdownTimeLimit
        {
            get { return GetTime("shutdownTimeLimit", "00:01:30"); }
            set { SetAttributeValue("shutdownTimeLimit", value); }
        }

        public TimeSpan StartupTimeLimit
        {
            get { return GetTime("startupTimeLimit", "00:01:30"); }
            set { SetAttributeValue("startupTimeLimit", value); }
        }

        private TimeSpan GetTime(string name, string defaultValue)
        {
            return TimeSpan.Parse(Get(name, defaultValue), CultureInfo.InvariantCulture);
        }
    }
}
