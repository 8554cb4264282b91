namespace Obrotro.DeliveryServices.DomainService.Installer.CmdLets
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Management.Automation;
    using Obrotro.DeliveryServices.DomainService.FeatureInstance;
    using Obrotro.DeliveryServices.Framework;
    using Obrotro.DeliveryServices.Framework.Deployment.Cmdlets;
    using Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties;
    using Obrotro.DeliveryServices.Framework.Diagnostics;
    using Obrotro.DeliveryServices.Framework.Feature.Exceptions;
    using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
    using Obrotro.DeliveryServices.Framework.Install;

    /// <summary>
    /// Cmdlet to install a Domain Service instance.
    /// </summary>
    [Cmdlet(VerbsCommon.Add, CmdletConstants.DomainServiceNoun, ConfirmImpact = ConfirmImpact.Low, SupportsShouldProcess = true)]
    public class AddDSDomainService : AddFeatureBase
    {
        /// <summary>
        /// Gets or sets the name of the folder the instance is deployed to.
        /// </summary>
        [ValidateNotNullOrEmpty]
        [Parameter(Position = 0, Mandatory = true)]
        public string Folder { get; set; }

        /// <summary>
        /// Gets or sets the specified service name for the Windows service.
        /// </summary>
        [Parameter(Mandatory = false)]
        public string ServiceName { get; set; }

        /// <summary>
        /// Gets or sets the specified service display name for the Windows service.
        /// </summary>
        [Parameter(Mandatory = false)]
        public string ServiceDisplayName { get; set; }

        /// <summary>
        /// Gets or sets source to write events to.
        /// </summary>
        [ValidateNotNullOrEmpty]
        [Parameter(Mandatory = false)]
        public string EventSource { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the service should be started when the command finishes.
        /// </summary>
        [Parameter(Mandatory = false)]
        public SwitchParameter StartService { get; set; }      

        /// <summary>
        /// Process the cmdlet.
        /// </summary>
        protected override void ProcessRecord()
        {
            // Confirmation is asked before any tracing or registry work, so -WhatIf or a declined
            // prompt leaves no trace and touches nothing.
            if (!this.ShouldProcess(this.Folder))
            {
                return;
            }

            using (CmdletTracer tracer = this.CreateCmdletTracer())
            {
                try
                {
                    // The controller comes from the registry on every call; nothing is cached
                    // between pipeline records.
                    var frameworkcontroller = DSRegistry.GetRegistry().FrameworkController;
                    // This class identifier must match the one used by Remove-DSDomainService, or
                    // removal will not find instances added here.
                    Guid domainServiceclassType = new Guid("88E61A71-F70A-47B7-85C5-F6CA6F108410");
                    var domainServiceClass = frameworkcontroller.GetClass(domainServiceclassType);
                    // A missing class is thrown rather than reported directly so the catch below
                    // turns it into the same warning and error record as any other failure.
                    if (domainServiceClass == null)
                    {
                        throw new FeatureClassNotFoundException(domainServiceclassType);
                    }

                    // StartService is passed as "True" or "False" in invariant culture, so the
                    // value does not depend on the current culture.
                    var rootParameters = new Dictionary<string, string>
                    {
                        { "DeployFolder", this.Folder },
                        { "EventSource", this.EventSource },
                        { "StartService", this.StartService.ToBool().ToString(CultureInfo.InvariantCulture) },
                        { "ServiceName", this.ServiceName },
                        { "ServiceDisplayName", this.ServiceDisplayName }
                    };

                    // Without -ServiceName the Windows service is always named
                    // ObrotroDefaultDomainService, so a second install without a name will reuse
                    // that name.
                    var namedParameters = new Dictionary<string, string>
                    {
                        { "WindowsServiceName", this.ServiceName ?? "ObrotroDefaultDomainService" },
                        { "ServiceDisplayName", this.ServiceDisplayName }
                    };

                    // The second argument is passed as null for every install from this cmdlet.
                    var addedInstance = CreateInstance(domainServiceClass, null, rootParameters, namedParameters);
                    this.WriteVerbose(FrameworkStepsResources.AdditionSuccess);
                    this.WriteObject(addedInstance);
                }
                catch (Exception e)
                {
                    // Errors are written, not rethrown, so the pipeline goes on and the cmdlet
                    // does not end with a terminating error.
                    this.WriteWarning(FrameworkStepsResources.AdditionFailure);
                    this.WriteError(new ErrorRecord(e, e.GetType().FullName, ErrorCategory.NotSpecified, null));
                }
            }
        }
    }
}
