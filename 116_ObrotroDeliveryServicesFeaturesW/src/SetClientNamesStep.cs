using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Xml;
using Obrotro.DeliveryServices.Framework.Deployment;
using Obrotro.DeliveryServices.Framework.Install;
using Obrotro.DeliveryServices.Framework.Interfaces;

namespace Obrotro.DeliveryServices.Features.WebReceiver.Installer
{
    /// <summary>
    /// Sets the names of the plugin assistant client names in the configuration to the names set by the framework
    /// </summary>
    public class SetClientNamesStep : DeploymentStep
    {
        /// <summary>
        /// Key to get the webreceiver mac client name from the deliveryserivces framework properties 
        /// </summary>
        public const string DS_MAC_CLIENT_PROPERTY_KEY = "WebReceiverMacClientPath";

        /// <summary>
        /// Key to get the windows client name from the deliveryservices framework properties
        /// </summary>
        public const string DS_WINDOWS_CLIENT_PROPERTY_KEY = "WebReceiverWindowsClientPath";

        /// <summary>
        /// XPath to the mac client element in the configuration
        /// </summary>
        public const string MAC_CLIENT_XPATH = "configuration/obrotro.deliveryservices/webReceiver/clientSettings/pluginAssistant/macOS";

        /// <summary>
        /// XPath to the windows client element in the configuration
        /// </summary>
        public const string WINDOWS_CLIENT_XPATH = "configuration/obrotro.deliveryservices/webReceiver/clientSettings/pluginAssistant/win32";

    
        /// <summary>
        /// Attribute from which the client names are loaded
        /// </summary>
        public const string PATH_ATTRIBUTE = "path";

        /// <summary>
        /// The install folder of the web receier site
        /// </summary>
        public string InstallFolder { get; set;}

        /// <summary>
        /// Instantiate the step with the installation's install folder
        /// </summary>
        /// <param name="installFolder">The full path of the install folder</param>
        public SetClientNamesStep(string installFolder)
        {
            if (String.IsNullOrEmpty(installFolder))
            {
                throw new ArgumentNullException("installFolder");
            }
            InstallFolder = installFolder;
        }

        /// <summary>
        /// If properties are set in the framework, then set them in the feature config
        /// </summary>
        /// <param name="propertyBag">property bag to pass data from the this step to other steps</param>
        public override void Execute(IDictionary<string, object> propertyBag)
        {
            string macClientRelativePath;
            string windowsClientRelativePath;

            GetClientPathsFromFramework(out macClientRelativePath, out windowsClientRelativePath);

            // Only non-empty framework properties count; null or empty leaves the existing
            // configured path untouched.
            bool hasAlternateMacClientLocation = !String.IsNullOrEmpty(macClientRelativePath);
            bool hasAlternateWindowsClientLocation = !String.IsNullOrEmpty(windowsClientRelativePath);

            if (!hasAlternateMacClientLocation && !hasAlternateWindowsClientLocation)
            {
                Trace.WriteLine("SetConfigurationClientNamesFromDSPropertiesStep:Execute - nothing to do the Mac and Windows clients do not have alternative names specified.");
                // The web.config is neither read nor rewritten when neither client has a path set.
                return;
            }
            const string webConfigFileName = "web.config";
            // Trim removes leading backslashes too, so this expects a drive-rooted path such as
            // "C:\site", giving "C:\site\web.config".
            string configFilePath = $"{InstallFolder.Trim('\\')}\\{webConfigFileName}";
            XmlDocument config = LoadXmlDocument(configFilePath);
            //actually change the configuration to the new value
            if (hasAlternateMacClientLocation)
            {
                //transform to web relative URL by swapping '\\' for /
                string totalMacPath = "clients/" + macClientRelativePath.Replace("\\", "/");
                // The target element and attribute must already exist in web.config; this step
                // only updates values and throws otherwise.
                UpdateXmlAttribute(config, MAC_CLIENT_XPATH, PATH_ATTRIBUTE, totalMacPath);
            }


            if (hasAlternateWindowsClientLocation)
            {
                //transform to web relative URL by swapping '\\' for /
                string totalWinPath = "clients/" + windowsClientRelativePath.Replace("\\", "/");
                UpdateXmlAttribute(config, WINDOWS_CLIENT_XPATH, PATH_ATTRIBUTE, totalWinPath);
            }

            // The file is rewritten only after both updates succeed, so a missing element leaves
            // web.config unchanged.
            SaveXmlDocument(config, configFilePath);
        }

