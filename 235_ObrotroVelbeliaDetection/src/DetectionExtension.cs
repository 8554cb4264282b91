/*
 * Runs the detection searches when the engine signals for them. On "config_ready" it has the
 * factory build searches from the configuration into the shared registry, runs every one, then
 * broadcasts "detection_ready". "refresh_detection" reruns every registered search, and
 * "auto_refresh_detection" reruns only those flagged AutoRefresh, then broadcasts
 * "auto_detection_ready". Initialize must run before any of these events, because it creates the
 * factory.
 */
using System.Collections.Generic;
using System.Xml.XPath;
using Obrotro.Velbelia.Common;

namespace Obrotro.Velbelia.Detection
{
    [ExtensionInfo(ExtensionType.Detection)]
    public class DetectionExtension : VelbeliaExtension, IConfigValidator
    {
        // Needed for xmlns to be used in the configuration file to properly locate VELBELIA child elements
        public const string VelbeliaNamespace = "http://www.obrotro.com/velbelia/velbelia-1.0";

        private SearchFactory _factory;
        private SearchRegistry _registry;

        public DetectionExtension() : base()
        {
            // Created here and handed to the factory in Initialize, so the searches the factory
            // adds are the same ones the run methods enumerate.
            _registry = new SearchRegistry();
        }

        public override void Initialize()
        {
            // Built in Initialize rather than the constructor because the factory reads
            // Engine.Configuration straight away.
            _factory = new SearchFactory(Engine, _registry);
        }

        public override void HandleEvent(string eventName, Dictionary<string, object> eventArgs)
        {
            switch (eventName)
            {
                case "config_ready":
                    CreateSearches();
                    // Searches must exist before they run. A refresh that arrives before
                    // "config_ready" finds an empty registry and only broadcasts.
                    RunAllSearches();
                    break;

                case "refresh_detection":
                    RunAllSearches();
                    break;

                case "auto_refresh_detection":
                    RunAllAutoRefreshSearches();
                    break;
            }
        }

        private void CreateSearches()
        {
            _factory.CreateAllSearches();
        }

        private void RunAllSearches()
        {
            // The predicate accepts every registered search.
            foreach (ISearch search in _registry.GetSearchWhere((o) => { return true; }))
            {
                search.Execute();
            }

            // Sent after the loop, so listeners see the result properties of every search already
            // written.
            Engine.BroadcastEvent("detection_ready", null);
        }

        private void RunAllAutoRefreshSearches()
        {
            foreach (ISearch search in _registry.GetSearchWhere((o) => { return o.AutoRefresh; }))
            {
                search.Execute();
            }

            Engine.BroadcastEvent("auto_detection_ready", null);
        }

        public void ValidateConfigXml()
        {
        }
    }
}
