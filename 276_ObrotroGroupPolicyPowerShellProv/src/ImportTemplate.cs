/*
 * Imports template files named by the Path parameter. Each path, wildcards included, is resolved
 * through the PowerShell provider into zero or more file-system paths, and every resolved file is
 * passed to TemplateManager.Import. Name clashes during an import are settled by OnCollision,
 * which turns the NoClobber and Force switches into a CollisionAction. Each imported template is
 * written to the pipeline as a PowerShell object. A failure on one file is reported as a
 * non-terminating error, and the loop moves on to the next file.
 */
#region using

using System;
using System.IO;
using System.Linq;
using System.Management.Automation;
using System.Diagnostics.CodeAnalysis;
using System.Management.Automation.Provider;

using Obrotro.GroupPolicy.DataModel.Templates;
using Obrotro.GroupPolicy.PowerShellProvider.PathWalking;

using Resources = Obrotro.GroupPolicy.PowerShellProvider.Resources;

#endregion

namespace Obrotro.GroupPolicy.PowerShellProvider
{
    [Cmdlet(VerbsData.Import, "CtxGPTemplate", SupportsShouldProcess = true)]
    public class ImportTemplate : PSCmdlet
    {
        #region Parameters

        [SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays")]
        [Parameter(Mandatory = true, Position = 1, ValueFromPipelineByPropertyName = true, ValueFromPipeline = true), ValidateNotNullOrEmpty]
        public string[] Path { get; set; }

        [Parameter]
        public SwitchParameter Force { get; set; }

        [Parameter]
        public SwitchParameter NoClobber { get; set; }

        #endregion Parameters

        #region Overrides

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        protected override void ProcessRecord()
        {
            // Flattens the input, since one entry may resolve to several provider paths: a
            // wildcard matching three files gives three entries. A null entry is passed on as an
            // empty string. The query is lazy, so paths are resolved while the loop below runs,
            // outside its try block.
            var paths = from path in Path
                        let providerPath = GetResolvedProviderPathFromPSPath(path ?? string.Empty, out ProviderInfo unused)
                        from filePath in providerPath
                        select filePath;

            foreach (string filePath in paths)
            {
                // Under -WhatIf this returns false and nothing is imported; under -Confirm the
                // user is asked once per file.
                if (ShouldProcess(filePath, Resources::Strings.ImportTemplate))
                {
                    try
                    {
                        Template import = TemplateManager.Import(filePath, OnCollision);
                        if (import != null)
                        {
                            WriteObject(import.ConvertToPSObject());
                        }
                    }
                    catch (Exception ex)
                    {
                        // Catching every exception keeps one bad file from ending the whole
                        // pipeline; the file path becomes the error's target object.
                        WriteError(new ErrorRecord(ex, "ImportFailed", ErrorCategory.InvalidData, filePath));
                    }
                }
            }
        }

        #endregion Overrides

        #region Private Methods

        /// <summary>
        /// Called for each name clash. NoClobber is checked first, so it wins when both switches
        /// are given. With neither switch, the template is imported under a new name.
        /// </summary>
        private CollisionAction OnCollision(Template template)
        {
            if (NoClobber)
            {
                return CollisionAction.Stop;
            }
            else if (Force)
            {
                return CollisionAction.Overwrite;
            }
            else
            {
                return CollisionAction.CreateNewName;
            }
        }

        #endregion
    }
}
