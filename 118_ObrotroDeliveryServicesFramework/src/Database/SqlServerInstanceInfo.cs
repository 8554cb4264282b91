/*
 * Holds one SQL Server instance's service name, instance name, version and edition as strings. The
 * constructor sets them once, and the private setters keep them read-only to other code.
 */
namespace Obrotro.DeliveryServices.Framework.Administration.Commands.Database
{
    using System;

    public class SqlServerInstanceInfo
    {
        public SqlServerInstanceInfo(string serviceName, string instanceName, string version, string edition)
        {
            ServiceName = serviceName;
            InstanceName = instanceName;
            Version = version;
            Edition = edition;
        }

        public string ServiceName { get; private set; }
        public string InstanceName { get; private set; }
        public string Version { get; private set; }
        public string Edition { get; private set; }
    }
}
