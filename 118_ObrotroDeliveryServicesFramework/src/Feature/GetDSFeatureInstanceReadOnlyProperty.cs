using System;
using System.Diagnostics;
using System.Management.Automation;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
using Obrotro.DeliveryServices.Framework.Install;
using Obrotro.DeliveryServices.Framework.Interfaces;

namespace Obrotro.DeliveryServices.Framework.Administration.Commands.Feature
{
	/// <summary>
	///   This cmdlet gets a read only feature instance property
	/// </summary>
	[Cmdlet(VerbsCommon.Get, FeatureInstanceReadOnlyPropertyNoun, SupportsShouldProcess = false)]
	public class GetDSFeatureInstanceReadOnlyProperty : DSFeatureInstancePropertyBase
	{
		/// <summary>
		///   Gets or sets the key to use to retrieve a property
		/// </summary>
		[Parameter(Position = 1, Mandatory = true)]
		[ValidateNotNullOrEmpty]
		public string Key { get; set; }

		protected override void ProcessRecord()
		{
			try
			{
				// The controller is fetched per record, so each piped instance is checked against
				// the current registry state.
				IFrameworkController fc = DSRegistry.GetRegistry().FrameworkController;
				IFeatureInstance instance = GetVerifiedFeatureInstance(fc);

				// get the read only data property from our read only instance data dictionary
				string value = instance.ReadOnlyData.ContainsKey(Key) ? instance.ReadOnlyData[Key] : null;
				// A key missing from ReadOnlyData writes null to the pipeline instead of raising
				// an error.
				WriteObject(value);
			}
			catch (Exception ex)
			{
				Trace.WriteLine(ex);
				// Any failure, including an unknown instance id, becomes a non-terminating error
				// so later pipeline records are still processed.
				ErrorRecord error = new ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.NotSpecified, null);
				WriteError(error);
			}
		}
	}
}
