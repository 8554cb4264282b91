namespace Obrotro.DeliveryServices.Framework.Administration.Commands.Framework
{
    using System;
    using System.Collections.Generic;
    using System.Management.Automation;

    using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
    using Obrotro.DeliveryServices.Framework.Diagnostics;
    using Obrotro.DeliveryServices.Framework.Install;
    using Obrotro.DeliveryServices.Framework.Interfaces;

    /// <summary>
    /// Implements a PowerShell option to remove a key from the Framework Properties
    /// </summary>
    [Cmdlet(VerbsCommon.Remove, "DSFrameworkProperty", SupportsShouldProcess = false)]
    public class RemoveDSFrameworkProperty : DSFrameworkPropertyBase
    {
        /// <summary>
        /// Gets or sets the key to remove from the Framework Properties.
        /// </summary>
        [Parameter(Mandatory = true, Position = 1)]
        [ValidateNotNullOrEmpty]
        public string Key { get; set; }

        /// <summary>
        /// Override of standard process record to remove a single key from the Framework Properties.
        /// </summary>
        protected override void ProcessRecord()
        {
            using (CreateCmdletTracer())
            {
                try
                {
                    // Each run fetches the controller from the registry afresh, so the removal
                    // applies to whatever state the registry holds at the time of the call.
                    IFrameworkController fwController = DSRegistry.GetRegistry().FrameworkController;
                    fwController.RemoveFrameworkProperty(this.Key);
                    // The removal only lasts once Save is called; if Save throws, the catch below
                    // reports it and the removal is not persisted.
                    fwController.Save();
                }
                catch (Exception e)
                {
                    // Failures are written to the trace and passed to PowerShell as
                    // non-terminating errors, so piped or scripted input goes on to the next
                    // record.
                    System.Diagnostics.Trace.WriteLine(e);
                    var error = new ErrorRecord(e, e.GetType().FullName, ErrorCategory.NotSpecified, null);
                    this.WriteError(error);
                }
            }
        }
    }
}
