using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Xml.Linq;
using Xunit;
using Xunit.Abstractions;

namespace WebProxy.Tests
{
    public class EndToEndTests : IClassFixture<Deployment>
    {
        private static readonly XNamespace Forms = "http://obrotro.com/authentication/response/1";
        private readonly Deployment deployment;
        private readonly ITestOutputHelper output;

        public EndToEndTests(Deployment deployment, ITestOutputHelper output)
        {
            this.deployment = deployment;
            this.output = output;
        }

        [Fact]
        public void Explore()
        {
            using (var browser = deployment.Proxy.OpenBrowser())
            {
                var first = browser.Send(HttpMethod.Post, "Resources/List");
                output.WriteLine(first.StatusCode + " " + string.Join(";", first.Headers.Select(h => h.Key + "=" + string.Join(",", h.Value))) + " " + string.Join(";", first.Content.Headers.Select(h => h.Key + "=" + string.Join(",", h.Value))));
                var form = browser.Send(HttpMethod.Post, "Authentication/Login");
                output.WriteLine(form.StatusCode + " " + form.Content.ReadAsStringAsync().Result);
                output.WriteLine(deployment.Proxy.Log);
                foreach (var f in System.IO.Directory.GetFiles(System.IO.Path.Combine(deployment.Store.Folder, "App_Data"))) output.WriteLine(f + "\n" + System.IO.File.ReadAllText(f));
                output.WriteLine(System.IO.File.ReadAllText(deployment.Store.Folder + ".run/fastcgi.log"));
            }
        }
    }
}
