/*
 * Address format strings for the replication service, one HTTP and one net.tcp. In each, {0} is
 * replaced by the host.
 */
namespace Obrotro.DeliveryServices.ConfigurationReplication.Contract
{
    public class Constants
    {
        public const string Z3ServiceUriFormat =
            "http://{0}/Obrotro/DeliveryServices/ConfigurationReplication";

        public const string ServiceUriFormat =
            "net.tcp://{0}/Obrotro/ConfigurationReplication";
    }
}
