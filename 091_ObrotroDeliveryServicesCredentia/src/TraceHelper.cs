/*
 * Supplies one shared tracer for the credential wallet, looked up once by a name formed from the
 * common tracer prefix and the wallet suffix.
 */
using Obrotro.DeliveryServices.Diagnostics;

namespace Obrotro.DeliveryServices.CredentialWallet
{
    public static class TraceHelper
    {
        internal static readonly string CredentialWalletTracerName;
        private static readonly Tracer tracer;

        static TraceHelper()
        {
            CredentialWalletTracerName = TracerManager.OBROTRO_PREFIX + "CredentialWallet";
            tracer = TracerManager.GetTracer(CredentialWalletTracerName);
        }

        public static Tracer Tracer
        {
            get
            {
                return tracer;
            }
        }
    }
}
