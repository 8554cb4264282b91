// Stand-in for a gateway appliance's authentication callback web service: answers the SOAP
// operations GetAccessInformation and Logout (document/literal, namespace
// http://obrotro.com/SecureAccessManager/AuthenticationService/V3.0) at <url>/AuthenticationService.
// A session of the sessions file ("session id:user name:domain[:farm name]" lines) that names the
// asked user and domain is known: status 0 and its details; any other gets status 1, "session not
// found". Logout ends the session for the rest of this run.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Security;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace GatewayCallbackService
{
    public sealed class CallbackServer : IDisposable
    {
        private const string Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        private const string Service = "http://obrotro.com/SecureAccessManager/AuthenticationService/V3.0";

        private readonly HttpListener listener = new HttpListener();
        private readonly ConcurrentDictionary<string, string[]> sessions = new ConcurrentDictionary<string, string[]>();
        private readonly Thread thread;

        public CallbackServer(int port, string sessionsFile)
        {
            foreach (var line in File.ReadAllLines(sessionsFile).Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("#")))
            {
                var fields = line.Split(':');
                sessions[fields[0]] = fields;
            }

            Url = "http://127.0.0.1:" + port + "/AuthenticationService";
            listener.Prefixes.Add(Url + "/");
            listener.Start();
            thread = new Thread(Serve) { IsBackground = true };
            thread.Start();
        }

        public string Url { get; private set; }

        public void Dispose()
        {
            listener.Close();
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }

                try
                {
                    Answer(context);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine(e);
                    context.Response.StatusCode = 500;
                    context.Response.Close();
                }
            }
        }

        private void Answer(HttpListenerContext context)
        {
            XDocument request;
            using (var reader = new StreamReader(context.Request.InputStream))
            {
                request = XDocument.Load(reader);
            }

            XNamespace service = Service;
            var operation = request.Root.Element((XNamespace)Soap + "Body").Elements().First();
            string sessionId = (string)operation.Element(service + "sessionId");
            string user = (string)operation.Element(service + "username");
            string domain = (string)operation.Element(service + "domain");

            string[] session;
            sessions.TryGetValue(sessionId ?? string.Empty, out session);
            bool known = session != null
                && string.Equals(session[1], user, StringComparison.OrdinalIgnoreCase)
                && (domain == null || string.Equals(session[2], domain, StringComparison.OrdinalIgnoreCase));

            string name = operation.Name.LocalName;
            var result = new StringBuilder();
            result.AppendFormat("<StatusCode>{0}</StatusCode><StatusString>{1}</StatusString>", known ? 0 : 1, known ? "OK" : "session not found");
            if (name == "GetAccessInformation" && known)
            {
                result.AppendFormat("<ClientAddress>{0}</ClientAddress><FarmName>{1}</FarmName>",
                    SecurityElement.Escape(context.Request.RemoteEndPoint.Address.ToString()), SecurityElement.Escape(session.Length > 3 ? session[3] : string.Empty));
            }
            else if (name == "Logout" && known)
            {
                sessions.TryRemove(sessionId, out session);
            }

            string body = string.Format(
                "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"{0}\"><soap:Body><{1}Response xmlns=\"{2}\"><{1}Result>{3}</{1}Result></{1}Response></soap:Body></soap:Envelope>",
                Soap, name, Service, result);
            var bytes = Encoding.UTF8.GetBytes(body);
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }
}
