/*
 * Provides an in-memory IVelbeliaEngine whose only working state is a string property store, an
 * exit code and a Configuration property. Most other members do nothing or throw
 * NotSupportedException, so code using it can only rely on PropertyStore, Configuration, ExitCode
 * and SetExitCode.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml;
using Obrotro.Velbelia.Common;

namespace Obrotro.DeliveryServices.Install.ServerSetup.Core.Mocks
{
    public class MockEngine : IVelbeliaEngine
    {
        #region Data Members
        private XmlDocument _config;
        /// <summary>
        /// Uses the default comparer, so keys match only with exact case; the constructor seeds two
        /// "Strings." entries.
        /// </summary>
        private Dictionary<string, string> _propStore = new Dictionary<string, string>();
        #endregion

        #region Constructors
        /// <summary>
        /// The parameterless form passes a new empty XmlDocument.
        /// </summary>
        public MockEngine()
            : this(new XmlDocument())
        {
        }

        public MockEngine(XmlDocument config)
        {
            _config = config;

            _propStore["Strings.YouMustAcceptTheTerms"] = "You must accept the terms of the license agreement to continue. Use the scroll bar or Page Down key to read the entire agreement.";
            _propStore["Strings.Paths.HelpChm"] = @"C:\DevTrees\HelpDocs\xenapp6-w2k8r2-install-help-chm.chm";
        }
        #endregion

        #region IVelbeliaEngine Implementation
        public void AddConfigFile(string configFile)
        {
        }

        public void AddExtension(VelbeliaExtension extension)
        {
        }

        public void BroadcastEvent(string eventName, Dictionary<string, object> eventArgs)
        {
        }

        public XmlDocument Configuration
        {
            get;
            set;
        }

        public int ExitCode
        {
            get; set;
        }

        public ReadOnlyCollection<VelbeliaExtension> ExtensionList
        {
            // Reading this, or calling FindExtensionByType or PrintExtensionUsage, throws.
            get { throw new NotSupportedException(); }
        }

        public VelbeliaExtension FindExtensionByType(ExtensionType type)
        {
            throw new NotSupportedException();
        }

        public void PrintExtensionUsage()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Defines a set of key/values the engine is passed.
        /// </summary>
        public IDictionary<string, string> PropertyStore
        {
            // Returns the live dictionary, so writes made through this property, such as
            // "ProductEdition", persist for every later reader.
            get { return _propStore; }
        }

        public void Run()
        {
        }

        public void SetExitCode(int exitCode, string reason)
        {
            // The reason is dropped; only the code is kept.
            ExitCode = exitCode;
        }

        public void Shutdown()
        {
        }

        #endregion
    }
}