        /// <summary>
        /// Saves the specified configuration.config file to the path specified.
        /// </summary>
        /// <param name="config">configuration file to be saved</param>
        /// <param name="configFilePath">path where the configuration file needs to be saved</param>
        public static void SaveXmlDocument(XmlDocument config, string configFilePath)
        {
            // FileMode.Create truncates an existing file, so a failure while writing can leave
            // web.config incomplete.
            using (Stream stream = new FileStream(configFilePath, FileMode.Create))
            {
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Encoding = System.Text.Encoding.UTF8;
                // With NewLineHandling.None, line breaks already in text and attribute values are
                // written as they are.
                settings.NewLineHandling = NewLineHandling.None;
                settings.Indent = true;
                //to have "\r\n"
                settings.NewLineChars = "\r\n";
                //to have spaces not tabs
                settings.IndentChars = "  ";

                using (XmlWriter writer = XmlWriter.Create(stream, settings))
                {
                    config.Save(writer);
                }
                // The XmlWriter has already flushed on dispose; these calls close the stream
                // before the using block ends.
                stream.Flush();
                stream.Close();
            }
        }

        /// <summary>
        ///  Opens the specified configuration.config file
        /// </summary>
        /// <param name="configFilePath">path where the configuration file needs to be loaded from</param>
        public static XmlDocument LoadXmlDocument(string configFilePath)
        {
            var config = new XmlDocument();
            using (XmlReader reader = XmlReader.Create(configFilePath))
            {
                config.Load(reader);
                reader.Close();
            }
            return config;
        }

        /// <summary>
        /// Updates the value of the xml attribute at the specified path in the configuration file.
        /// </summary>
        /// <param name="config">configuration to change</param>
        /// <param name="attributeXPath">XPath to the element</param>
        /// <param name="attributeName">attribute name</param>
        /// <param name="newAttributeValue">the new value for the attribute</param>
        public static void UpdateXmlAttribute(XmlDocument config, string attributeXPath, string attributeName,string newAttributeValue)
        {
        
            XmlNode node = config.SelectSingleNode(attributeXPath);
            if (node == null)
            {
                Trace.WriteLine("SetConfigurationClientNamesFromDSPropertiesStep Could not find the attribute at XPath \"" + attributeXPath + "\"");
                // A missing element is treated as an invalid argument rather than silently
                // skipped, so misconfigured templates stop the deployment.
                throw new ArgumentOutOfRangeException("attributeXPath");
            }

            if (node.Attributes == null)
            {
                Trace.WriteLine("SetConfigurationClientNamesFromDSPropertiesStep Node has not attributes for node at XPath \"" + attributeXPath + "\"");
                throw new ArgumentOutOfRangeException("attributeXPath");
            }
            XmlAttribute attrib = node.Attributes[attributeName];
            if (attrib == null)
            {
                Trace.WriteLine("SetConfigurationClientNamesFromDSPropertiesStep Node has no attribute \"" + attributeName + "\" for node at XPath \"" + attributeXPath + "\"");
                throw new ArgumentOutOfRangeException("attributeName");
            }
            attrib.InnerText = newAttributeValue;
        }

        /// <summary>
        /// Gets the Mac Client and Windows classservice's path from RalveVan's framework
        /// </summary>
        /// <param name="macClientRelativePath">if RalveVan has specified a non-standard location for the mac client the path is returned here</param>
        /// <param name="windowsClientRelativePath">if RalveVan has specified a non-standard location for the windows client the path is returned here</param>
        private void GetClientPathsFromFramework(out string macClientRelativePath, out string windowsClientRelativePath)
        {
            DSRegistry deliveryServicesRegistry = DSRegistry.GetRegistry();
            IFrameworkController frameworkController = deliveryServicesRegistry.FrameworkController;
            macClientRelativePath = frameworkController.GetFrameworkProperty(DS_MAC_CLIENT_PROPERTY_KEY);
            windowsClientRelativePath = frameworkController.GetFrameworkProperty(DS_WINDOWS_CLIENT_PROPERTY_KEY);
        }
    }
}
