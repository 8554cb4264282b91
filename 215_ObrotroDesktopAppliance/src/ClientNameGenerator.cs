using Obrotro.Web.Proxy.Utilities;

namespace Obrotro.DesktopAppliance
{
    /// <summary>
    /// Makes the client name a desktop appliance keeps in its device id cookie and launches its
    /// desktop under: "WR_" and twelve random hexadecimal digits, within the 20 characters a
    /// client name may have.
    /// </summary>
    public static class ClientNameGenerator
    {
        private const string Prefix = "WR_";

        public static string CreateClientName()
        {
            return Prefix + RandomString.Create(6);
        }
    }
}
