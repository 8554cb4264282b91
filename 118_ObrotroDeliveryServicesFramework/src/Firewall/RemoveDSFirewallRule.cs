/*
 * Removes a Windows Firewall rule by name for each pipeline record. The call runs inside a tracer
 * named from the verb and noun, and any exception is traced and reported as a non-terminating
 * error, so later records still run.
 */
using System;
using System.Management.Automation;
using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
using Obrotro.DeliveryServices.Framework.Deployment.Steps.Utilities;
using Obrotro.DeliveryServices.Framework.Diagnostics;

namespace Obrotro.DeliveryServices.Framework.Administration.Commands.Firewall
{
	/// <summary>
	///   Class for the Remove-DSFirewallRule cmdlet
	/// </summary>
	[Cmdlet(VerbsCommon.Remove, Noun, SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.Low)]
	public class RemoveDSFirewallRule : DSCmdletBase
	{
		public const string Noun = "DSFirewallRule";

		/// <summary>
		///   Gets or sets the RuleName parameter
		/// </summary>
		[Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true)]
		[ValidateNotNullOrEmpty]
		public string RuleName { get; set; }


		protected override void ProcessRecord()
		{
			// Builds the tracer name, e.g. "Remove_DSFirewallRule", from the verb and noun.
			string cmdletName = string.Format("{0}_{1}", VerbsCommon.Remove, Noun);

			using (CmdletTracer tracer = CreateCmdletTracer(cmdletName))
				try
				{
					WindowsFirewall.RemoveRuleByName(RuleName);
				}
				catch (Exception ex)
				{
					// The error id is the exception's full type name, and the cmdlet continues
					// with the next rule name.
					TraceLine("{0}-{1}: {2}", VerbsCommon.Remove, Noun, ex);
					var error = new ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.NotSpecified, null);
					WriteError(error);
				}
		}
	}
}
