/*
 * Settings holder for a gateway: name, address, host and port list, STA group and two session
 * flags, with no checks or defaults.
 */
using System.Collections.Generic;
using com.obrotro.wing.config;
using com.obrotro.wing.core;
using System;

namespace com.obrotro.wi.config 
{
    public class GatewayConfiguration {
        public string Name { get; set; }

        public string Address { get; set; }

		/// <summary>
		/// This list stays null until a caller assigns one.
		/// </summary>
		public List<HostAndPort> HostsAndPorts { get; set; }

		public STAGroup StaGroup { get; set; }

		public Boolean EnableSessionReliability { get; set; }

		public Boolean UseTwoTickets { get; set; }
	}
}
