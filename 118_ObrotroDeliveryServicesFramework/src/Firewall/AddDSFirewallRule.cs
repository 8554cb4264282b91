using System;
using System.Management.Automation;
using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
using Obrotro.DeliveryServices.Framework.Deployment.Steps.Utilities;
using Obrotro.DeliveryServices.Framework.Diagnostics;

namespace Obrotro.DeliveryServices.Framework.Administration.Commands.Firewall
{
	/// <summary>
	///   Class for the Add-DSFirewallRule cmd let
	/// </summary>
	[Cmdlet(VerbsCommon.Add, Noun, SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.Low)]
	public class AddDSFirewallRule : DSCmdletBase
	{
		public const string Noun = "DSFirewallRule";

		/// <summary>
		///   Gets or sets the RuleName parameter of the cmdlet
		/// </summary>
		[Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true)]
		[ValidateNotNullOrEmpty]
		public string RuleName { get; set; }


		/// <summary>
		///   Gets or sets the Description parameter of the cmdlet
		/// </summary>
		[Parameter(Position = 1, Mandatory = true, ValueFromPipeline = true)]
		[ValidateNotNull]
		public string Description { get; set; }


		/// <summary>
		///   Gets or sets the ApplicationPath parameter of the cmdlet
		/// </summary>
		[Parameter(Position = 2, Mandatory = true, ValueFromPipeline = true)]
		[ValidateNotNull]
		public string ApplicationPath { get; set; }


		protected override void ProcessRecord()
		{
			// Produces a trace name such as "Add_DSFirewallRule".
			string cmdletName = string.Format("{0}_{1}", VerbsCommon.Add, Noun);

			using (CmdletTracer tracer = CreateCmdletTracer(cmdletName))
				try
				{
					// Adds a program-based allow rule. The cmdlet does no duplicate check of its
					// own, so a repeated call with the same name is left to WindowsFirewall.
					WindowsFirewall.AddAllowProgramRule(RuleName, Description, ApplicationPath);
				}
				catch (Exception ex)
				{
					// Failures become non-terminating errors so piped rule names continue to be
					// processed.
					TraceLine("{0}-{1}: {2}", VerbsCommon.Add, Noun, ex);
					var error = new ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.NotSpecified, null);
					WriteError(error);
				}
		}
	}
}
