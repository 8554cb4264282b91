/*
 * Supplies a user environment whose only real state is a session cache dictionary. The session,
 * client-session, user and device state getters all return null, committing throws, IsCommitted
 * always reports false and Destroy does nothing.
 */
using System.Collections.Generic;
using com.obrotro.wing;

namespace Obrotro.DeliveryServices.ResourcesCommon.WingWeb.WingAdaptors
{
    public class ServicesUserEnvironmentAdaptor : UserEnvironmentAdaptor
    {
        public Dictionary<string, object> getSessionCache()
        {
            return sessionCache;
        }

        public Dictionary<string, object> getSessionState()
        {
            return null;
        }

        public Dictionary<string, object> getClientSessionState()
        {
            return null;
        }

        public Dictionary<string, object> getUserState()
        {
            return null;
        }

        public Dictionary<string, object> getDeviceState()
        {
            return null;
        }

        public void CommitState()
        {
            // State can never be committed here, which is why IsCommitted stays false.
            throw new System.InvalidOperationException("ServicesUserEnvironmentAdaptor commitState not supported");
        }

        public bool IsCommitted()
        {
            return false;
        }

        public void Destroy()
        {
        }

        /// <summary>
        /// The capacity of 5 is only a sizing hint. The one instance is returned on every call, so
        /// entries persist for the adaptor's lifetime.
        /// </summary>
        private readonly Dictionary<string, object> sessionCache = new Dictionary<string, object>(5);
    }
}
