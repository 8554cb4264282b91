// Stand-in for a farm's XML service (stubs/FarmXmlService): an HTTP server on 127.0.0.1 that takes
// the XML requests POSTed to any path and answers them with FarmRequests.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Linq;

namespace FarmXmlService
{
    public sealed class FarmServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly Thread thread;

        public FarmServer(int port, FarmData farm)
        {
            Port = port;
            Requests = new FarmRequests(farm);
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            thread = new Thread(Serve) { IsBackground = true, Name = "FarmXmlService:" + port };
            thread.Start();
        }

        public int Port { get; private set; }

        public FarmRequests Requests { get; private set; }

        /// <summary>
        /// How many requests were answered.
        /// </summary>
        public int RequestCount;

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
                    Console.Error.WriteLine("FarmXmlService: " + e.Message);
                    context.Response.StatusCode = 500;
                    context.Response.Close();
                }
            }
        }

        private void Answer(HttpListenerContext context)
        {
            XDocument request;
            var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
            using (XmlReader reader = XmlReader.Create(context.Request.InputStream, settings))
            {
                request = XDocument.Load(reader);
            }
            XDocument response = Requests.Answer(request);
            Interlocked.Increment(ref RequestCount);

            byte[] body = Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n" + response.ToString(SaveOptions.DisableFormatting));
            context.Response.ContentType = "text/xml";
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
