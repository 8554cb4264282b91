/*
 * Deployment step that deletes, from one target folder, the files that a feature's template folder
 * metadata lists, leaving anything not listed in place.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Obrotro.DeliveryServices.Framework.Deployment.Steps.Utilities;
using Obrotro.DeliveryServices.Framework.Install.Metadata;

namespace Obrotro.DeliveryServices.Framework.Deployment.Steps
{
    /// <summary>
    /// Removes the template files of a feature from the folder that CopyTemplateFilesStep copied
    /// them to. A retraction step: nothing is rolled back.
    /// </summary>
    public class RemoveTemplateFilesStep : DeploymentStep
    {
        public RemoveTemplateFilesStep(FolderDTO templateFiles, string targetFolder)
        {
            // Both arguments are checked when the step is made, so a bad step fails then rather
            // than when it runs.
            if (templateFiles == null)
            {
                throw new ArgumentNullException("templateFiles");
            }
            if (string.IsNullOrEmpty(targetFolder))
            {
                throw new ArgumentNullException("targetFolder");
            }
            TemplateFiles = templateFiles;
            TargetFolder = targetFolder;
        }

        protected FolderDTO TemplateFiles { get; set; }

        protected string TargetFolder { get; set; }

        public override void Execute(IDictionary<string, object> notUsed)
        {
            Trace.WriteLine("RemoveTemplateFilesStep:Execute starts");
            // The property bag is ignored; the folder metadata alone decides what is deleted, and
            // files already gone are skipped.
            TemplateFiles.RemoveTemplateFiles(new DirectoryInfo(TargetFolder));
            Trace.WriteLine("RemoveTemplateFilesStep:Execute ends");
        }
    }
}
