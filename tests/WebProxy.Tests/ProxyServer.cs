using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;

namespace WebProxy.Tests
{
    /// <summary>
    /// The web proxy (295's web folder) with its discovery url pointed at the given store, and a
    /// client that calls it as the browser's page does: with the session cookies, the "behind
    /// https" header and the CSRF token.
    /// </summary>
    internal sealed class ProxyServer : IDisposable
    {
        private readonly Site site;
        private readonly CookieContainer cookies = new CookieContainer();
        private readonly HttpClient client;

        public ProxyServer(string discoveryUrl)
        {
            site = new Site("295", Site.FreePort(), new Dictionary<string, string> { { "http://127.0.0.1:8081/discovery", discoveryUrl } });
            client = new HttpClient(new HttpClientHandler { CookieContainer = cookies, AllowAutoRedirect = false }) { Timeout = TimeSpan.FromSeconds(60) };
        }

        public string Log { get { return File.ReadAllText(Path.Combine(site.Folder, "App_Data", "WebProxy.log")); } }

        /// <summary>
        /// The headers given replace the page's own ("behind https" marker, CSRF token).
        /// </summary>
        public HttpResponseMessage Send(HttpMethod method, string path, HttpContent content = null, IDictionary<string, string> headers = null)
        {
            var request = new HttpRequestMessage(method, site.BaseUrl + "/" + path) { Content = content };
            if (headers == null)
            {
                headers = new Dictionary<string, string> { { "X-Obrotro-IsUsingHTTPS", "Yes" } };
                var csrf = cookies.GetCookies(new Uri(site.BaseUrl))["CsrfToken"];
                if (csrf != null)
                {
                    headers["Csrf-Token"] = WebUtility.UrlDecode(csrf.Value);
                }
            }
            foreach (var header in headers)
            {
                request.Headers.Add(header.Key, header.Value);
            }
            return client.SendAsync(request).Result;
        }

        public void Dispose()
        {
            client.Dispose();
            site.Dispose();
        }
    }
}
