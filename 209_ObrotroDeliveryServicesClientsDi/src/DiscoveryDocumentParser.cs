/*
 * Reads a discovery XML string, picks out the auth and store endpoint texts, and copies the
 * services subtree into its own standalone XmlDocument.
 */
using System.Xml;

namespace Obrotro.DeliveryServicesClients.Discovery
{
    public class DiscoveryDocumentParser
    {
        private const string ServiceRecordNamespace = "http://www.obrotro.com/ServiceRecord";

        public static DiscoveryDocument Parse(string dDocString)
        {
            var parsedDDoc = new XmlDocument();
            // Without a resolver, LoadXml does not fetch external DTDs or entities referenced by
            // the input.
            parsedDDoc.XmlResolver = null;
            parsedDDoc.LoadXml(dDocString);

            var namespaceManager = new XmlNamespaceManager(parsedDDoc.NameTable);
            // Every XPath below uses the sr prefix, so elements outside this namespace never
            // match.
            namespaceManager.AddNamespace("sr", ServiceRecordNamespace);

            string authEndpoint = null;
            var authNode = parsedDDoc.SelectSingleNode("/sr:Discovery/sr:AuthEnd-point", namespaceManager);
            if (authNode != null)
            {
                authEndpoint = authNode.InnerText;
            }

            string storeEndpoint = null;
            var endpointNode = parsedDDoc.SelectSingleNode("/sr:Discovery/sr:End-point", namespaceManager);
            if (endpointNode != null)
            {
                storeEndpoint = endpointNode.InnerText;
            }

            XmlDocument serviceRecord = null;
            var serviceRecordNode = parsedDDoc.SelectSingleNode("/sr:Discovery/sr:Services", namespaceManager);
            // A missing services element leaves ServiceRecord null rather than an empty document.
            if (serviceRecordNode != null)
            {
                serviceRecord = new XmlDocument();

                XmlDeclaration xmldecl = null;
                if (parsedDDoc.FirstChild.NodeType == XmlNodeType.XmlDeclaration)
                    xmldecl = parsedDDoc.FirstChild as XmlDeclaration;

                if (xmldecl != null)
                {
                    var xmldecl2 = serviceRecord.CreateXmlDeclaration(xmldecl.Version, xmldecl.Encoding, xmldecl.Standalone);
                    // DocumentElement is still null here, so InsertBefore appends the declaration
                    // as the first child, ahead of the root imported next.
                    serviceRecord.InsertBefore(xmldecl2, serviceRecord.DocumentElement);
                }

                // A deep ImportNode copies the whole subtree into the new document, where it
                // becomes the root element.
                serviceRecord.AppendChild(serviceRecord.ImportNode(serviceRecordNode, true));
            }

            return new DiscoveryDocument { AuthEndpoints = authEndpoint, StoreEndpoints = storeEndpoint, ServiceRecord = serviceRecord };
        }
    }
}
