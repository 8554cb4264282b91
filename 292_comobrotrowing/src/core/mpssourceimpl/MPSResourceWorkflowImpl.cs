using com.obrotro.authentication.tokens;
using com.obrotro.wing.core.xmlclient.types;
using com.obrotro.wing.core.xmlclient.util;
using com.obrotro.wing.types;
using System.Collections.Generic;
using com.obrotro.wing.core.mpssource;
using PublicAPI.coreapi;

namespace com.obrotro.wing.core.mpssourceimpl
{
	/// <summary>
	/// Implementation of IMPSResourceWorkflow
	/// </summary>
	public class MPSResourceWorkflowImpl : IMPSResourceWorkflow, Behavior
	{
		private readonly MPSSourceImpl mpsSource;
		private readonly Resource resource;

		public MPSResourceWorkflowImpl(MPSSourceImpl mpsSource, Resource resource)
		{
			this.mpsSource = mpsSource;
			this.resource = resource;
		}

		public SubscriptionEventResponse PerformSubscriptionAction(Context env, SubscriptionAction action, string userQuestionResponse = null)
		{
			// Tokens are looked up by source name. With no token, the call fails before any farm
			// is contacted.
			var accessToken = env.getAccessToken(mpsSource.Name);
			if (accessToken == null)
			{
				throw new AccessTokenRequiredException("Access token required for subscription event transaction", mpsSource.Name, mpsSource, null);
			}
			//Since this object is bound to a particular resource we can just use the id at the source for the given resource.
			var resourceId = resource.GetIdAtSource();
			try
			{
				return mpsSource.FarmFacade.PerformSubscriptionAction(accessToken, resourceId, action, userQuestionResponse);
			}
			catch (TransactionStatusException tse)
			{
				handleTSException(tse, "subscription event transaction", accessToken);
				throw;
			}
		}

		public SubscriptionState GetSubscriptionState(Context env)
		{
			var accessToken = env.getAccessToken(mpsSource.Name);
			if (accessToken == null)
			{
				throw new AccessTokenRequiredException("Access token required for get subscription state transaction", mpsSource.Name, mpsSource, null);
			}
			//Since this object is bound to a particular resource we can just use the id at the source for the given resource.
			var resourceId = resource.GetIdAtSource();
			try
			{
				return mpsSource.FarmFacade.GetSubscriptionState(accessToken, resourceId, null, null);
			}
			catch (TransactionStatusException tse)
			{
				handleTSException(tse, "subscription state transaction", accessToken);
				throw;
			}
		}

		public List<SubscriptionState> GetSubscriptionStates(Context env)
		{
			var accessToken = env.getAccessToken(mpsSource.Name);
			if (accessToken == null)
			{
				throw new AccessTokenRequiredException("Access token required for get subscription states transaction", mpsSource.Name, mpsSource, null);
			}
			//Since this object is bound to a particular resource we can just use the id at the source for the given resource.
			var resourceId = resource.GetIdAtSource();
			try
			{
				return mpsSource.FarmFacade.GetSubscriptionStates(accessToken, resourceId);
			}
			catch (TransactionStatusException tse)
			{
				handleTSException(tse, "subscription states transaction", accessToken);
				throw;
			}
		}

		public bool IsWorkflowSupported()
		{
			try
			{
				return mpsSource.FarmFacade.IsWorkflowSupported();
			}
			catch (TransactionStatusException tse)
			{
				// This query takes no context, so no token is available and null is passed on to
				// the access token conversion.
				handleTSException(tse, "workflow supported transaction", null);
				throw;
			}
		}

		/// <summary>
		/// Always throws, so the "throw;" after each call is never reached; it is there only so the
		/// calling methods compile without a return value. The checks run in order: operation not
		/// permitted, then the not-found errors, then access token errors, then a generic
		/// SourceIOException.
		/// </summary>
		private void handleTSException(TransactionStatusException tse, string operation, AccessToken accessToken)
		{
			if (tse.ErrorId == "OperationNotPermitted")
			{
				throw new UnsupportedResourceOperationException("Resource does not permit this operation", resource.GetId(), tse);
			}
			// "AccessDeniedToUser" is checked before the access token conversion, so it is
			// reported as a missing resource rather than as an access token error.
			if (tse.ErrorId == "ResourceNotFound" || tse.ErrorId == "ResourceUnavailable" || tse.ErrorId == "AccessDeniedToUser")
			{
				throw new NoSuchResourceException("Could not find resource", resource.GetId(), tse);
			}
			AccessTokenException ae = AccessStatusConverter.convertToException(tse, "Access token exception in " + operation, accessToken, mpsSource.Name, mpsSource, mpsSource);
			if (ae != null)
			{
				throw ae;
			}
		    throw new SourceIOException(tse);
		}
	}
}
