/*
 * Exposes the local cluster-join operations over WCF: start a join, read the join status and read
 * the passcode. Each operation first checks version compatibility and authorization. On success it
 * delegates to the ServiceController taken from the IoC container. On denial it returns a Rejected
 * response carrying the unauthorized-request message.
 */
using System;
using System.ServiceModel;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.ClusterService.Contract;
using Obrotro.DeliveryServices.ClusterService.Service.Properties;
using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.Configuration.Model;
using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHostingApi;
using Obrotro.DeliveryServices.Wcf.Configuration;
using Obrotro.DeliveryServices.Wcf.Configuration.Helpers;
using Obrotro.DeliveryServices.Framework.Abstractions ;

namespace Obrotro.DeliveryServices.ClusterService.Service
{
	#region ServiceLocalImpl

	/// <summary>
	/// One instance serves every call, and Single concurrency makes calls through this service run
	/// one at a time.
	/// </summary>
	[ServiceBehavior(ConcurrencyMode = ConcurrencyMode.Single, InstanceContextMode = InstanceContextMode.Single, IncludeExceptionDetailInFaults = true)]
	public class ServiceLocalImpl: IClusterJoinLocal, IWcfServiceControl
	{
		/// <summary>
		/// Common version shared between client and service
		/// </summary>
		static private Version LocalPlatformVersion { get; set; }

		public ServiceLocalImpl(ServiceControlSettings settings)
		{
			Logger.TraceVerbose("[ServiceLocalImpl::Initialize] Initializing");

			// LocalPlatformVersion is static, so each construction overwrites the value that all
			// instances compare incoming headers against.
			LocalPlatformVersion = FrameworkControllerBase.FrameworkVersion;

			Settings = settings;
			// The Authorizer is built from the endpoint settings, so settings must be non-null by
			// this point.
			Authorizer = new Authorizer(Settings.Endpoint);
			
			// Must run before the resolve below; SetupIoC populates the container only once per
			// process, and later constructions get the same registered ServiceController.
			IoCHelper.Instance.SetupIoC();
			ServiceController= IoC.Resolve<ServiceController>();
		}

		/// <summary>
		/// Security audit verification
		/// </summary>
		Authorizer Authorizer { get; set; }

		/// <summary>
		/// Service operations container
		/// </summary>
		ServiceController ServiceController { get; set; }
        		
		/// <summary>
		/// Start joining a cluster and return the status
		/// </summary>
		public ClusterResponse StartJoinCluster(ClusterJoinRequest joinRequest)
		{
			Logger.TraceVerbose("[ServiceLocalImpl::StartJoinCluster] Verifying access");

			// A denied caller gets a Rejected response rather than a fault.
			if (!IsAuthorizedAccess())
			{
				Logger.TraceError("[ServiceLocalImpl::StartJoinCluster] Access denied");

				return new ClusterJoinResponse
				{           
					StatusMessage = Resources.UnauthorizedRequest_Error_StatusMessage,
					Status = ClusterJoinStatus.Rejected
				};
			}

			// Start the join cluster process and send back status
			return ServiceController.StartJoinCluster(joinRequest);
		}
		
		/// <summary>
		/// Get the state for the service
		/// </summary>
		public ClusterJoinResponse GetJoinStatus()
		{
			if (!IsAuthorizedAccess())
			{
				Logger.TraceError("[ServiceLocalImpl::GetJoinStatus] Access denied");

				return new ClusterJoinResponse
				{   
					StatusMessage = Resources.UnauthorizedRequest_Error_StatusMessage,
					Status = ClusterJoinStatus.Rejected
				};
			}
			return ServiceController.GetJoinStatus();
		}
		
		/// <summary>
		/// Get the passcode state
		/// </summary>
		public ClusterPasscodeResponse GetPasscode()
		{
			Logger.TraceVerbose("[ServiceLocalImpl::GetPasscode] Verifying access");

			if (!IsAuthorizedAccess())
			{
				Logger.TraceError("[ServiceLocalImpl::GetPasscode] Access denied");
				return new ClusterPasscodeResponse
				{
					StatusMessage = Resources.UnauthorizedRequest_Error_StatusMessage,
					Status = ClusterJoinStatus.Rejected
				};
			}
			return ServiceController.GetPasscode();
		}

		/// <summary>
		/// Only a failed Demand yields false. OperationContext.Current exists only during a WCF
		/// call, so this works only from service operations. An exception from the version check is
		/// not caught here and reaches the caller instead of a Rejected response.
		/// </summary>
		private bool IsAuthorizedAccess()
		{
			ServiceUtilities.VerifyVersionCompatibility(LocalPlatformVersion, OperationContext.Current.IncomingMessageHeaders);

			try
			{
				// Denial is signalled by a throw, and any exception type is treated as denied.
				Authorizer.Demand();
			}
			catch (Exception exp)
			{
				Logger.TraceError("[ServiceLocalImpl::IsAuthorizedAccess] Access denied, {0}", exp);
				return false;
			}
			Logger.TraceVerbose("[ServiceLocalImpl::IsAuthorizedAccess] Access permitted");
			return true;
		}

		public ServiceControlSettings Settings { get; private set; }

		public void OnStopping()
		{
		}

		public void OnServiceHostCreated(ServiceHost host)
		{
			Logger.TraceVerbose("[ServiceLocalImpl::OnServiceHostCreated] WCF service is {0} enabled", Settings.Enabled ? "" : " not");

			// The endpoint is added whether or not Settings.Enabled is true; the flag only changes
			// the log text above.
			host.AddServiceEndpoint(typeof(IClusterJoinLocal), Settings.Endpoint.GetBinding(), Settings.Endpoint.Uri);
			host.IncludeExceptionDetailInFaults(false);
			host.ApplyThrottling(Settings.Endpoint.ThrottlingSettings);
		}

		/// <summary>
		/// No work here; all initialization happens in the constructor.
		/// </summary>
		public void OnCreated(ServiceControlSettings serviceControlSettings)
		{
		}	
	}

	#endregion
}
