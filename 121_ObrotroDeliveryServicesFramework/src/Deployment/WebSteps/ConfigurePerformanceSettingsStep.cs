using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Framework.Deployment;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;

namespace Obrotro.DeliveryServices.Framework.Web.Deployment.WebSteps
{
    /// <summary>
    /// Represents a web features performance settings configure step.
    /// </summary>
    public class ConfigurePerformanceSettingsStep : DeploymentStep
    {
        #region Private Constants

        /// <summary>
        /// The httpRuntime element must already be present in web.config; this step sets attributes
        /// on it but never creates it.
        /// </summary>
        private const string HttpRuntimePath = "/configuration/system.web/httpRuntime";
        private const string MinFreeThreadsAttributeName = "minFreeThreads";
        private const string MinLocalRequestFreeThreadsAttrbiuteName = "minLocalRequestFreeThreads";

        #endregion

        #region Properties

        protected string ConfigFilePath { get; set; }
        
        #endregion

        #region Constructor

        public ConfigurePerformanceSettingsStep(string configFilePath)
        {
            if (string.IsNullOrEmpty(configFilePath))
            {
                throw new ArgumentNullException("configFilePath");
            }
            
            this.ConfigFilePath = configFilePath;
        }

        #endregion

        #region Methods to Install

        /// <summary>
        /// Install steps to configure performance parameters.
        /// </summary>
        /// <param name="propertyBag">A list of properties storing data for deployment steps.</param>
        public override void Execute(IDictionary<string, object> propertyBag)
        {
            Trace.WriteLine("ConfigurePerformanceSettingsStep:Install starts");
            
            //ConfigXmlDocument preserves the formatting of the web.config file while saving the file
            if (!File.Exists(this.ConfigFilePath))
            {
                throw new System.IO.FileNotFoundException(ConfigFilePath, ConfigFilePath);
            }
            
            ConfigXmlDocument configXmlDoc = new ConfigXmlDocument();
            configXmlDoc.XmlResolver = null;
            configXmlDoc.Load(ConfigFilePath);

            // Validations
            if (!configXmlDoc.HasChildNodes)
            {
                throw new Exception(String.Format("Empty document at: {0}", ConfigFilePath));
            }

            XmlElement httpRuntimeElement = configXmlDoc.SelectSingleNode(HttpRuntimePath) as XmlElement;
            if (httpRuntimeElement == null)
            {
                throw new Exception(String.Format("No element found at: {0} in {1}", HttpRuntimePath, ConfigFilePath));
            }

            // Scales with logical processors; for example 4 processors gives minFreeThreads 352
            // and minLocalRequestFreeThreads 304.
            var numberOfProcs = Environment.ProcessorCount;
            // value of minFreeThreads should be =88*numberOfProcs fromula taken from MSDN documentation
            var minFreeThreadsValue = (88 * numberOfProcs).ToString(CultureInfo.InvariantCulture);
            // value of minLocalRequestFreeThreads should be =76*numberOfProcs fromula taken from MSDN documentation
            var minLocalRequestFreeThreadsValue = (76 * numberOfProcs).ToString(CultureInfo.InvariantCulture);

            // Configures minFreeThreads to value calculated above.
            httpRuntimeElement.SetAttribute(MinFreeThreadsAttributeName, minFreeThreadsValue);
            // Existing values are overwritten, so the step can be run again and picks up the
            // current processor count.
            httpRuntimeElement.SetAttribute(MinLocalRequestFreeThreadsAttrbiuteName, minLocalRequestFreeThreadsValue);

            // Save the document to Config file.
            configXmlDoc.SaveWithRetry(ConfigFilePath, 5, 100, 2);
            Trace.WriteLine("ConfigurePerformanceSettingsStep:Install ends");
        }

        #endregion
    }
}
