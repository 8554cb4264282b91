/*
 * Checks that a token request survives being written to a stream and read back, and that Read
 * refuses XML that is incomplete, holds a bad value or is another kind of message. The theory
 * expects every refusal to come out of RequestToken.Read as a RequestTokenException.
 */
using System.IO;
using System.Text;
using Obrotro.DeliveryServices.Security.Messages;
using Obrotro.DeliveryServices.Security.Messages.Exceptions;
using Xunit;

namespace Security.Tests
{
    /// <summary>
    /// The token request as a client writes it and the authentication service reads it.
    /// </summary>
    public class MessagesTests
    {
        [Fact]
        public void RequestTokenWrittenByAClientIsReadBack()
        {
            var stream = new MemoryStream();
            // RequestTokenTemplate is set to an empty string and is not checked after reading.
            new RequestToken { ServiceId = "store", ServiceUrl = "https://localhost:8443/Obrotro/Store/", RequestedLifetime = "01:00:00", RequestTokenTemplate = string.Empty }.Write(stream);
            // Writing leaves the stream positioned at its end, so it must be rewound or Read would
            // start with nothing left to read.
            stream.Position = 0;

            var read = RequestToken.Read(stream);
            Assert.Equal("store", read.ServiceId);
            Assert.Equal("https://localhost:8443/Obrotro/Store/", read.ServiceUrl);
            Assert.Equal("01:00:00", read.RequestedLifetime);
        }

        [Theory]
        [InlineData("<requesttoken xmlns=\"http://obrotro.com/delivery-services/1-0/auth/requesttoken\"><for-service>store</for-service><request-token-template /></requesttoken>")]
        [InlineData("<requesttoken xmlns=\"http://obrotro.com/delivery-services/1-0/auth/requesttoken\"><for-service>store</for-service><for-service-url>https://localhost/</for-service-url><reqlifetime>soon</reqlifetime><request-token-template /></requesttoken>")]
        [InlineData("<destroytoken xmlns=\"http://obrotro.com/delivery-services/1-0/auth/destroytoken\"><token>x</token></destroytoken>")]
        public void MalformedRequestTokenIsRefused(string xml)
        {
            // The three inputs are a request with no service URL or lifetime, a request whose
            // lifetime is "soon" instead of a value in the 01:00:00 form, and a destroytoken root
            // in another namespace.
            Assert.Throws<RequestTokenException>(() => RequestToken.Read(new MemoryStream(Encoding.UTF8.GetBytes(xml))));
        }
    }
}
