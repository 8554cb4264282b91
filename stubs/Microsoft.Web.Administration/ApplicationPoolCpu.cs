// Stand-in: IIS configuration as Microsoft.Web.Administration names it (only the members the code
// calls). The state lives in one XML file, applicationHost.xml, in the folder that IIS_ROOT names.
using System;
using System.Globalization;
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    /// <summary>
    /// The processor limit of an application pool.
    /// </summary>
    public class ApplicationPoolCpu : ConfigurationElement
    {
        internal ApplicationPoolCpu(XElement element)
            : base(element)
        {
        }

        public ProcessorAction Action
        {
            get { return (ProcessorAction)Enum.Parse(typeof(ProcessorAction), Get("cpuAction", "NoAction")); }
            set { SetAttributeValue("cpuAction", value); }
        }

        public long Limit
        {
            get { return long.Parse(Get("cpuLimit", "0"), CultureInfo.InvariantCulture); }
            set { SetAttributeValue("cpuLimit", value); }
        }

        public TimeSpan ResetInterval
        {
            get { return TimeSpan.Parse(Get("cpuResetInterval", "00:05:00"), CultureInfo.InvariantCulture); }
            set { SetAttributeValue("cpuResetInterval", value); }
        }
    }
}
