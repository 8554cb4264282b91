using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Xml;

using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Framework.Deployment;
using System.Configuration;

namespace Obrotro.DeliveryServices.Framework.Web.Deployment.WebSteps
{
    /// <summary>
    /// Represents a configuration change step that adds a new xml element at a given location in a web.config file.
    /// </summary>
    public class AddConfigurationStep : DeploymentStep
	{
        #region Properties

        protected string ConfigFilePath { get; set; }
        protected string ElementXPath { get; set; }
        protected string XmlFragment { get; set; }

        #endregion

        #region Constructor
        
        /// <summary>
        /// All three strings must be non-empty; an empty one throws ArgumentNullException rather
        /// than ArgumentException.
        /// </summary>
        public AddConfigurationStep(string configFilePath, string elementXPath, string xmlFragment)
		{
            if (string.IsNullOrEmpty(configFilePath))
            {
                throw new ArgumentNullException("configFilePath");
            }
            if (string.IsNullOrEmpty(elementXPath))
            {
                throw new ArgumentNullException("elementXPath");
            }
            if (string.IsNullOrEmpty(xmlFragment))
            {
                throw new ArgumentNullException("xmlFragment");
            }
			
			this.ConfigFilePath = configFilePath;
			this.ElementXPath = elementXPath;
			this.XmlFragment = xmlFragment;
		}

		#endregion

        #region Methods to Install

        /// <summary>
        /// Change xml elements in a web.config file.
        /// </summary>
        /// <param name="propertyBag">A list of properties storing data for deployment steps.</param>
        public override void Execute(IDictionary<string, object> propertyBag)
        {
			Trace.WriteLine("AddConfigurationStep:Execute starts");
			
		    //ConfigXmlDocument preserves the formatting of the web.config file while saving the file
            if (!File.Exists(ConfigFilePath))
            {
                throw new System.IO.FileNotFoundException(ConfigFilePath, ConfigFilePath);
            }

            ConfigXmlDocument configXmlDoc = new ConfigXmlDocument();
            // A null resolver stops the document from loading any external DTD or entity while it
            // is parsed.
            configXmlDoc.XmlResolver = null;
            configXmlDoc.Load(ConfigFilePath);

            // Validations
            if (!configXmlDoc.HasChildNodes)
            {
                throw new Exception(String.Format("Empty document at: {0}", ConfigFilePath));
            }

            // Only the first matching node gets the fragment.
            XmlNode element = configXmlDoc.SelectSingleNode(ElementXPath);
            if (element == null)
            {
                throw new Exception(String.Format("No element found at: {0} in {1}", ElementXPath, ConfigFilePath));
            }

            // Create a DocumentFragment to contain the xml added at the location specified by user.
            XmlDocumentFragment documentFragment = configXmlDoc.CreateDocumentFragment();
            // The fragment must be well-formed XML, or setting InnerXml throws before the file is
            // touched. Nothing checks for an existing element, so running this twice appends the
            // fragment twice.
            documentFragment.InnerXml = XmlFragment;
            element.AppendChild(documentFragment);

            // Save the document to Config file.
            configXmlDoc.SaveWithRetry(ConfigFilePath, 5, 100, 2);
			
			Trace.WriteLine("AddConfigurationStep:Execute ends");
        }
				
		#endregion
	}
}
