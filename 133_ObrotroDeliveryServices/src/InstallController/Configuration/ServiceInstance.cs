/*
 * Groups one service instance's file paths with its backup folder and, while it is being built,
 * loads the first path ending in .config (any letter case) as an XML document. When no such path
 * exists, ConfigurationFile stays null until a caller sets it.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Linq;

namespace Obrotro.DeliveryServices.InstallController.Configuration
{
    public class ServiceInstance
    {
        public XmlDocument ConfigurationFile { get; set; }
        public List<string> Files { get; private set; }
        public string BackupFolder { get; private set; }

        public ServiceInstance(List<string> files, string backupFolder)
        {
            // The caller's list is kept by reference, so later changes to it show up in Files; a
            // null list makes FirstOrDefault throw.
            Files = files;
            BackupFolder = backupFolder;

            // find .config file and populate XMLdocument 
            var myXmlFile = Files.FirstOrDefault(file => file.EndsWith(".config", StringComparison.OrdinalIgnoreCase));
            if (myXmlFile != null)
            {
                ConfigurationFile = LoadXmlDocument(myXmlFile);
            }
        }

        private static XmlDocument LoadXmlDocument(string path)
        {
            var xmlDocument = new XmlDocument();
            // With no resolver, Load does not fetch external entities or DTD references named in
            // the file.
            xmlDocument.XmlResolver = null;
            // A missing file or malformed XML throws here and fails the constructor.
            xmlDocument.Load(path);

            return xmlDocument;
        }
    }
}
