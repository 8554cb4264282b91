using System;
using System.Web;

namespace com.obrotro.wi.config
{
	/// <summary>
	/// Holds the file names used to locate the client configuration and the DTD it is validated
	/// against.
	/// </summary>
	public static class ConfigurationProviderConst
	{
		/// <summary>The filename for the config file.</summary>
		public static readonly String PNA_CLIENT_CONFIG = "config.xml";

		/// <summary>The filename for the DTD.</summary>
		public static readonly String PNA_CLIENT_DTD = "PNAgent.dtd";
	}
}
