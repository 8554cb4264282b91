namespace Obrotro.DeliveryServices.Framework.Administration.Commands.Framework
{
    using System;
    using System.Management.Automation;

    using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
    using Obrotro.DeliveryServices.Framework.Diagnostics;
    using Obrotro.DeliveryServices.Framework.Install;
    using Obrotro.DeliveryServices.Framework.Interfaces;

    /// <summary>
    /// Implements the PowerShell option to set the value of a Framework property.  If the property
    /// already exists, its value is overwritten.  If it does not exist, it is created..
    /// </summary>
    [Cmdlet(VerbsCommon.Set, "DSFrameworkProperty", SupportsShouldProcess = false)]
    public class SetDSFrameworkProperty : DSFrameworkPropertyBase
    {
        /// <summary>
        ///  Gets or sets the key of the Framework property.
        /// </summary>
        [Parameter(Mandatory = true, Position = 1)]
        [ValidateNotNullOrEmpty]
        public string Key { get; set; }

        /// <summary>
        ///  Gets or sets the Framework property's value.
        /// </summary>
        [Parameter(Mandatory = true, Position = 2)]
        [AllowNull]
        [AllowEmptyString]
        public string Value { get; set; }

        /// <summary>
        /// Performs the work of the command.
        /// </summary>
        protected override void ProcessRecord()
        {
            using (CreateCmdletTracer())
            {
                try
                {
                    IFrameworkController fwController = DSRegistry.GetRegistry().FrameworkController;
                    // Value may be null or empty because of AllowNull and AllowEmptyString, so
                    // whatever the controller does with a null value is passed straight through.
                    fwController.SetFrameworkProperty(Key, Value);
                    // This trace line runs after the set and before Save, so it is logged even
                    // when Save later fails.
                    DSCmdletBase.TraceLine("Setting property '{0}' to value '{1}", Key, this.Value);
                    // Nothing is persisted until Save; a failure here leaves the change unsaved
                    // and reports it as a non-terminating error.
                    fwController.Save();
                }
                catch (Exception e)
                {
                    System.Diagnostics.Trace.WriteLine(e);
                    var error = new ErrorRecord(e, e.GetType().FullName, ErrorCategory.NotSpecified, null);
                    this.WriteError(error);
                }
            }
        }
    }
}
