/*
 * Stores detection searches by Id and implements a search that checks whether server features are
 * installed. A FeatureSearch reads its Id, feature list, AutoRefresh flag and result property name
 * from an XML element. It reads the typed attribute through an extension that puts the navigator
 * back where it was. Execute asks a lazily obtained server manager about the listed features. It
 * records the outcome in IsPresent and, when a result property is named, in the engine's property
 * store. The remaining interfaces declare registry, MSI and search contracts.
 */
using System;
using System.Collections.Generic;
using System.Xml.XPath;
using Obrotro.Velbelia.Common;
using Obrotro.Velbelia.PowerShell;
using Microsoft.Win32;
using System.Xml.Schema;
using System.Collections;
using Version = System.Version;

namespace Obrotro.Velbelia.Detection
{
    public class SearchRegistry
    {
        /// <summary>
        /// Keyed by ISearch.Id; ids are compared case-sensitively by the default string comparer.
        /// </summary>
        private readonly Dictionary<string, ISearch> _allSearches = new Dictionary<string, ISearch>();

        public void Add(ISearch search)
        {
            // The indexer lets a later search with the same Id replace the earlier one instead of
            // throwing.
            _allSearches[search.Id] = search;
        }

        public ISearch GetSearch(string id)
        {
            ISearch search;
            // A missing id leaves search at its default, so callers get null rather than an
            // exception.
            _allSearches.TryGetValue(id, out search);
            return search;
        }

        /// <summary>
        /// Filtering is lazy and yields one search at a time, so calling Add while the result is
        /// being enumerated makes the dictionary enumerator throw.
        /// </summary>
        public IEnumerable<ISearch> GetSearchWhere(Predicate<ISearch> matches)
        {
            foreach (var search in _allSearches.Values)
            {
                if(matches(search))
                    yield return search;
            }
        }
    }

    public class FeatureSearch : ISearch
    {
        private IVelbeliaServerManager _serverManager;

        private readonly IVelbeliaEngine _engine;
        public FeatureSearch(IVelbeliaEngine engine, XPathNavigator node)
        {
            _engine = engine;
            // Reading works on a clone, so the caller's navigator is not moved by MoveToChild.
            var n = node.Clone();
            Id = n.GetAttribute("Id", string.Empty);
            FeatureList = n.GetAttribute("FeatureName", string.Empty);
            // A missing AutoRefresh attribute yields default(bool), which is false.
            AutoRefresh = n.GetAttribute<bool>("AutoRefresh", string.Empty);
            if (n.MoveToChild("ResultProperty", "http://www.obrotro.com/velbelia/velbelia-1.0"))
                ResultProperty = n.Value;
        }

        public string FeatureList { get; private set; }

        private IVelbeliaServerManager ServerManager
        {
            get
            {
                if (_serverManager == null)
                {
                    // Reuses a manager already registered with the ServiceLocator. Otherwise it
                    // creates one and registers it, so later searches share the same instance.
                    if ((_serverManager = ServiceLocator.GetService<IVelbeliaServerManager>()) == null)
                    {
                        _serverManager = new VelbeliaServerManager(new VelbeliaPowerShell());
                        ServiceLocator.RegisterService<IVelbeliaServerManager>(_serverManager);
                    }
                }
                return _serverManager;
            }
            set { _serverManager = value; }
        }

        public string Id { get; private set; }
        public bool IsPresent { get; private set; }
        public bool AutoRefresh { get; private set; }
        public string ResultProperty { get; private set; }
        public void Execute()
        {
            if (string.IsNullOrEmpty(FeatureList))
            {
                Found(false);
                return;
            }
            // Commas and spaces both separate names, and empty entries are dropped. For example,
            // "A, B" gives ["A", "B"].
            var featureList = FeatureList.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
            var featureInstalled = ServerManager.FeatureIsInstalled(featureList);
            Found(featureInstalled);
        }

        private void Found(bool wasFound)
        {
            // Writes "1" or "0" only when a result property name was read from the XML.
            if (!string.IsNullOrEmpty(ResultProperty))
                _engine.PropertyStore[ResultProperty] = wasFound ? "1" : "0";

            IsPresent = wasFound;
        }

    }

    public static class XPathNavigatorExtensions
    {
        public static T GetAttribute<T>(this XPathNavigator navigator, string attributeName, string nmSpace)
        {
            return GetAttribute(navigator, attributeName, nmSpace, default(T));
        }

        public static T GetAttribute<T>(this XPathNavigator navigator, string attributeName
                                        , string nmSpace, T defaultValue)
        {
            var val = defaultValue;
            // MoveToAttribute leaves the navigator in place when the attribute is absent, so
            // defaultValue is returned.
            if (navigator.MoveToAttribute(attributeName, nmSpace))
            {
                // ValueAs converts the attribute's text to T, and a value that cannot be converted
                // throws.
                val = (T)navigator.ValueAs(typeof(T));
                // Returns from the attribute to its element so the caller's position is unchanged.
                navigator.MoveToParent();
            }
            return val;
        }
    }

    public interface IDetectionRegistry
    {
        void Close();
        IDetectionRegistry GetNewDetectionRegistry();
        string[] GetSubKeyNames();
        object GetValue(string name, object defaultValue);
        object GetValue(string name);
        RegistryHive Hive { get; set; }
        IDetectionRegistry OpenRemoteBaseKey(RegistryHive hive);
        IDetectionRegistry OpenRemoteBaseKey(RegistryHive hive, string machineName);
        IDetectionRegistry OpenSubKey(string path);
    }

    public interface IMsiProvider
    {
        IEnumerable<string> GetRelatedProducts(string upgradeCode);
        string GetVersion(string productCode);
        bool IsProductInstalled(string productCode);
    }

    public interface ISearch
    {
        string Id { get; }
        bool IsPresent { get; }
        bool AutoRefresh { get; }
        string ResultProperty { get; }
        void Execute();
    }
}
