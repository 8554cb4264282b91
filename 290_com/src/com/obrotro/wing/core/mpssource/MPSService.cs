using System.Collections.Generic;
using com.obrotro.wing;
using com.obrotro.wing.config;
using com.obrotro.wing.types;


namespace com.obrotro.wing.core.mpssource
{
    /// <summary>
    /// The <code>MPSService</code> interface defines the protocol provided by 
    /// every single <code>Source</code> instance.  All convenient behavior
    /// accepts and returns an instance of this interface. 
    /// </summary>
    public interface MPSService
    {
        /// <returns> true if auto discovered capabilities; false if client needs to discover the capabilities manually </returns>
        bool capabilitiesDiscovered();

        /// <returns> capabilities of the service </returns>
        List<MPSServiceCapabilityType> Capabilities { get; set; }

        /// <returns> service connection configuration </returns>
        MPSConnectionConfig ConnectionConfig { get; }
    }
}
