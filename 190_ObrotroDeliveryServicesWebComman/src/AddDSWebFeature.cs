/*
 * Adds a web feature identified by a class GUID. All of the work is delegated to
 * AddWebFeatureBase, which receives the GUID through the ClassId override. Failures from the base
 * processing are passed to WriteFailure while the tracer scope is still open.
 */
namespace Obrotro.DeliveryServices.Web.Commands
{
    using System;
    using System.Management.Automation;
    using Obrotro.DeliveryServices.Framework.Web.Deployment.Cmdlets;
    
    [Cmdlet(VerbsCommon.Add, NounName, SupportsShouldProcess = true)]
    public class AddDSWebFeature : AddWebFeatureBase
    {
        private const string NounName = "DSWebFeature";

        /// <summary>
        /// Binds from the pipeline, so piping several GUIDs runs ProcessRecord once for each GUID.
        /// </summary>
        [Parameter(Mandatory = true, ValueFromPipeline = true)]
        [ValidateNotNull]
        public Guid FeatureClassId { get; set; }

        public override Guid ClassId
        {
            get
            {
                return FeatureClassId;
            }
        }

        protected override void ProcessRecord()
        {
            using (CreateCmdletTracer())
            {
                try
                {
                    base.ProcessRecord();
                }
                catch (Exception ex)
                {
                    WriteFailure(ex);
                }
            }
        }
    }
}
