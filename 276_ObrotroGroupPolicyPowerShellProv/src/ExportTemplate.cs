using System;
using System.IO;
using System.Linq;
using System.Management.Automation;
using Obrotro.GroupPolicy.DataModel;
using Obrotro.GroupPolicy.DataModel.Templates;

namespace Obrotro.GroupPolicy.PowerShellProvider
{
    /// <summary>
    /// Exports a template to disk
    /// </summary>
    [Cmdlet(VerbsData.Export, "CtxGPTemplate", SupportsShouldProcess = true)]
    public class ExportTemplate : PSCmdlet
    {
        /// <summary>
        /// The name of the template to export
        /// </summary>
        [Parameter(Mandatory = true, Position = 0, ValueFromPipelineByPropertyName = true)]
        [ValidateNotNullOrEmpty]
        public string TemplateName { get; set; }

        /// <summary>
        /// Optional - full path to a template, or a path to a folder to which the template will be saved, named {Name}.gpt
        /// </summary>
        [Parameter(Position = 1)]
        public string Path { get; set; }

        /// <summary>
        /// Clears the read-only attribute of an existing file at the target path
        /// </summary>
        [Parameter]
        public SwitchParameter Force { get; set; }

        /// <summary>
        /// Fails if a file exists at the target path
        /// </summary>
        [Parameter]
        public SwitchParameter NoClobber { get; set; }

        /// <summary>
        /// Called when the cmdlet executes
        /// </summary>
        protected override void ProcessRecord()
        {
            // Templates are stored with their full names (ie. {Name}.gpt)
            // We'd rather have the user use the logical name here.
            TemplateName = System.IO.Path.GetFileName(this.TemplateName);

            // Templates are loaded from disk on every record, so the pipeline sees templates
            // created earlier in the same session.
            TemplateScope templates = TemplateManager.LoadTemplates();
            // FirstOrDefault takes the first match if several names differ only by case.
            Template template = templates.Templates.FirstOrDefault(
                t => TemplateName.Equals(t.Name, StringComparison.CurrentCultureIgnoreCase));
            if (template == null)
            {
                this.WriteError(new ErrorRecord(
                    new FileNotFoundException(Resources.Strings.ErrorTemplateNotFound(TemplateName)),
                    "TemplateNotFound",
                    ErrorCategory.ObjectNotFound,
                    TemplateName));
                // Only this record is skipped. Later pipeline input is still processed.
                return;
            }

            // Figure out what to do with the path - it may or may not be partially resolved,
            // make sure any "." is handled properly.
            string path = this.GetUnresolvedProviderPathFromPSPath(this.Path ?? string.Empty);

            // Templates can be exported as a file or to a directory. If it's a dir, we need to expand
            // a "default" filename and append it to the path.
            if (Directory.Exists(path))
            {
                // Exporting to a folder names the file after the template, for example "C:\out"
                // becomes "C:\out\Base.gpt".
                path = System.IO.Path.Combine(path, template.Name + ".gpt");
            }
            // if Path has no extension, add .gpt
            else if (String.IsNullOrEmpty(System.IO.Path.GetExtension(path)))
            {
                // A path with no extension gets ".gpt" appended. For example, "C:\out\x" becomes
                // "C:\out\x.gpt", but "a.b" keeps its extension.
                path += ".gpt";
            }

            // Check for, and handle, existing file at the path specified
            if (File.Exists(path))
            {
                // NoClobber wins even when -Force is also given.
                if (this.NoClobber)
                {
                    this.WriteError(new ErrorRecord(
                        new UnauthorizedAccessException(Resources.Strings.ErrorFileExists(this.TemplateName)),
                        "NoClobber",
                        ErrorCategory.ResourceExists,
                        path));
                    return;
                }

                // Without -Force, a read-only file is left as it is and Export may then fail to
                // write it.
                if (this.Force && ((File.GetAttributes(path) & FileAttributes.ReadOnly) != 0))
                {
                    // Only the read-only bit is cleared. All other attributes are kept.
                    File.SetAttributes(path, File.GetAttributes(path) & ~FileAttributes.ReadOnly);
                }
            }

            // With -WhatIf, the read-only attribute has already been cleared before this check.
            if (!ShouldProcess(Resources.Strings.ExportTarget(template.Name, path), Resources.Strings.ExportTemplate))
            {
                return;
            }

            // Export the template - done!
            TemplateManager.Export(path, template);
        }
    }
}
