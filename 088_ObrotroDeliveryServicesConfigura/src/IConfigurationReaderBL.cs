/*
 * Looks up a cluster host's certificate thumbprint and lists member host names;
 * ConfigurationReaderBL implements it.
 */
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.ConfigurationReplication.PowerShell
{
    public interface IConfigurationReaderBL
    {
        string GetClusterMemberCertificateThumbprint(string hostname);
        List<string> GetClusterMemberNames();
    }
}
