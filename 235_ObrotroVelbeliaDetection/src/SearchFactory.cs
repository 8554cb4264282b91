/*
 * Builds search objects from the engine's configuration XML and adds each one to the shared
 * registry. The namespace manager binds the prefix "x" to the Velbelia namespace, so the XPath
 * queries find the search elements whatever prefix the file itself uses. CreateAllSearches runs
 * four queries in a fixed order: file, registry, MSI, then feature. Registry order therefore
 * follows that grouping rather than document order. Each matched node is dispatched on its local
 * name.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using System.Xml.XPath;
using Obrotro.Velbelia.Common;

namespace Obrotro.Velbelia.Detection
{
    class SearchFactory
    {
        /// <summary>
        /// The prefix exists only inside these XPath queries and does not need to match any prefix
        /// in the configuration file.
        /// </summary>
        private const string _nsPrefix = "x";

        private XmlNamespaceManager _nsMgr;
        private IVelbeliaEngine _engine;
        private SearchRegistry _registry;
        private Dictionary<string, Type> _factoryMap = new Dictionary<string, Type>();

        public SearchFactory(IVelbeliaEngine engine, SearchRegistry registry)
        {
            _engine = engine;
            _registry = registry;
            // Uses the configuration's NameTable, so Configuration must already be loaded when the
            // factory is built.
            _nsMgr = CreateNamespaceManager(_engine.Configuration);
        }

        private XmlNamespaceManager CreateNamespaceManager(XmlDocument configuration)
        {
            XmlNamespaceManager nsMgr = new XmlNamespaceManager(configuration.NameTable);
            nsMgr.AddNamespace(_nsPrefix, DetectionExtension.VelbeliaNamespace);
            return nsMgr;
        }

        public ISearch CreateSearch(XPathNavigator node)
        {
            // Only the four element names below produce a search; any other name leaves this null.
            ISearch s = null;

            // node.LocalName excludes any prefix, so a prefixed element still matches its case.
            switch (node.LocalName)
            {
                case "FileSearch":
                    s = new FileSearch(_engine, node);
                    break;

                case "MsiSearch":
                    // Each search gets its own provider or registry wrapper instance.
                    s = new MsiSearch(_engine, node, new MsiProvider());
                    break;

                case "RegistrySearch":
                    s = new RegistrySearch(_engine, node, new DetectionRegistry());
                    break;

                // The element name differs from the class it creates.
                case "WindowsFeatureSearch":
                    s = new FeatureSearch(_engine, node);
                    break;

                default:
                    s = null;
                    break;
            }

            // Registering here is what lets DetectionExtension find and run the search later.
            _registry.Add(s);

            return s;
        }

        public void CreateAllSearches() // public for unit tests
        {
            // The navigator covers the whole document, and each "//" query matches elements at any
            // depth.
            XPathNavigator root = _engine.Configuration.CreateNavigator();
            CreateFileSearches(root);
            CreateRegistrySearches(root);
            CreateMsiSearches(root);
            CreateFeatureSearches(root);
        }

        private void CreateFileSearches(XPathNavigator root)
        {
            string xpath = string.Format(CultureInfo.InvariantCulture, "//{0}:FileSearch", _nsPrefix);
            CreateSearches(root, xpath);
        }

        private void CreateRegistrySearches(XPathNavigator root)
        {
            string xpath = string.Format(CultureInfo.InvariantCulture, "//{0}:RegistrySearch", _nsPrefix);
            CreateSearches(root, xpath);
        }

        private void CreateMsiSearches(XPathNavigator root)
        {
            string xpath = string.Format(CultureInfo.InvariantCulture, "//{0}:MsiSearch", _nsPrefix);
            CreateSearches(root, xpath);
        }

        private void CreateFeatureSearches(XPathNavigator root)
        {
            string xpath = string.Format(CultureInfo.InvariantCulture, "//{0}:WindowsFeatureSearch", _nsPrefix);
            CreateSearches(root, xpath);
        }

        private void CreateSearches(XPathNavigator root, string xpath)
        {
            // The namespace manager must be passed, or the "x" prefix in the query is undefined
            // and Select throws an XPathException.
            foreach (XPathNavigator node in root.Select(xpath, _nsMgr))
            {
                // ignore the return value.  We don't need it.
                CreateSearch(node);
            }
        }
    }
}
