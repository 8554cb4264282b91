using System;
using System.Diagnostics;
using System.Management.Automation;
using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
using Obrotro.DeliveryServices.Framework.Install;
using Obrotro.DeliveryServices.Framework.Interfaces;

namespace Obrotro.DeliveryServices.Framework.Administration.Commands.Framework
{
	/// <summary>
	/// Base class for the DSReplicatedFolder cmdlets
	/// </summary>
	public abstract class DSReplicatedFolderBase : DSCmdletBase
	{
		protected const string ReplicatedFolderNoun = "DSReplicatedFolder";
	}

	/// <summary>
	/// This cmdlet removes a replicated folder from the framework controller's list of those folders,
	/// and saves the framework controller's configuration after the removal
	/// </summary>
	[Cmdlet(VerbsCommon.Remove, ReplicatedFolderNoun, SupportsShouldProcess = false)]
	public class RemoveDSReplicatedFolder : DSReplicatedFolderBase
	{
		/// <summary>
		/// An empty or null folder value is rejected before the controller is touched.
		/// </summary>
		[ValidateNotNullOrEmpty]
		[Parameter(Position = 1, Mandatory = true)]
		public string Value { get; set; }

		protected override void ProcessRecord()
		{
			using (var tracer = CreateCmdletTracer())
				try
				{
					IFrameworkController fc = DSRegistry.GetRegistry().FrameworkController;

					// The change is persisted only by the Save call that follows; if removal
					// throws, nothing is saved.
					fc.RemoveReplicatedFolder(Value);
					fc.Save();
				}
				catch (Exception ex)
				{
					Trace.WriteLine(ex);
					var error = new ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.NotSpecified, null);
					WriteError(error);
				}
		}
	}

	/// <summary>
	/// This cmdlet gets the names of replicated folders for the controller
	/// </summary>
	[Cmdlet(VerbsCommon.Get, ReplicatedFolderNamesNoun, SupportsShouldProcess = false)]
	public class GetDSReplicatedFolderNames : DSCmdletBase
	{
		private const string ReplicatedFolderNamesNoun = "DSReplicatedFolderNames";

		protected override void ProcessRecord()
		{
			try
			{
				IFrameworkController fc = DSRegistry.GetRegistry().FrameworkController;

				// Enumerated so each folder name is written as a separate pipeline object.
				WriteObject(fc.ReplicatedFolderNames, true);
			}
			catch (Exception ex)
			{
				Trace.WriteLine(ex);
				var error = new ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.NotSpecified, null);
				WriteError(error);
			}
		}
	}
}
