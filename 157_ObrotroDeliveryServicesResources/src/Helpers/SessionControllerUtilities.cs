namespace Obrotro.DeliveryServices.ResourcesCommon.Web.Helpers
{
	using System;
	using System.Diagnostics.CodeAnalysis;
	using System.Linq;

	using Obrotro.DeliveryServices.CoreUtilities;
	using Obrotro.DeliveryServices.Diagnostics;
	using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects;
	using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.SessionResult;
	using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.SessionState;
	using Obrotro.DeliveryServices.ResourcesCommon.Models;
	using Obrotro.DeliveryServices.ResourcesCommon.Models.SessionResult;
	using Obrotro.DeliveryServices.ResourcesCommon.Models.SessionState;
	using LaunchIcaDto = Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.SessionState.LaunchIcaDto;

	/// <summary>
	///     Utility methods for controllers related to sessions.
	/// </summary>
	public static class SessionControllerUtilities
	{
		#region Constants and Fields

		/// <summary>
		///     The tracer.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields")]
		[SuppressMessage("Microsoft.StyleCop.CSharp.DocumentationRules", "SA1401:FieldsMustBePrivate", 
			Justification = "This is a Tracer, not an instance field")]
		private static readonly Tracer Tracer = TraceHelper.Tracer;

		#endregion

		#region Public Methods

		/// <summary>
		/// Converts a session state to a session state DTO instance.
		/// </summary>
		/// <param name="sessionState">The session state.</param>
		/// <returns>The session state DTO instance.</returns>
		public static SessionStateDto ConvertToDto(SessionState sessionState)
		{
			// The session state must not be null; its enumeration type is always mapped, even when
			// there are no sessions.
			SessionStateDto result = new SessionStateDto { Enumeration = ConvertToDto(sessionState.EnumerationType) };

			// With null Sessions the DTO's Sessions is left at its default rather than set to an
			// empty list.
			if (sessionState.Sessions != null)
			{
				result.Sessions =
					sessionState.Sessions.Select(session => ConvertToDto(session)).ToList();
			}

			return result;
		}

		/// <summary>
		/// Converts a session result to a session result DTO instance.
		/// </summary>
		/// <param name="sessionResults">The session results.</param>
		/// <returns>The session result DTO instance.</returns>
		public static SessionResultDto ConvertToDto(SessionResult sessionResults)
		{
			// Only the status is copied into the DTO.
			return new SessionResultDto { Status = ConvertToDto(sessionResults.Status) };
		}

		/// <summary>
		/// Converts the session result status to the corresponding status DTO value.
		/// </summary>
		/// <param name="sessionResultStatus">The session result status.</param>
		/// <returns>The session result status DTO.</returns>
		public static SessionResultStatusDto ConvertToDto(SessionResultStatus sessionResultStatus)
		{
			switch (sessionResultStatus)
			{
				case SessionResultStatus.Success:
					return SessionResultStatusDto.Success;
				case SessionResultStatus.Failed:
					return SessionResultStatusDto.Failed;
				case SessionResultStatus.RetryNeeded:
					return SessionResultStatusDto.RetryNeeded;
				// An unknown status is downgraded to Failed so callers never see an undefined
				// value.
				default:
					Tracer.WriteWarning("Unknown SessionResultStatus value: {0}", sessionResultStatus);
					return SessionResultStatusDto.Failed;
			}
		}

		/// <summary>
		/// Converts a enumeration type to enumeration type result as a DTO instance.
		/// </summary>
		/// <param name="enumerationType">Type of the enumeration.</param>
		/// <returns>The enumeration type result as a DTO instance.</returns>
		public static EnumerationResultTypeDto ConvertToDto(EnumerationType enumerationType)
		{
			switch (enumerationType)
			{
				case EnumerationType.Full:
					return EnumerationResultTypeDto.Full;
				case EnumerationType.FullWithFallback:
					return EnumerationResultTypeDto.FullWithFallback;
				case EnumerationType.HostedResourceCacheOnly:
					return EnumerationResultTypeDto.HostedResourceCacheOnly;
				// An unknown enumeration type falls back to FullWithFallback, matching the default
				// listed among the known values.
				default:
					Tracer.WriteWarning("Unknown EnumerationType value: {0}", enumerationType);
					return EnumerationResultTypeDto.FullWithFallback;
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Converts the session to a session DTO instance.
		/// </summary>
		/// <param name="session">The session.</param>
		/// <returns>The equivalent session DTO instance.</returns>
		public static SessionDto ConvertToDto(Session session)
		{
			SessionDto sessionDto = new SessionDto
				                        {
					                        Id = session.Id, 
					                        ServerType = session.ServerType,
					                        LaunchIca = session.LaunchIcaUrl != null ? new LaunchIcaDto() { Url = session.LaunchIcaUrl } : null,
					                        InitialApp = session.InitialApp,
					                        InitialAppResourceAggregated = session.InitialAppResourceAggregated,
					                        InitialAppResourceId = session.InitialAppResourceId,
					                        PublisherName = session.PublisherName
				                        };
			return sessionDto;
		}

		#endregion
	}
}
