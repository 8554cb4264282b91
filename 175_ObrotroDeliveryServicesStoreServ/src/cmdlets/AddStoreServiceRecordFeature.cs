/*
 * Adds the Store service record feature by passing all work to AddWebFeatureBase and supplying
 * only this feature's class GUID.
 */
using Obrotro.DeliveryServices.Framework.Diagnostics; using Obrotro.DeliveryServices.Framework.Web.Deployment.Cmdlets; using System; using System.Diagnostics.CodeAnalysis; using System.Management.Automation; 
namespace Obrotro.DeliveryServices.StoreServiceRecordFeature.Installer.cmdlets
{
	[Cmdlet("Add", "StoreServiceRecordFeature", SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.Low)]
	public class AddStoreServiceRecordFeature : AddWebFeatureBase
	{
		[SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "Must override")]
		public override Guid ClassId
		{
			get
			{
				return StringConstants.ClassId;
			}
		}

		protected override void ProcessRecord()
		{
			// The tracer is disposed even on failure, and any exception from the base work is
			// reported through WriteFailure rather than thrown to the caller.
			using (CmdletTracer cmdletTracer = base.CreateCmdletTracer())
			{
				try
				{
					base.ProcessRecord();
				}
				catch (Exception exception)
				{
					base.WriteFailure(exception);
				}
			}
		}
	}
}
