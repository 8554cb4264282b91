using System;
using System.Diagnostics;
using System.Management.Automation;
using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
using Obrotro.DeliveryServices.Framework.Install;
using Obrotro.DeliveryServices.Framework.Interfaces;

namespace Obrotro.DeliveryServices.Framework.Administration.Commands.Framework
{
	/// <summary>
	/// This class is the base class for the DSFrameworkProperty cmdlets
	/// </summary>
	public abstract class DSFrameworkPropertyBase : DSCmdletBase
	{
		protected const string FrameworkPropertyNoun = "DSFrameworkProperty";
	}

	/// <summary>
	///   Gets the Framework Controller
	/// </summary>
	[Cmdlet(VerbsCommon.Get, FrameworkNoun, SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.Low)]
	public class GetDSFrameworkController : DSCmdletBase
	{
		private const string FrameworkNoun = "DSFrameworkController";

		protected override void ProcessRecord()
		{
			try
			{
				// Writes the live controller object itself, so callers can read or change it
				// directly.
				WriteObject(DSRegistry.GetRegistry().FrameworkController);
			}
			catch (Exception ex)
			{
				TraceLine("Get-DSFrameworkController: {0}", ex);
				var error = new ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.NotSpecified, null);
				WriteError(error);
			}
		}
	}

	/// <summary>
	/// This cmdlet gets all of the framework property keys 
	/// </summary>
	[Cmdlet(VerbsCommon.Get, FrameworkPropertyKeysNoun, SupportsShouldProcess = false)]
	public class GetDSFrameworkPropertyKeys : DSCmdletBase
	{
		private const string FrameworkPropertyKeysNoun = "DSFrameworkPropertyKeys";

		protected override void ProcessRecord()
		{
			try
			{
				IFrameworkController fc = DSRegistry.GetRegistry().FrameworkController;

				// Enumerated so each property name is emitted separately.
				WriteObject(fc.FrameworkPropertyNames, true);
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
	/// This cmdlet gets framework properties
	/// </summary>
	[Cmdlet(VerbsCommon.Get, FrameworkPropertyNoun, SupportsShouldProcess = false)]
	public class GetDSFrameworkProperty : DSFrameworkPropertyBase
	{
		/// <summary>
		/// Gets or sets the key used to get the framework property
		/// </summary>
		[ValidateNotNullOrEmpty]
		[Parameter(Position = 1, Mandatory = true)]
		public string Key { get; set; }

		protected override void ProcessRecord()
		{
			try
			{
				IFrameworkController fc = DSRegistry.GetRegistry().FrameworkController;

				// The missing-key result, null or exception, comes from GetFrameworkProperty; an
				// exception here becomes a non-terminating error.
				string value = fc.GetFrameworkProperty(Key);
				WriteObject(value);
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
