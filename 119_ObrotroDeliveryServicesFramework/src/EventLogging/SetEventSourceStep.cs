using System.IO;
using System.Security.Principal;

namespace Obrotro.DeliveryServices.Framework.Deployment.Steps.EventLogging
{
    /// <summary>
    /// Names the event source that a deployed feature logs to: sets the sourceName attribute of
    /// the event logger section (e.g. "obrotro.deliveryservices/windowsEventLogger") in the feature's
    /// configuration file. The account is the one the feature runs as. Rollback puts back the name
    /// that was there.
    /// </summary>
    public class SetEventSourceStep : SetConfigurationAttributeStep
    {
        private const string SourceNameAttribute = "sourceName";

        public SetEventSourceStep(NTAccount account, string folder, string configFileName, string eventSourceName, string sectionPath)
            : base(Path.Combine(folder, configFileName), "/configuration/" + sectionPath, SourceNameAttribute, eventSourceName)
        {
            Account = account;
        }

        public NTAccount Account { get; private set; }
    }
}
