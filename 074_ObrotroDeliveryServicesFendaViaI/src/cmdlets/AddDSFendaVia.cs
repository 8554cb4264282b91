/*
 * Defines the Add-DSFendaVia cmdlet, which runs its base class's web-feature add logic for the
 * FendaVia class id within a tracer scope.
 */
using System;
using System.Management.Automation;
using Obrotro.DeliveryServices.Framework.Diagnostics;
using Obrotro.DeliveryServices.Framework.Web.Deployment.Cmdlets;

namespace Obrotro.DeliveryServices.FendaVia.Installer.cmdlets
{
	[Cmdlet(VerbsCommon.Add, FendaViaConstants.Noun, SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.Low)]
	public class AddDsFendaVia : AddWebFeatureBase
	{
		public override Guid ClassId
		{
			get { return FendaViaConstants.ClassId; }
		}

		protected override void ProcessRecord()
		{
			using (CmdletTracer tracer = base.CreateCmdletTracer())
			{
				try
				{
					base.ProcessRecord();
				}
				catch (Exception exception)
				{
					// Exceptions go to WriteFailure instead of propagating directly, and the using
					// block still disposes the tracer.
					base.WriteFailure(exception);
				}
			}
		}
	}
}
