/*
 * Parses and validates HTTP, HTTPS or SSL addresses into transport, host, port and path, and
 * formats them back. The string constructor splits the text in ParseURL and then runs
 * checkAttributes. The part-wise constructors assign the fields and run the same checks, so both
 * paths share one set of rules and defaults. Invalid input surfaces as MalformedURLException.
 */
using System;
using com.obrotro.wing.util;
using Obrotro.DeliveryServices.WingImpl.Adaptors;

namespace com.obrotro.wing.core.xmlclient.util
{
    public class URL
    {
        private static readonly String TRANSPORT_HOST_SEPARATOR = "://";

        public String Transport { get; private set; }

        public String Host { get; private set; }

        public int Port { get; private set; }

        /// <summary>
        /// Null reads back as an empty string, so the checks and ToString never see null, even when
        /// a caller passes a null path.
        /// </summary>
        private string _path;
        public String Path
        {
            get { return _path ?? ""; }
            private set { _path = value; }
        }

        private void ParseURL(String urlToParse)
        {
            String urlCopy = urlToParse;
            int separatorIndex = urlCopy.IndexOf(TRANSPORT_HOST_SEPARATOR);
            // Index 0 means an empty transport such as "://h", which is rejected along with a
            // missing separator.
            if (separatorIndex <= 0) {
                throw new MalformedURLException(urlCopy);
            }
            Transport = urlCopy.Substring(0, separatorIndex);
            urlCopy = urlCopy.Substring(separatorIndex + TRANSPORT_HOST_SEPARATOR.Length);
            Path = "";
            int pathIndex = urlCopy.IndexOf("/");
            if (pathIndex != -1) {
                Path = urlCopy.Substring(pathIndex);
                urlCopy = urlCopy.Substring(0, pathIndex);
            }
            int portIndex = urlCopy.IndexOf(":");
            if (portIndex != -1) {
                Port = ParsePort(urlCopy.Substring(portIndex + 1), urlToParse);
                urlCopy = urlCopy.Substring(0, portIndex);
            }
            Host = urlCopy;
        }

        private static int ParsePort(String portString, String url)
        {
            ushort port;
            bool parsedPort = ushort.TryParse(portString, out port);
            if (!parsedPort)
            {
                WingTraceHelper.NetworkTracer.WriteError("URL: invalid port value={0}", portString);
                throw new MalformedURLException(url);
            }
            return port;
        }

        public URL(String url)
        {
            if (String.IsNullOrEmpty(url)) {
                throw new MalformedURLException(url);
            }
            this.ParseURL(url);
            // Failures are rewrapped so the message carries the whole input URL, while the
            // specific reason is only traced.
            try {
                checkAttributes();
            }
            catch (MalformedURLException e)
            {
                WingTraceHelper.NetworkTracer.WriteError("URL: exception={0}", e);
                throw new MalformedURLException(url);
            }
        }

        public URL(String transport, String host) : this(transport, host, 0, "") {
        }

        public URL(String transport, String host, String path) : this(transport, host, 0, path) {
        }

        public URL(String transport, String host, int port) : this(transport, host, port, "") {
        }

        public URL(String transport, String host, int port, String path)
        {
            this.Transport = transport;              // Default HTTP:80 HTTPS:443
            this.Host = host;
            this.Port = port;               // 0 means default
            this.Path = path;               // Default: Empty
            checkAttributes();
        }

        private void checkAttributes()
        {
            if (Port < 0) {
                throw new MalformedURLException("invalid port: " + Port);
            }
            if (Transport == null) {
                throw new MalformedURLException("bad protocol");
            }
            if (!Strings.EqualsIgnoreCase(Transport, "HTTP") && !Strings.EqualsIgnoreCase(Transport, "HTTPS") && !Strings.EqualsIgnoreCase(Transport, "SSL")) {
                throw new MalformedURLException("bad protocol");
            }
            // Only HTTP defaults to 80; HTTPS and SSL both default to 443, matched
            // case-insensitively.
            if (Port == 0) {
                Port = Strings.EqualsIgnoreCase(Transport, "HTTP") ? 80 : 443;
            }
            if (String.IsNullOrEmpty(Host) || (Host.IndexOf("/") != -1) || (Host.IndexOf(":") != -1)) {
                throw new MalformedURLException("bad host");
            }
            // Stores the path without its leading slash, so "/a/b" becomes "a/b" and "/" becomes
            // empty; ToString adds the slash back.
            if (Path.StartsWith("/"))
            {
                Path = Path.Length > 1 ? Path.Substring(1) : "";
            }
        }

        public override String ToString()
        {
            return(Transport + TRANSPORT_HOST_SEPARATOR + Host + ":" + Port + "/" + Path);
        }
    }
}
