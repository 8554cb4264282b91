using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Obrotro.DeliveryServices.Framework.Deployment;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
using Obrotro.DeliveryServices.Framework.Web.Deployment;

namespace Obrotro.DeliveryServices.Features.WebReceiver.Installer
{
    /// <summary>
    /// step to remove an existing web folder from an existing website
    /// </summary>
    public class RemoveWebFolderStep : DeploymentStep
    {
        /// <summary>
        /// a field that stores the cleanable folder path
        /// </summary>
        protected string Folder { get; set; }

        /// <summary>
        /// a field that stores the web application deployer
        /// </summary>
        protected WebApplicationDeployer Deployer { get; set; }

        /// <summary>
        /// Initializes a new instance of the Obrotro.DeliveryServices.Features.WebReceiver.Installer.RemoveWebFolder class
        /// </summary>
        /// <param name="deployer">web application deployer</param>
        /// <param name="folder">the name of the folder to be removed</param>
        /// <exception cref="System.ArgumentNullException">deployer</exception>
        /// <exception cref="System.ArgumentNullException">folder</exception>
        public RemoveWebFolderStep(WebApplicationDeployer deployer, string folder)
        {
            if (deployer == null)
            {
                throw new ArgumentNullException("deployer");
            }
            // An empty name would make the combined path the web application root itself and
            // delete the whole install folder.
            if (String.IsNullOrEmpty(folder))
            {
                throw new ArgumentNullException("folder");
            }

            Deployer = deployer;
            Folder = folder;
        }

        /// <summary>
        /// Executes the Obrotro.DeliveryServices.Features.WebReceiver.Installer.RemoveWebFolder step
        /// </summary>
        /// <param name="propertyBag">property bag for communication with the previous step</param>
        public override void Execute(IDictionary<string, object> propertyBag)
        {
            // The deployer instance must be a configurable feature instance; any other type fails
            // this cast with an exception.
            var deployerFeatureInstance = (IConfigurableFeatureInstance) Deployer.Instance;
            // Separators are trimmed on both sides so exactly one backslash joins them, e.g.
            // "C:\inetpub\app\" and "\App_Data" give "C:\inetpub\app\App_Data".
            var webAppPath = deployerFeatureInstance.Path.TrimEnd('\\') + @"\" + Folder.TrimStart('\\');
            if (Directory.Exists(webAppPath))
            {
                Trace.WriteLine("Folder \"" + webAppPath + "\" exists. Deleting..");
                // The delete is recursive, so every file and subfolder under the folder goes with
                // it.
                Directory.Delete(webAppPath, true);
                Trace.WriteLine("Folder \"" + webAppPath + "\" deleted.");
            }
            else
            {
                Trace.WriteLine("Folder \"" + webAppPath + "\" was going to be deleted but does not exist!");
            }
        }
    }
}
