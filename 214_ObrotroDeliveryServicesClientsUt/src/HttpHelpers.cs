/*
 * Sends HTTP requests with retries. Initialize sets the shared attempt count and timeout, and must
 * run before the public ReceiveResponse overloads that take a URL, which otherwise throw. Each of
 * those calls builds an HttpWebRequest through CreateRequest, which sets the method, headers,
 * ObneZo authorization, cookies and a plain-text or XML body. It then passes the request to the
 * retry loop and wraps the result in a WebResponseWrapper. Transport failures are retried up to
 * the attempt count, and other failures are rethrown with the URL and status added to the
 * exception's Data.
 */
using System;
using System.Net;
using System.Text;

namespace Obrotro.DeliveryServicesClients.Utilities
{
	public static class HttpHelpers
	{
		public class HttpHelpersNotInitializedException : Exception
		{
			public HttpHelpersNotInitializedException()
				: base("HttpHelpers has not been initialized.")
			{
			}
		}

		private static bool _initialized = false;

		/// <summary>
		/// These defaults apply until Initialize replaces them; _timeout is in milliseconds, so 60
		/// 000 is 60 seconds.
		/// </summary>
		private static int _attempts = 2;
		private static int _timeout = 60 * 1000;

		private const string AUTHORIZATION = "Authorization";
		private const string OBNEZO = "ObneZo";

		public static void Initialize(int attempts, TimeSpan timeout)
		{
			// Non-positive attempt counts and timeouts of one second or less are ignored and the
			// previous values stay, so Initialize(0, 500 ms) leaves 2 attempts and 60 s; only the
			// flag is always set.
			if (attempts > 0)
			{
				_attempts = attempts;
			}

			if (timeout > TimeSpan.FromSeconds(1))
			{
				_timeout = (int)timeout.TotalMilliseconds;
			}

			_initialized = true;
		}

		public static WebResponseWrapper ReceiveResponse(string url, string token, HttpRequestParameters options)
		{
			return ReceiveResponse(url, token, options, null, null);
		}

		public static WebResponseWrapper ReceiveResponse(string url, string token, HttpRequestParameters options, object requestData)
		{
			return ReceiveResponse(url, token, options, requestData, null);
		}

		public static WebResponseWrapper ReceiveResponse(string url, string token, HttpRequestParameters options, object requestData, CookieContainer cookieContainer)
		{
			if (!_initialized)
			{
				throw new HttpHelpersNotInitializedException();
			}

			var request = CreateRequest(url, token, options, requestData, cookieContainer);
			var response = ReceiveResponse(request);
			return new WebResponseWrapper(response);
		}

        /// <summary>
        /// This overload does not check _initialized, so before Initialize it runs with the default
        /// attempts and timeout.
        /// </summary>
        public static HttpWebResponse ReceiveResponse(HttpWebRequest req)
        {
            req.Timeout = _timeout;

            // i counts transient failures, so GetResponse runs at most _attempts times: with 2
            // attempts, the first transport failure is retried and the second is rethrown.
            int i = 0;
            HttpWebResponse response = null;

            while (true)
            {
                try
                {
                    response = req.GetResponse() as HttpWebResponse;
                    break;
                }
                catch (Exception ex)
                {
                    // The URL is recorded on every exception, non-web ones included, before any
                    // rethrow.
                    ex.Data["Url"] = req.RequestUri.ToString();

                    var webException = ex as WebException;
                    if (webException == null)
                    {
                        throw;
                    }

                    webException.Data["ExceptionStatus"] = webException.Status;

                    switch (webException.Status)
                    {
                        // These network-level statuses count as transient and are retried at once,
                        // with no delay.
                        case WebExceptionStatus.NameResolutionFailure:
                        case WebExceptionStatus.ConnectFailure:
                        case WebExceptionStatus.ReceiveFailure:
                        case WebExceptionStatus.SendFailure:
                        case WebExceptionStatus.PipelineFailure:
                        case WebExceptionStatus.RequestCanceled:
                        case WebExceptionStatus.ConnectionClosed:
                        case WebExceptionStatus.KeepAliveFailure:
                        case WebExceptionStatus.Timeout:
                        case WebExceptionStatus.ProxyNameResolutionFailure:
                        case WebExceptionStatus.UnknownError:
                            i++;
                            if (i >= _attempts)
                            {
                                throw;
                            }
                            break;

                        default:
                            // Other statuses, such as a protocol error, may carry the server's
                            // reply: a 200 or 300 reply is returned as success, any other code is
                            // stored as ResponseStatus before the rethrow, and with no reply the
                            // exception is rethrown as is.
                            response = webException.Response as HttpWebResponse;
                            if (response != null)
                            {
                                if (response.StatusCode == HttpStatusCode.OK ||
                                    response.StatusCode == HttpStatusCode.MultipleChoices)
                                {
                                    return response;
                                }
                                else
                                {
                                    ex.Data["ResponseStatus"] = response.StatusCode;
                                    throw;
                                }
                            }
                            throw;
                    }
                    continue;
                }
            }

            return response;

        }

		/// <summary>
		/// When ProxyingWebRequest.Create yields no HttpWebRequest, null is returned with nothing
		/// set.
		/// </summary>
		private static HttpWebRequest CreateRequest(string url, string token, HttpRequestParameters options, object requestData, CookieContainer cookieContainer)
		{
			var req = ProxyingWebRequest.Create(url);
			var utf8Encoding = new UTF8Encoding(false);
			if (req != null)
			{
				req.Timeout = _timeout;
				req.Method = !string.IsNullOrEmpty(options.Method) ? options.Method : HttpRequestParameters.POST;
				req.Accept = !string.IsNullOrEmpty(options.Accept) ? options.Accept : HttpRequestParameters.ACCEPT_ALL;

				if (!string.IsNullOrEmpty(options.ContentType))
				{
					req.ContentType = options.ContentType;
				}
				// Redirects are not followed automatically.
				req.AllowAutoRedirect = false;

				req.Headers.Add("Accept-Language", RequestLanguages.GetUserLanguages());

				// The header value is the scheme name, a space and the token, and the header is
				// left out for a null or empty token.
				if (!string.IsNullOrEmpty(token))
				{
					req.Headers.Add(AUTHORIZATION, string.Format("{0} {1}", OBNEZO, token));
				}

                if (options.ExtraHeaders != null)
                {
                    foreach (var extraHeader in options.ExtraHeaders)
                    {
                        req.Headers.Add(extraHeader.Key, extraHeader.Value);
                    }
                }

				// Every header is set before GetRequestStream is called, because headers on an
				// HttpWebRequest cannot be changed once its body stream is opened.
				if (requestData != null)
				{
					using (var stream = req.GetRequestStream())
					{
						// Only a string with a text/plain content type is sent as raw UTF-8;
						// anything else, strings included, is XML-serialized first.
						var requestBytes = requestData is string && options.ContentType != null && options.ContentType.Contains("text/plain")
							? utf8Encoding.GetBytes((string)requestData)
							: utf8Encoding.GetBytes(Serialization.SerializeToXml(requestData));

						stream.Write(requestBytes, 0, requestBytes.Length);
					}
				}
                else if (req.Method == HttpRequestParameters.POST)
                {
                    // A POST without a body declares a zero length explicitly.
                    req.ContentLength = 0;
                }

				if (cookieContainer != null)
				{
					req.CookieContainer = cookieContainer;
				}
			}
			return req;
		}
	}
}
