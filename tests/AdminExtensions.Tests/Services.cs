using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AdminConsole.Tests;

namespace AdminExtensions.Tests
{
    /// <summary>
    /// Services installed beside the console, as the framework records them: each a web application
    /// instance of its feature class at a virtual path of web site 1, with its web.config. (Creating
    /// them through their cmdlets deploys them to IIS, which pwsh cannot do here.)
    /// </summary>
    public static class Services
    {
        public const string Roaming = "0807e4e3-dbf1-448b-8ae8-70b12913f7db";
        public const string Store = "879ab142-f796-4d9c-9523-a46848299025";
        public const string Authentication = "f6187c57-9ed1-4169-9c81-bfd94c9b1123";
        public const string WebReceiver = "d1f86b08-6a5e-4552-b773-ff7a84edd904";

        /// <summary>
        /// Writes the framework's record of the services (class, virtual path) and an empty
        /// web.config for each; returns the web.config paths by virtual path.
        /// </summary>
        public static IDictionary<string, string> Install(ConsoleHost host, params string[][] services)
        {
            var configurations = new Dictionary<string, string>();
            string classes = string.Empty, instances = string.Empty;
            foreach (string classId in services.Select(service => service[0]).Distinct())
            {
                classes += "<class><type>" + classId + "</type><name>" + classId + "</name><version>1.0.0.0</version><localisationPath>loc</localisationPath>"
                    + "<titleKey>title</titleKey><descriptionKey>description</descriptionKey><featurePath>" + host.Root + "</featurePath>"
                    + "<instanceFactoryAssemblyPath>" + Path.Combine(host.Console, "Obrotro.DeliveryServices.Framework.Web.dll") + "</instanceFactoryAssemblyPath>"
                    + "<instanceFactoryType>Obrotro.DeliveryServices.Framework.Web.Feature.Web.WebApplicationInstance</instanceFactoryType></class>";
            }
            foreach (string[] service in services)
            {
                string directory = Path.Combine(host.Root, "sites", service[1].Trim('/'));
                Directory.CreateDirectory(directory);
                configurations[service[1]] = Path.Combine(directory, "web.config");
                File.WriteAllText(configurations[service[1]], "<configuration />");
                instances += "<instance><id>" + Guid.NewGuid() + "</id><class>" + service[0] + "</class><deployed>true</deployed><data>"
                    + "<item><name>SiteID</name><value>1</value></item><item><name>VirtualPath</name><value>" + service[1] + "</value></item>"
                    + "<item><name>Directory</name><value>" + directory + "</value></item></data></instance>";
            }
            Directory.CreateDirectory(Path.Combine(host.Root, "repository"));
            File.WriteAllText(Path.Combine(host.Root, "repository", "Framework.xml"), "<framework xmlns=\"http://obrotro.com/delivery-services/2-0/framework/\"><features><classes>"
                + classes + "</classes><instances>" + instances + "</instances></features></framework>");
            return configurations;
        }
    }
}
