/*
 * Checks that ExplicitAuthenticator stops after a single login attempt when the authentication
 * service answers with an error-bad-request status. The service is an HttpListener on a free
 * loopback port, served from a background thread that counts requests.
 */
using System;
using System.Net;
using System.Text;
using System.Threading;
using Obrotro.DeliveryServicesClients.Authentication.Explicit;
using WebApplication.Tests;
using Xunit;

namespace WebProxy.Tests
{
    /// <summary>
    /// The proxy's authenticators against a stand-in authentication service on a free loopback port.
    /// </summary>
    public class AuthenticatorTests
    {
        [Fact]
        public void ALoginAnsweredWithBadRequestFailsWithoutLoggingInAgain()
        {
            string url = "http://127.0.0.1:" + WebServer.FreePort() + "/";
            int requests = 0;
            using (var service = new HttpListener())
            {
                service.Prefixes.Add(url);
                service.Start();
                // Bad request for the first few requests, then a server error.
                new Thread(() =>
                {
                    while (service.IsListening)
                    {
                        HttpListenerContext context;
                        // Stopping the listener when it is disposed makes a blocked GetContext
                        // throw, which ends the thread.
                        try { context = service.GetContext(); } catch (Exception) { return; }
                        byte[] body = Encoding.UTF8.GetBytes("<AuthenticateResponse xmlns=\"" + FormsElements.FormsProtocolXmlNamespaceV1 + "\"><Status>error-bad-request</Status><Result>fail</Result></AuthenticateResponse>");
                        // Interlocked.Increment keeps the count correct across the listener thread
                        // and the test. The first three requests get status 200 with the error
                        // body, and any later request gets 500.
                        context.Response.StatusCode = Interlocked.Increment(ref requests) <= 3 ? 200 : 500;
                        context.Response.ContentType = FormsElements.FormsProtocolContentType;
                        context.Response.OutputStream.Write(body, 0, body.Length);
                        context.Response.Close();
                    }
                }) { IsBackground = true }.Start();
                var authenticator = new ExplicitAuthenticator();
                authenticator.Initialise("ExplicitForms", url + "logon", "store", url + "token", TimeSpan.FromMinutes(5), null);

                // The logon and token urls both point at the same listener, so every request the
                // authenticator makes is counted.
                LoginRet result = authenticator.Authenticate(ActionType.Login, null);

                Assert.Equal(ExplicitState.Failed, result.State);
                // Exactly one request reached the service, so the bad-request answer ended the
                // login without a second attempt.
                Assert.Equal(1, requests);
            }
        }
    }
}
