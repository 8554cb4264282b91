using System;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Web;
using System.Web.Hosting;
using System.Web.Mvc;
using System.Web.Routing;
using Obrotro.DeliveryServices.Authentication.Certificate.Controllers;
using Xunit;

namespace AuthProtocols.Tests
{
    /// <summary>
    /// The certificate protocol's cap of the token lifetime at the client certificate's expiry.
    /// </summary>
    public class CertificateLifetimeTests
    {
        [Fact]
        public void ALifetimeBeyondTheCertificateIsCappedOnAServerOutsideUtc()
        {
            var zone = Environment.GetEnvironmentVariable("TZ");
            Environment.SetEnvironmentVariable("TZ", "Asia/Tokyo");
            TimeZoneInfo.ClearCachedData();
            try
            {
                var controller = (CertificateAuthenticationController)FormatterServices.GetUninitializedObject(typeof(CertificateAuthenticationController));
                controller.ControllerContext = new ControllerContext(new Context(DateTime.Now.AddHours(1)), new RouteData(), controller);

                var lifetime = typeof(CertificateAuthenticationController).GetMethod("GetRequestedLifetime", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(controller, new object[] { TimeSpan.FromHours(2) });

                Assert.True(TimeSpan.Parse((string)lifetime) <= TimeSpan.FromHours(1));
            }
            finally
            {
                Environment.SetEnvironmentVariable("TZ", zone);
                TimeZoneInfo.ClearCachedData();
            }
        }

        /// <summary>
        /// A request with a present, valid client certificate that expires at the given local time.
        /// </summary>
        private sealed class Context : HttpContextBase
        {
            private readonly Request request;

            public Context(DateTime validUntil)
            {
                request = new Request(validUntil);
            }

            public override HttpRequestBase Request
            {
                get { return request; }
            }
        }

        private sealed class Request : HttpRequestBase
        {
            private readonly HttpClientCertificate certificate;

            public Request(DateTime validUntil)
            {
                certificate = (HttpClientCertificate)Activator.CreateInstance(typeof(HttpClientCertificate), BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { new Worker(validUntil) }, null);
            }

            public override HttpClientCertificate ClientCertificate
            {
                get { return certificate; }
            }
        }

        private sealed class Worker : SimpleWorkerRequest
        {
            private readonly DateTime validUntil;

            public Worker(DateTime validUntil) : base("/", Path.GetTempPath(), "", "", TextWriter.Null)
            {
                this.validUntil = validUntil;
            }

            public override string GetServerVariable(string name)
            {
                return name == "CERT_FLAGS" ? "1" : base.GetServerVariable(name);
            }

            public override DateTime GetClientCertificateValidUntil()
            {
                return validUntil;
            }
        }
    }
}
