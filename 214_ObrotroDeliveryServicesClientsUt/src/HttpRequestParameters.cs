using System.Collections.Generic;

namespace Obrotro.DeliveryServicesClients.Utilities
{
	public class HttpRequestParameters
	{
		public const string POST = "POST";
		public const string GET = "GET";
		public const string ACCEPT_ALL = "*/*";

		public string ContentType { get; set; }
		public string Accept { get; set; }
		public string Method { get; set; }
        public IEnumerable<KeyValuePair<string,string>> ExtraHeaders { get; set; }
	}
}
