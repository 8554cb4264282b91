using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Install;
using Obrotro.DeliveryServices.Framework.Install.Metadata;

namespace Obrotro.DeliveryServices.InstallController.CustomTasks
{
    /// <summary>
    /// The feature specific part of an instance backup. A deployment writes its settings into the
    /// configuration files that the class template ships (the template's *.config files), so those are
    /// backed up although the template defines them; the instance's other template files come back
    /// from the class itself.
    /// </summary>
    public static class InstanceBackupTasks
    {
        private const string ConfigurationFileExtension = ".config";

        /// <summary>
        /// The backup definition of the installed feature class, or null when its template has no
        /// configuration file (or the class is not installed).
        /// </summary>
        public static ClassBackupDefinition GetInstanceBackupTasks(Guid classType)
        {
            FeatureClass featureClass = DSRegistry.GetRegistry().FrameworkController.GetClass(classType);
            if (featureClass == null || featureClass.TemplateFiles == null)
            {
                return null;
            }

            var definition = new ClassBackupDefinition();
            AddConfigurationFiles(featureClass.TemplateFiles, string.Empty, definition.Files);
            return definition.Files.Count > 0 ? definition : null;
        }

        private static void AddConfigurationFiles(FolderDTO folder, string relativePath, List<string> files)
        {
            // The template's top folder stands for the deploy folder itself; its subfolders keep their names.
            files.AddRange((folder.Files ?? new FileDTO[0])
                .Where(file => file.Name.EndsWith(ConfigurationFileExtension, StringComparison.OrdinalIgnoreCase))
                .Select(file => Path.Combine(relativePath, file.Name)));

            foreach (var childFolder in folder.Folders ?? new FolderDTO[0])
            {
                AddConfigurationFiles(childFolder, Path.Combine(relativePath, childFolder.Name), files);
            }
        }
    }
}
