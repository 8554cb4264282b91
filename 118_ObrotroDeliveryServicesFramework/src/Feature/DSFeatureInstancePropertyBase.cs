using System;
using System.Management.Automation;
using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
using Obrotro.DeliveryServices.Framework.Feature.Exceptions;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
using Obrotro.DeliveryServices.Framework.Install;
using Obrotro.DeliveryServices.Framework.Interfaces;

namespace Obrotro.DeliveryServices.Framework.Administration.Commands.Feature
{
	/// <summary>
	///   Base class for DS feature instance property cmdlets
	/// </summary>
	public abstract class DSFeatureInstancePropertyBase : DSCmdletBase
	{
		/// <summary>
		/// Verb-less noun shared by the read-write and read-only property cmdlets; the keys cmdlet
		/// declares its own noun.
		/// </summary>
		protected const string FeatureInstancePropertyNoun = "DSFeatureInstanceProperty";
		protected const string FeatureInstanceReadOnlyPropertyNoun = "DSFeatureInstanceReadOnlyProperty";

		protected const string ParameterSetGuid = "ParameterSetGuid";
		protected const string ParameterSetInstance = "ParameterSetInstance";

		/// <summary>
		///   Get or set the Id for the feature instance
		/// </summary>
		[ValidateNotNullOrEmpty]
		[Parameter(Position = 0, Mandatory = true, ParameterSetName = ParameterSetGuid)]
		public Guid FeatureInstanceId { get; set; }

		/// <summary>
		///   Get or set the feature instance for which we are getting the property
		/// </summary>
		[ValidateNotNull]
		[Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true, ParameterSetName = ParameterSetInstance)]
		public IFeatureInstance FeatureInstance { get; set; }

		/// <summary>
		/// Resolves the target id from whichever parameter set was bound; a piped instance wins
		/// over FeatureInstanceId when both are set.
		/// </summary>
		protected Guid FeatureInstanceGuid
		{
			get
			{
				if (FeatureInstance != null) return FeatureInstance.Id;
				return FeatureInstanceId;
			}
		}

		/// <summary>
		/// Gets the feature instance specified by FeatureInstanceGuid, throwing an Exception if it is not found in the current controller
		/// </summary>
		/// <param name="fc">current framework controller</param>
		/// <returns>the feature instance specified by FeatureInstanceGuid</returns>
		/// <exception cref="FeatureInstanceNotFoundException">If the specified GUID was not found, this Exception will be thrown</exception>
		protected IFeatureInstance GetVerifiedFeatureInstance(IFrameworkController fc)
		{
			// The lookup goes through the controller even when an instance object was piped in, so
			// a stale instance with an id no longer registered fails here.
			IFeatureInstance instance = fc.GetInstance(FeatureInstanceGuid);
			if (instance == null)
			{
				// Turns a null lookup result into an exception so callers never have to handle a
				// missing instance themselves.
				throw new FeatureInstanceNotFoundException(FeatureInstanceGuid);
			}

			return instance;
		}
	}
}
