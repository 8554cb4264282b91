/*
 * Holds a service's connection config, which is fixed and non-null from construction, and a
 * capability list that starts unset and must be assigned before it can be read.
 */
using System;
using System.Collections.Generic;

using com.obrotro.wing.config;
using com.obrotro.wing.core.mpssource;
using com.obrotro.wing.types;

namespace com.obrotro.wing.core.mpssourceimpl
{
    /// <summary>
    /// Implementation class for the MPSService interface
    /// </summary>
    public class MPSServiceImpl : MPSService
    {
        /// <summary>
        /// Null until Capabilities is set; capabilitiesDiscovered reports exactly that.
        /// </summary>
        private List<MPSServiceCapabilityType> capabilityList;

        /// <summary>
        /// Create an MPS Service object</summary>
        ///
        /// <param name="connectionConfig">the source of this service (may not be null)</param>
        public MPSServiceImpl(MPSConnectionConfig connectionConfig)
        {
            if (connectionConfig == null)
            {
                throw new ArgumentException("Connection config must be non-null");
            }
            ConnectionConfig = connectionConfig;
        }

        public MPSConnectionConfig ConnectionConfig { get; private set; }

        public bool capabilitiesDiscovered()
        {
            return capabilityList != null;
        }

        public List<MPSServiceCapabilityType> Capabilities 
        {
            get
            {
                // Reading before assignment throws rather than returning null or an empty list.
                if (capabilityList == null)
                {
                    throw new InvalidOperationException("Capability list not initialized");
                }
                return capabilityList;
            }

            set
            {
                // The setter rejects null, so once set the list cannot return to the undiscovered
                // state.
                if (value == null)
                {
                    throw new ArgumentException("Capability list must be non-null");
                }
                capabilityList = value;
            }
        }
    }
}
