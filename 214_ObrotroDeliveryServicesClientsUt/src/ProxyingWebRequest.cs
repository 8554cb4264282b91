using System.Diagnostics;
using System.Net;

namespace Obrotro.DeliveryServicesClients.Utilities
{
	public class ProxyingWebRequest
	{
		static bool _enabled = false;

		static string _processName = "Fiddler";
		static int _port = 8888;

		public static void Initialize(bool enabled, string processName, int port)
		{
			_enabled = enabled;
			_processName = processName;
			_port = port;
		}

		public static HttpWebRequest Create(string requestUrl)
		{
			var request = WebRequest.Create(requestUrl) as HttpWebRequest;
			if (_enabled && request != null)
			{
				// The process list is checked on every Create, so starting or stopping the process
				// takes effect from the next request.
				if (Process.GetProcessesByName(_processName).Length > 0)
				{
					request.Proxy = new WebProxy("127.0.0.1:" + _port, false);
				}
			}
			return request;
		}
	}
}
