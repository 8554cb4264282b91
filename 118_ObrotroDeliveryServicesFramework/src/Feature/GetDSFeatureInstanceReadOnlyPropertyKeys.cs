/*
 * Writes every key of one feature instance's read-only data to the pipeline. The instance is found
 * by Guid or piped instance, and a missing instance or other failure becomes a non-terminating
 * error.
 */
using System;
using System.Diagnostics;
using System.Management.Automation;

namespace Obrotro.DeliveryServices.Framework.Administration.Commands.Feature
{
	/// <summary>
	///   This Cmdlet returns Keys for the read only data
	/// </summary>
	[Cmdlet(VerbsCommon.Get, FeatureInstancePropertyKeysNoun, SupportsShouldProcess = false)]
	public class GetDSFeatureInstanceReadOnlyPropertyKeys : DSFeatureInstancePropertyBase
	{
		private const string FeatureInstancePropertyKeysNoun = "DSFeatureInstanceReadOnlyPropertyKeys";

		protected override void ProcessRecord()
		{
			try
			{
				var fc = Install.DSRegistry.GetRegistry().FrameworkController;
				var instance = GetVerifiedFeatureInstance(fc);

				// The true flag enumerates the key collection, so each key is written as its own
				// pipeline object.
				WriteObject(instance.ReadOnlyData.Keys, true);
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
