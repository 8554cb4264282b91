/*
 * Deployment step that writes one attribute on one element of an XML configuration file and can
 * undo that write. Execute loads the file, records the attribute's current value (null when
 * absent), sets the new value and saves; RollBack reloads the file and restores what was recorded.
 * The two share the changed flag and previousValue, so RollBack depends on Execute having run on
 * the same instance, and a rollback without a successful Execute does nothing.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Xml;
using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.DeliveryServices.Framework.Deployment.Steps
{
    /// <summary>
    /// Sets an attribute of the element that the XPath selects in a configuration file. Rollback
    /// puts back the value it had, or removes the attribute if it had none.
    /// </summary>
    public class SetConfigurationAttributeStep : DeploymentStep
    {
        /// <summary>
        /// Set only after the save succeeds, so a failed Execute leaves nothing for RollBack to
        /// undo.
        /// </summary>
        private bool changed;
        /// <summary>
        /// Null means the attribute was absent, which RollBack turns into removing it; an empty
        /// string is a real value and is restored as such.
        /// </summary>
        private string previousValue;

        public SetConfigurationAttributeStep(string configFilePath, string elementXPath, string attributeName, string value)
        {
            if (string.IsNullOrEmpty(configFilePath))
            {
                throw new System.ArgumentNullException("configFilePath");
            }
            if (string.IsNullOrEmpty(elementXPath))
            {
                throw new System.ArgumentNullException("elementXPath");
            }
            if (string.IsNullOrEmpty(attributeName))
            {
                throw new System.ArgumentNullException("attributeName");
            }
            ConfigFilePath = configFilePath;
            ElementXPath = elementXPath;
            AttributeName = attributeName;
            Value = value;
        }

        protected string ConfigFilePath { get; set; }
        protected string ElementXPath { get; set; }
        protected string AttributeName { get; set; }
        protected string Value { get; set; }

        public override void Execute(IDictionary<string, object> propertyBag)
        {
            Trace.WriteLine(string.Format("SetConfigurationAttributeStep: {0} {1}@{2}", ConfigFilePath, ElementXPath, AttributeName));
            XmlDocument document = Load();
            XmlElement element = SelectElement(document);
            previousValue = element.HasAttribute(AttributeName) ? element.GetAttribute(AttributeName) : null;
            element.SetAttribute(AttributeName, Value);
            document.SaveWithRetry(ConfigFilePath);
            changed = true;
        }

        public override void RollBack()
        {
            if (!changed)
            {
                return;
            }
            // The file is read again rather than kept from Execute, so other changes made to it
            // since stay, and only this attribute is put back.
            XmlDocument document = Load();
            XmlElement element = SelectElement(document);
            if (previousValue == null)
            {
                element.RemoveAttribute(AttributeName);
            }
            else
            {
                element.SetAttribute(AttributeName, previousValue);
            }
            document.SaveWithRetry(ConfigFilePath);
        }

        private XmlDocument Load()
        {
            // PreserveWhitespace keeps the file's layout when it is saved, so only the attribute
            // changes in the text.
            var document = new XmlDocument { PreserveWhitespace = true };
            document.Load(ConfigFilePath);
            return document;
        }

        private XmlElement SelectElement(XmlDocument document)
        {
            // An XPath that matches no node, or matches a node that is not an element (an
            // attribute, say), is an error rather than a skip.
            var element = document.SelectSingleNode(ElementXPath) as XmlElement;
            if (element == null)
            {
                throw new InvalidDataException(string.Format("{0} has no element {1}", ConfigFilePath, ElementXPath));
            }
            return element;
        }
    }
}
