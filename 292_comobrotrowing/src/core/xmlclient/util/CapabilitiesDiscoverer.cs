/*
 * Returns the capabilities an MPS service reports. When capabilitiesDiscovered() is true, it
 * returns the list already held by the service; otherwise it runs a capabilities transaction and
 * stores the result in mpsService.Capabilities. The two-argument overload sends no access token. A
 * 405 or bad-request wire error yields an empty list, which is stored like any other result, and
 * any other wire error is rethrown with nothing stored.
 */
using System.Collections.Generic;
using Obrotro.DeliveryServices.WingImpl.Adaptors;
using com.obrotro.authentication.tokens;
using com.obrotro.wing.core.mpssource;
using com.obrotro.wing.core.xmlclient;
using com.obrotro.wing.core.xmlclient.transactions;
using com.obrotro.wing.core.xmlclient.transactions.nfuse;
using com.obrotro.wing.core.xmlclient.types;

namespace com.obrotro.wing.core.xmlclient.util
{
    public static class CapabilitiesDiscoverer
    {
        public static List<MPSServiceCapabilityType> discoverCapabilities(MPSService mpsService, IOConfig ioConfig, AccessToken accessToken)
        {
            if (mpsService.capabilitiesDiscovered())
            {
                return mpsService.Capabilities;
            }
            else
            {
                List<MPSServiceCapabilityType> caps = GetCapabilities(mpsService, ioConfig, accessToken);
                // The list is stored only when GetCapabilities returns normally; an exception
                // leaves Capabilities unchanged.
                mpsService.Capabilities = caps;
                return caps;
            }
        }

        public static List<MPSServiceCapabilityType> discoverCapabilities(MPSService mpsService, IOConfig ioConfig)
        {
            return discoverCapabilities(mpsService, ioConfig, null);
        }

        private static List<MPSServiceCapabilityType> GetCapabilities(MPSService mpsService, IOConfig ioConfig, AccessToken accessToken)
        {
            try
            {
                CapabilitiesTransaction capTransaction = new CapabilitiesTransaction(ioConfig, mpsService, accessToken);
                capTransaction.Transact();
                return capTransaction.Capabilities;
            }
            catch (WireException we)
            {
                // The trace is written before the error is classified, so rethrown errors are
                // traced as well.
                WingTraceHelper.NetworkTracer.WriteError("getCapabilities - WireException: {0}", we.Message);
                // For older versions of NFUSE that don't support capabilities, return empty list.
                if (we.isEqual(WireException.ErrorId_HttpErrorPacket405)
                    || we.isEqual(WireException.ErrorId_CharlotteErrorBadRequest))
                {
                    return new List<MPSServiceCapabilityType>();
                }
                else
                {
                    // A bare throw keeps the original stack trace of the wire error.
                    throw;
                }
            }
        }
    }
}
