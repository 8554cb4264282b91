using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using Pna.Tests;

namespace WebProxy.Tests
{
    /// <summary>
    /// The web proxy (295's web folder, laid out as the README says) with its discovery url
    /// pointed at the given store.
    /// </summary>
    internal sealed class ProxyServer : IDisposable
    {
        private readonly Site site;

        public ProxyServer(string discoveryUrl)
        {
            site = new Site(new[] { "295" }, new[] { "295", "216", "220" }, null, (config, url) => config.Replace("http://127.0.0.1:8081/discovery", discoveryUrl));
        }

        public string BaseUrl { get { return site.Server.BaseUrl; } }

        public string Log { get { return File.ReadAllText(Path.Combine(site.Server.Site, "App_Data", "WebProxy.log")); } }

        /// <summary>
        /// A new browser session on the proxy.
        /// </summary>
        public Browser OpenBrowser()
        {
            return new Browser(site.Server.BaseUrl);
        }

        public void Dispose()
        {
            site.Dispose();
        }
    }

    /// <summary>
    /// Calls the proxy as the browser's page does: with the session cookies, the "behind https"
    /// header and the CSRF token.
    /// </summary>
    internal sealed class Browser : IDisposable
    {
        private readonly string baseUrl;
        private readonly CookieContainer cookies = new CookieContainer();
        private readonly HttpClient client;

        public Browser(string baseUrl)
        {
            this.baseUrl = baseUrl;
            client = new HttpClient(new HttpClientHandler { CookieContainer = cookies, AllowAutoRedirect = false }) { Timeout = TimeSpan.FromSeconds(60) };
        }

        /// <summary>
        /// The headers given replace the page's own.
        /// </summary>
        public HttpResponseMessage Send(HttpMethod method, string path, HttpContent content = null, IDictionary<string, string> headers = null)
        {
            var request = new HttpRequestMessage(method, baseUrl + "/" + path) { Content = content };
            if (headers == null)
            {
                headers = new Dictionary<string, string> { { "X-Obrotro-IsUsingHTTPS", "Yes" } };
                var csrf = cookies.GetCookies(new Uri(baseUrl))["CsrfToken"];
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

        public string Post(string path, HttpContent content = null)
        {
            var response = Send(HttpMethod.Post, path, content);
            string body = response.Content.ReadAsStringAsync().Result;
            if (response.StatusCode != HttpStatusCode.OK)
            {
                throw new InvalidOperationException(path + ": " + response.StatusCode + " " + body);
            }
            return body;
        }

        public void Dispose()
        {
            client.Dispose();
        }
    }
}
