/*
 * Holds either a live HttpWebResponse or ready-made text, and exposes the body as Contents.
 */
using System;
using System.IO;
using System.Net;

namespace Obrotro.DeliveryServicesClients.Utilities
{
	public class WebResponseWrapper
	{
		public HttpWebResponse Response { get; set; }

		private string _contents;
		public string Contents
		{
			get
			{
				// The body is read from the response stream on first access and cached, so later
				// reads do not touch the stream again. Setting Contents to null sends the next
				// read back to Response, which throws when Response is null.
				return _contents ?? (_contents = ExtractContentFromResponse(Response));
			}

			set
			{
				_contents = value;
			}
		}

		public WebResponseWrapper(HttpWebResponse response)
		{
			Response = response;
		}

		public WebResponseWrapper(string contents)
		{
			Response = null;
			Contents = contents;
		}

		private static string ExtractContentFromResponse(HttpWebResponse response)
		{
			if (response == null)
			{
				throw new ArgumentNullException("response");
			}

			using (var responseStream = response.GetResponseStream())
			{
				if (responseStream == null)
				{
					throw new WebException("Null response stream.");
				}

				using (var reader = new StreamReader(responseStream))
				{
					var content = reader.ReadToEnd();
					return content;
				}
			}
		}
	}
}
