namespace Obrotro.DeliveryServices.Authentication.FormsProtocol.Installer.Cmdlets
{
    using System.Management.Automation;
    using Framework.Web.Deployment.Cmdlets;

    /// <summary>
    /// Cmdlet that adds the forms protocol feature.
    /// </summary>
    [Cmdlet(VerbsCommon.Add, FormsProtocolConstants.FormsProtocolNoun, SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.Low)]
    public class AddDSFormsProtocol : AddWebFeatureBase
    {
        /// <summary>
        ///  The COM identifier of this object.
        /// </summary>
        public override System.Guid ClassId
        {
            // Returns the shared constant so that every lookup of this feature resolves to the
            // same fixed class ID.
            get { return FormsProtocolConstants.FormsProtocolClassId; }
        }

        #region PSCmdlet Overrides

        /// <summary>
        ///  Executes the cmdlet and catches any unexpected exceptions.
        /// </summary>
        protected override void ProcessRecord()
        {
            // The tracer is disposed on every path, including after a failure has been written.
            using (var tracer = this.CreateCmdletTracer())
            {
                try
                {
                    // Any exception from the base processing is caught below, so it is reported to
                    // the shell through WriteFailure rather than thrown out of the cmdlet.
                    base.ProcessRecord();
                }
                catch (System.Exception e)
                {
                    this.WriteFailure(e);
                }
            }
        }

        #endregion
    }
}
