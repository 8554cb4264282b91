/*
 * Implements Add-DSBasicFeature. It looks up a feature class by its GUID through the registry's
 * framework controller and creates a feature instance from it, passing the target folder as the
 * DeployFolder template value. The new instance is written to the pipeline. A missing class or any
 * other failure is traced, announced with a warning and written as a non-terminating error.
 */
namespace Obrotro.DeliveryServices.Framework.Administration.Commands.Feature
{
    using System;
    using System.Collections.Generic;
    using System.Management.Automation;
    using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
    using Obrotro.DeliveryServices.Framework.Deployment.Cmdlets;
    using Interfaces;
    using Deployment.Steps.Properties;

    [Cmdlet(VerbsCommon.Add, FeatureNoun, SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.Low)]
    public class AddDSBasicFeature : AddFeatureBase
    {
        public const string FeatureNoun = "DSBasicFeature";

        [ValidateNotNullOrEmpty]
        [Parameter(Mandatory = true, ValueFromPipeline = true)]
        public Guid FeatureClassId { get; set; }

        [ValidateNotNullOrEmpty]
        [Parameter(Position = 0, Mandatory = true)]
        public string Folder { get; set; }

        protected override void ProcessRecord()
        {
            using (CreateCmdletTracer())
            {
                // The ShouldProcess check sits outside the try. A declined confirmation or -WhatIf
                // therefore returns with only a trace line and produces no warning or error.
                if (!ShouldProcess(Folder))
                {
                    TraceLine("AddDSBasicFeatureBase::ProcessRecord ShouldProcess returned false - user aborted");
                    return;
                }

                try
                {
                    IFrameworkController frameworkController = Install.DSRegistry.GetRegistry().FrameworkController;
                    DeliveryServices.Framework.Feature.FeatureClass featureClass = frameworkController.GetClass(FeatureClassId);
                    if (featureClass == null)
                    {
                        TraceLine("AddDSBasicFeatureBase::ProcessRecord The feature class {0} could not be found!", FeatureClassId); 
                        // Throwing here sends the missing-class case through the same catch. The
                        // caller then sees the addition-failure warning plus an error of type
                        // FeatureClassNotFoundException.
                        throw new DeliveryServices.Framework.Feature.Exceptions.FeatureClassNotFoundException(FeatureClassId);
                    }

                    var templateValues = new Dictionary<string, string> { { @"DeployFolder", Folder } };

                    // Folder reaches the base class's CreateInstance only through the DeployFolder
                    // key of this single-entry dictionary, and the second argument is passed as
                    // null.
                    var newInstance = CreateInstance(featureClass, null, templateValues);

                    WriteVerbose(FrameworkStepsResources.AdditionSuccess);

                    WriteObject(newInstance);

                    TraceLine("AddDSBasicFeatureBase::ProcessRecord completed."); 
                }
                catch (Exception exc)
                {
                    TraceLine("AddDSBasicFeatureBase::ProcessRecord Exception {0}", exc); 
                    WriteWarning(FrameworkStepsResources.AdditionFailure); 
                    var error = new ErrorRecord(exc, exc.GetType().FullName, ErrorCategory.NotSpecified, null);
                    WriteError(error);
                }
            }
        }
    }
}
