/*
 * Declares four enums whose members name the allowed remote access, service, trust and updater
 * choices in the roaming-records configuration namespace.
 */
using System.CodeDom.Compiler;
using Obrotro.DeliveryServices.Configuration;
using System.Configuration;

namespace Obrotro.DeliveryServices.RoamingRecords.Configuration
{
    public enum RemoteAccessType
    {
        /// <summary>
        /// As the first member, None has value 0, so an unassigned RemoteAccessType field reads as
        /// None.
        /// </summary>
        None,
        StoresOnly,
        FullVPN
    }

    public enum ServiceType
    {
        Store,
        VPN,
        MerchandisingServer
    }

    public enum TrustValue
    {
        No,
        Yes,
        Ask
    }

    public enum UpdaterType
    {
        None,
        MerchandisingServer,
        Obrotro
    }
}
