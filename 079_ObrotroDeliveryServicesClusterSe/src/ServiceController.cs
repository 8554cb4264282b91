/*
 * Runs both sides of a two-machine cluster join. On the joiner, a local start request queues
 * background work that calls the authorizer's service methods through one proxy in a fixed order:
 * authorize with the passcode, fetch details with the returned security code, configure locally,
 * then confirm. It then polls until the authorizer calls back. On the authorizer, those same
 * methods check the joiner's identity, the passcode or security code, and the current state, and a
 * queued work item adds the joiner as a cluster member and reports the outcome to the joiner.
 * Static fields hold one process-wide state and status guarded by a single lock, while the
 * passcode, security code and attempt count belong to each instance.
 */
namespace Obrotro.DeliveryServices.ClusterService.Service
{
    using System;
    using System.Linq;
    using System.Security.Cryptography.X509Certificates;
    using System.Threading;

    using Obrotro.DeliveryServices.Admin.Utils;
    using Obrotro.DeliveryServices.Admin.Utils.Certificates;
    using Obrotro.DeliveryServices.ClusterService.ClientProxy;
    using Obrotro.DeliveryServices.ClusterService.Contract;
    using Obrotro.DeliveryServices.ClusterService.PowerShell.DeploymentSteps;
    using Obrotro.DeliveryServices.ClusterService.Service.Properties;
    using Obrotro.DeliveryServices.Framework.Utilities;
    
    /// <summary>
    /// Implements both the remote contract called by the other machine and the local contract
    /// called on this machine. Most failure paths leave serviceState at Failure, which neither
    /// StartJoinCluster nor DoAuthorization accepts. In the shown code, only the static constructor
    /// calls Reset to bring the state back to Idle.
    /// </summary>
    public class ServiceController : IClusterJoin, IClusterJoinLocal
    {
        /// <summary>
        /// Maximum number of attempts to given join passcode (2 retries)
        /// </summary>
        const int MaxAttempts = 3;

        /// <summary>
        /// Time to wait for authorizer setup to complete
        /// </summary>
        const int AuthorizerConfigurationWaitTimeMillis = 300000; // 5 min

        /// <summary>
        /// The object used to synchronize the service state 
        /// </summary>
        static readonly object LockObject = new object();

        /// <summary>
        /// The join passcode (instance specific)
        /// </summary>
        readonly string passcode;

        /// <summary>
        /// The security code (instance specific)
        /// </summary>
        string securityCode;

        /// <summary>
        /// The attempts left to join on this service (instance specific)
        /// </summary>
        int attemptsLeft;

        /// <summary>
        /// Holds the basic status for the host
        /// </summary>
        static readonly ClusterJoinResponse JoinStatus = new ClusterJoinResponse();

        /// <summary>
        /// Hostname of the Joiner
        /// </summary>
        static ServerInfo joinerInfo;

        /// <summary>
        /// join process state
        /// </summary>
        static ServiceState serviceState;

        /// <summary>
        /// Passed, together with the open and close values below, to every CreateProxyInstance call
        /// in this class, for both the proxy to the authorizer and the one back to the joiner.
        /// </summary>
        readonly static TimeSpan proxySendTimeout = TimeSpan.FromMinutes(10);
        readonly static TimeSpan proxyOpenTimeout = TimeSpan.FromMinutes(2);
        readonly static TimeSpan proxyCloseTimeout = TimeSpan.FromMinutes(2);
        
        /// <summary>
        /// Initializes static members of the <see cref="ServiceController" /> class. 
        /// </summary>
        static ServiceController()
        {
            // Runs once before the first instance or static access, so the shared state starts at
            // Idle and GetJoinStatus has a status message even before any join starts.
            Reset();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceController" /> class.
        /// </summary>
        public ServiceController()
        {
            Logger.TraceVerbose("[ServiceController::ctor()] Initializing");
            // Both dependencies are resolved again for every instance, including the extra
            // controllers created inside the queued work items.
            this.ServiceHelper = IoC.Resolve<ServiceHelper>();
            ProxyFactory = IoC.Resolve<IClientProxyFactory>();

            // Each instance gets its own passcode, and DoAuthorization compares against the
            // passcode of the instance serving that call. A passcode handed out by GetPasscode
            // therefore only matches when the same instance later handles DoAuthorization.
            passcode = this.ServiceHelper.GenerateNewPasscode();
            // Counted down by each wrong passcode in DoAuthorization; the starting value of 3
            // gives one first try and two retries before Failure.
            attemptsLeft = MaxAttempts;
        }

        /// <summary>
        /// Sets the state back to Idle
        /// </summary>
        protected static void Reset()
        {
            // Clearing joinerInfo also removes the same-joiner restriction, so the next request
            // from any host is accepted again.
            serviceState = ServiceState.Idle;
            joinerInfo = null;
            JoinStatus.Status = ClusterJoinStatus.ServiceIdle;
            JoinStatus.StatusMessage = Resources.ServiceIdle_StatusMessage;
        }

        /// <summary>
        /// Gets the join service helper instance. Exposed this way for Mock testing.
        /// </summary>
        private ServiceHelper ServiceHelper { get; set; }

        /// <summary>
        /// Gets the client proxy factory of the instance
        /// </summary>
        private IClientProxyFactory ProxyFactory { get; set; }

        #region Service Methods

        /// <summary>
        /// Start to join this deployment to a cluster, forcing this system to use the given passcode for this join operation
        /// </summary>
        /// <param name="joinRequest">The parameters needed to start the join</param>
        /// <returns>The current status of the join process</returns>
        public ClusterResponse StartJoinCluster(ClusterJoinRequest joinRequest)
        {
            // Argument checks run before the lock is taken, so a malformed request throws without
            // touching the shared state or status.
            if (joinRequest == null)
            {
                throw new ArgumentNullException("joinRequest");
            }
            if (joinRequest.Authorizer == null)
            {
                throw new ArgumentNullException("joinRequest.Authorizer");
            }
            if (joinRequest.Joiner == null)
            {
                throw new ArgumentNullException("joinRequest.Joiner");
            }
            // IsNullOrEmpty also rejects an empty passcode, reported with the same
            // ArgumentNullException as a null one.
            if (String.IsNullOrEmpty(joinRequest.Passcode))
            {
                throw new ArgumentNullException("joinRequest.Passcode");
            }

            Logger.TraceInfo("[ServiceController::StartJoinCluster] Request from {0} ({1}) to join cluster on {2} ({3})",
                              joinRequest.JoinerHostName, joinRequest.JoinerMachineName,
                              joinRequest.AuthorizerHostName, joinRequest.AuthorizerMachineName);

            ClusterResponse response = new ClusterResponse();

            // The lock is held through StartExecuteJoinCluster, so serviceState is already
            // JoinInitiated before any other caller can test it. A second start request therefore
            // lands in the rejection branch below.
            lock (LockObject)
            {
                // Reset the service to accept join initiation
                if (serviceState != ServiceState.Idle && serviceState != ServiceState.PasscodeMismatch)
                {
                    // Every state except Idle and PasscodeMismatch, including Failure, Success and
                    // each in-progress state, refuses a new start, and the refusal leaves the
                    // shared status untouched.
                    Logger.TraceError("[ServiceController::StartJoinCluster] Start join requested by {0} when already active", joinRequest.JoinerHostName);
                    response.Status = ClusterJoinStatus.Error;
                    response.StatusMessage = Resources.ServiceNotIdle_Error_StatusMessage;

                    return response;
                }
                else if (serviceState == ServiceState.PasscodeMismatch && joinerInfo != null)
                {
                    // Check we are agreeing to join the same server we're already working with
                    if (!joinerInfo.Hostname.Equals(joinRequest.JoinerHostName) || !joinerInfo.MachineName.Equals(joinRequest.JoinerMachineName))
                    {
                        // Reached only after a passcode mismatch with a recorded joiner: a retry
                        // must name the same hostname and machine name. In Idle, or with
                        // joinerInfo null, any joiner is accepted.
                        Logger.TraceError("[ServiceController::StartJoinCluster] Start join requested by different Joiner {0}, expected {1}", joinRequest.JoinerHostName, joinerInfo.Hostname);
                        response.Status = ClusterJoinStatus.Error;
                        response.StatusMessage = Resources.UnauthorizedRequest_Error_StatusMessage;

                        return response;
                    }
                }
                // Records this machine's own joiner identity. After a passcode mismatch, the retry
                // check above then compares against it, and ConfirmSetupComplete formats its
                // success message from its hostname.
                joinerInfo = joinRequest.Joiner;
                
                // Returns as soon as the work is queued; the response only reports initiation, and
                // the real outcome must be read later through GetJoinStatus.
                response = StartExecuteJoinCluster(joinRequest);
            }

            return response;
        }

        /// <summary>
        /// Checks the status of an ongoing join process
        /// </summary>
        /// <returns>The current status of the join process</returns>
        public ClusterJoinResponse GetJoinStatus()
        {
            lock (LockObject)
            {
                // joinerInfo is null while Idle, and after a Reset, so the reported hostname is
                // null then.
                String joinHostName = ((joinerInfo == null) ? null : joinerInfo.Hostname);

                Logger.TraceVerbose("[ServiceController::GetJoinStatus] {0} {1} {2}", JoinStatus.Status, JoinStatus.StatusMessage, joinHostName);

                // Builds a new object from values read under the lock, so the returned status and
                // message belong to the same moment. Later assignments to the shared JoinStatus do
                // not alter what the caller holds.
                return new ClusterJoinResponse(JoinStatus.StatusMessage, JoinStatus.Status, joinHostName);
            }
        }

        /// <summary>
        /// Returns the passcode created for this service to allow the joiner to join
        /// </summary>
        /// <returns>The Passcode for joining</returns>
        public ClusterPasscodeResponse GetPasscode()
        {
            // Takes no lock and changes no state; repeated calls on the same instance return the
            // same passcode because it is fixed in the constructor.
            Logger.TraceVerbose("[ServiceController::GetPasscode] Returning");
            return new ClusterPasscodeResponse()
                       {
                           Passcode = this.passcode,
                           StatusMessage = Resources.AuthorizerPasscode_StatusMessage,
                           Status = ClusterJoinStatus.AuthPasscodeProvided,
                       };
        }

        /// <summary>
        /// Does the initial authorization between the two services
        /// </summary>
        /// <param name="clusterRequest">The authorization request</param>
        /// <returns>The response to the authorization request</returns>
        public ClusterAuthorizationResponse DoAuthorization(ClusterAuthorizationRequest clusterRequest)
        {
            // Validation happens outside the lock, so bad requests throw before any attempt is
            // counted or state is changed.
            if (clusterRequest == null)
            {
                throw new ArgumentNullException("clusterRequest");
            }
            if (clusterRequest.Joiner == null)
            {
                throw new ArgumentNullException("clusterRequest.Joiner");
            }
            if (String.IsNullOrEmpty(clusterRequest.Passcode))
            {
                throw new ArgumentNullException("clusterRequest.Passcode");
            }

            Logger.TraceInfo("[ServiceController::DoAuthorization] Request from {0} ({1})",
            clusterRequest.JoinerHostName,
            clusterRequest.JoinerMachineName);

            ClusterAuthorizationResponse response = new ClusterAuthorizationResponse();

            lock (LockObject)
            {
                // On the authorizer, joinerInfo is set either by a successful authorization or by
                // the first wrong passcode. From then on, only the same hostname and machine name
                // get past this check.
                if (joinerInfo != null)
                {
                    // Check we are agreeing to join the same server we're already working with
                    if (!joinerInfo.Hostname.Equals(clusterRequest.JoinerHostName) || !joinerInfo.MachineName.Equals(clusterRequest.JoinerMachineName))
                    {
                        Logger.TraceError("[ServiceController::DoAuthorization] Authorization attempted by different Joiner {0}, expected {1}", clusterRequest.JoinerHostName, joinerInfo.Hostname);
                        response.Status = ClusterJoinStatus.Error;
                        response.StatusMessage = Resources.UnauthorizedRequest_Error_StatusMessage;

                        return response;
                    }
                }

                // Authorization is only taken while Idle or after a mismatch. Once Failure is set,
                // including after the third wrong passcode or a duplicate joiner, every later
                // attempt stops here.
                if (serviceState != ServiceState.Idle && serviceState != ServiceState.PasscodeMismatch)
                {
                    Logger.TraceError("[ServiceController::DoAuthorization] Authorization in incorrect state {0}", serviceState);
                    response.Status = ClusterJoinStatus.Error;
                    response.StatusMessage = Resources.ServiceNotIdle_Error_StatusMessage;

                    return response;
                }

                // Uses String.Equals(string), an ordinal, case-sensitive comparison against this
                // instance's passcode.
                if (clusterRequest.Passcode.Equals(passcode))
                {
                    Logger.TraceVerbose("[ServiceController::DoAuthorization] Passcodes Match");

                    // Check to make sure this Joiner can be added to the cluster
                    try
                    {
                        // The duplicate check runs before joinerInfo or the state is changed, so a
                        // joiner whose hostname is already a cluster member never becomes
                        // Authorized.
                        if (!IsServerUnique(clusterRequest.Joiner))
                        {
                            // Don't throw an exception because we can beat this by hitting the authorizer with a local request
                            string errorMessage = String.Format(Resources.JoinFailedJoinerDuplicated_Error_StatusMessage, clusterRequest.JoinerHostName);
                            Logger.TraceError("[ServiceController::DoAuthorization] {0}", errorMessage);
                            // Failure, rather than PasscodeMismatch, means no later
                            // DoAuthorization or StartJoinCluster is accepted by this process.
                            serviceState = ServiceState.Failure;
                            JoinStatus.Status = response.Status = ClusterJoinStatus.Error;
                            JoinStatus.StatusMessage = response.StatusMessage = errorMessage;
                            
                            return response;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception from the membership lookup in IsServerUnique is treated
                        // like a refused join: the state becomes Failure and the caller is pointed
                        // at the authorizer's event log.
                        Logger.TraceError("[ServiceController::DoAuthorization] Exception authorizing: {0}", ex);
                        Logger.LogAuthorizationException(ex);

                        // Set the error state here
                        serviceState = ServiceState.Failure;
                        JoinStatus.Status = response.Status = ClusterJoinStatus.Error;
                        JoinStatus.StatusMessage = response.StatusMessage = Resources.JoinFailedReferToAuthorizerEventLog_Error_StatusMessage;
                        
                        return response;
                    }

                    // Pins the authorized joiner, so GetClusterDetails and ConfirmJoinerSetup
                    // reject any other hostname or machine name.
                    joinerInfo = clusterRequest.Joiner;

                    serviceState = ServiceState.Authorized;

                    JoinStatus.Status = response.Status = ClusterJoinStatus.AuthorizerAuthorized;
                    JoinStatus.StatusMessage = response.StatusMessage = Resources.JoinerAuthorized_StatusMessage;

                    // A fresh security code is made with the same generator as the passcode and
                    // stored on this instance. It is returned only here, and both
                    // GetClusterDetails and ConfirmJoinerSetup require an equal value.
                    securityCode = this.ServiceHelper.GenerateNewPasscode();
                    response.SecurityCode = securityCode; 
                }
                else
                {
                    Logger.TraceVerbose("[ServiceController::DoAuthorization] Passcodes do not Match.");

                    // Trace with the starting value of 3. The first wrong passcode gives 2, which
                    // records the joiner and sets PasscodeMismatch. The second gives 1, which
                    // keeps PasscodeMismatch. The third gives 0, which falls to the default and
                    // sets Failure. A fourth attempt never arrives here, because the state check
                    // above rejects Failure.
                    switch (--attemptsLeft)
                    {
                        case 1: // Block this system (just this instance obviously) until a different Joiner server asks to join, or the service is restarted
                            serviceState = ServiceState.PasscodeMismatch;
                            response.Status = ClusterJoinStatus.AuthPasscodeMismatch;
                            response.StatusMessage = Resources.JoinerPasscodeMismatch_1Attempt_StatusMessage;
                            break;

                        case 2:
                            // Only this case records the joiner, so from the first mismatch onward
                            // other joiners are refused by the identity check at the top.
                            joinerInfo = clusterRequest.Joiner;
                            serviceState = ServiceState.PasscodeMismatch;
                            response.Status = ClusterJoinStatus.AuthPasscodeMismatch;
                            response.StatusMessage = Resources.JoinerPasscodeMismatch_2Attempt_StatusMessage;
                            break;

                        default: // End
                            serviceState = ServiceState.Failure;
                            response.Status = ClusterJoinStatus.Error;
                            response.StatusMessage = Resources.JoinerPasscodeExpired_Error_StatusMessage;
                            break;
                    }
                    // Copies the outcome into the shared status, so GetJoinStatus on the
                    // authorizer also shows the mismatch or expiry.
                    JoinStatus.Status = response.Status;
                    JoinStatus.StatusMessage = response.StatusMessage;

                    Logger.TraceInfo("[ServiceController::DoAuthorization] {0} attempts left", attemptsLeft);
                }

                return response;

            }
        }

        /// <summary>
        /// Gets the Cluster details required to join the joiner to the cluster
        /// </summary>
        /// <param name="clusterRequest">The request details </param>
        /// <returns>The response for the cluster detail's request</returns>
        public ClusterDetailsResponse GetClusterDetails(ClusterDetailsRequest clusterRequest)
        {
            // Same validation pattern as DoAuthorization: it throws before locking, so malformed
            // requests leave the state alone.
            if (clusterRequest == null)
            {
                throw new ArgumentNullException("clusterRequest");
            }
            if (clusterRequest.Joiner == null)
            {
                throw new ArgumentNullException("clusterRequest.Joiner");
            }
            if (String.IsNullOrEmpty(clusterRequest.SecurityCode))
            {
                throw new ArgumentNullException("clusterRequest.SecurityCode");
            }
            
            Logger.TraceVerbose("[ServiceController::GetClusterDetails] Details requested by {0} ({1})",
            clusterRequest.JoinerHostName,
            clusterRequest.JoinerMachineName);

            ClusterDetailsResponse response = new ClusterDetailsResponse();

            lock (LockObject)
            {
                if (joinerInfo != null)
                {
                    // Check we are agreeing to join the same server we're already working with
                    if (!joinerInfo.Hostname.Equals(clusterRequest.JoinerHostName) || !joinerInfo.MachineName.Equals(clusterRequest.JoinerMachineName))
                    {
                        Logger.TraceError("[ServiServiceControllerceImpl::GetClusterDetails] Details requested by different Joiner {0}, expected {1}", clusterRequest.JoinerHostName, joinerInfo.Hostname);
                        response.Status = ClusterJoinStatus.Error;
                        response.StatusMessage = Resources.UnauthorizedRequest_Error_StatusMessage;

                        return response;
                    }
                }
                // Details are released only in state Authorized and with the exact security code
                // from DoAuthorization. Because success moves the state on, a second details
                // request fails here.
                if (serviceState != ServiceState.Authorized || !securityCode.Equals(clusterRequest.SecurityCode))
                {
                    Logger.TraceError("[ServiceController::GetClusterDetails] Unauthorized request was received from {0}", clusterRequest.JoinerHostName);
                    response.Status = ClusterJoinStatus.Error;
                    response.StatusMessage = Resources.UnauthorizedRequest_Error_StatusMessage;
                    
                    return response;
                }
                try
                {
                    Logger.TraceVerbose("[ServiceController::GetClusterDetails] Retrieving Authorizer certificate");

                    response.AuthorizerCertificate = this.ServiceHelper.GetCertificateRawDataByHostname(response.Authorizer);

                    string clusterAddress;
                    long siteId;
                    // Cluster address and web site id come back through out parameters and are
                    // copied into the response. On the joiner, JoinClusterDeployment receives this
                    // whole details response.
                    this.ServiceHelper.UtilitiesBL.GetBaseHostUri(out clusterAddress, out siteId);
                    response.ClusterAddress = clusterAddress;
                    response.SelectedIISWebSiteId = siteId;

                    response.Status = ClusterJoinStatus.AuthorizerDetailsProvided;
                    response.StatusMessage = Resources.ClusterDetailsFetched_StatusMessage;

                    // The state advances only after every lookup above has succeeded. If any
                    // lookup throws, the catch block sets Failure instead, and ConfirmJoinerSetup
                    // will then refuse the joiner.
                    serviceState = ServiceState.AwaitingJoinerConfirmation;

                    Logger.DumpResponse(response);
                }
                catch (Exception ex)
                {
                    Logger.TraceError("[ServiceController::GetClusterDetails] Exception passing details: {0}", ex);
                    Logger.LogDetailsException(ex);

                    // Set the error state here
                    serviceState = ServiceState.Failure;
                    // A fresh response replaces the partly filled one, so none of the details
                    // gathered before the exception are returned.
                    response = new ClusterDetailsResponse()
                               {
                                   Status = ClusterJoinStatus.Error,
                                   StatusMessage = Resources.JoinFailedReferToAuthorizerEventLog_Error_StatusMessage
                               };
                }
                // Runs for both outcomes, so the shared status mirrors whichever response is
                // returned.
                JoinStatus.Status = response.Status;
                JoinStatus.StatusMessage = response.StatusMessage;
            }

            return response;
        }

        /// <summary>
        /// Called by the joiner to confirm that it has been successfully configure for cluster operation.
        /// Call by either the client or the server upon termination of a client - response should be sent
        /// before termination.
        /// </summary>
        /// <param name="clusterRequest">The cluster request</param>
        /// <returns>The response</returns>
        public ClusterConfirmResponse ConfirmJoinerSetup(ClusterConfirmRequest clusterRequest)
        {
            if (clusterRequest == null)
            {
                throw new ArgumentNullException("clusterRequest");
            }
            if (clusterRequest.Joiner == null)
            {
                throw new ArgumentNullException("clusterRequest.Joiner");
            }
            if (String.IsNullOrEmpty(clusterRequest.AuthSecurityCode))
            {
                throw new ArgumentNullException("clusterRequest.AuthSecurityCode");
            }
            // The certificate is required only when the joiner reports success. An abort notice
            // from FailedClusterConfiguration carries a null certificate and still passes
            // validation.
            if (clusterRequest.JoinerStatus == ClusterJoinStatus.JoinerSetupConfigurationSucceeded &&
                clusterRequest.JoinerCertificate == null)
            {
                throw new ArgumentNullException("clusterRequest.JoinerCertificate");
            }

            Logger.TraceVerbose("[ServiceController::ConfirmJoinerSetup] Setup confirmation from by {0} ({1})",
                                clusterRequest.JoinerHostName, clusterRequest.JoinerMachineName);

            ClusterConfirmResponse response = new ClusterConfirmResponse();

            lock (LockObject)
            {
                if (joinerInfo != null)
                {
                    // Check we are agreeing to join the same server we're already working with
                    if (!joinerInfo.Hostname.Equals(clusterRequest.JoinerHostName) || !joinerInfo.MachineName.Equals(clusterRequest.JoinerMachineName))
                    {
                        Logger.TraceError("[ServiceController::ConfirmJoinerSetup] Confirmation sent by different Joiner {0}, expected {1}", clusterRequest.JoinerHostName, joinerInfo.Hostname);
                        response.Status = ClusterJoinStatus.Error;
                        response.StatusMessage = Resources.UnauthorizedRequest_Error_StatusMessage;

                        return response;
                    }
                }
                // Requires a prior successful GetClusterDetails on this process, which sets
                // AwaitingJoinerConfirmation, plus the same security code issued by
                // DoAuthorization.
                if (serviceState != ServiceState.AwaitingJoinerConfirmation ||
                   !securityCode.Equals(clusterRequest.AuthSecurityCode))
                {
                    Logger.TraceError("[ServiceController::ConfirmJoinerSetup] Unauthorized request was received from {0}", clusterRequest.JoinerHostName);
                    response.Status = ClusterJoinStatus.Error;
                    response.StatusMessage = Resources.UnauthorizedRequest_Error_StatusMessage;
                    
                    return response;
                }

                // For example, a JoinAborted notice from a joiner whose local configuration failed
                // ends here. It sets Failure and points at the joiner's event log.
                if (clusterRequest.JoinerStatus != ClusterJoinStatus.JoinerSetupConfigurationSucceeded)
                {
                    Logger.TraceWarning("[ServiceController::ConfirmJoinerSetup] Deployment was not successful at joiner {0}", clusterRequest.JoinerHostName);
                    serviceState = ServiceState.Failure;
                    JoinStatus.Status = response.Status = ClusterJoinStatus.Error;
                    JoinStatus.StatusMessage = response.StatusMessage = Resources.JoinFailedReferToJoinerEventLog_Error_StatusMessage;
                    
                    return response;
                }

                // Runs inside the lock, so the state becomes AuthorizerConfiguring before the lock
                // is released. A repeated confirmation then fails the state check above. The
                // AuthorizerConfigurationBegun status it returns is what the joiner's
                // ConfirmClusterConfigured checks for.
                response = StartExecuteSetupAuthorizer(clusterRequest);
            }

            return response;
        }

        /// <summary>
        /// Sets the status of the cluster join operation based on the joiner's response to being added
        /// to the cluster
        /// </summary>
        /// <param name="clusterRequest">The confirm request</param>
        /// <returns>The response</returns>
        public ClusterResponse ConfirmSetupComplete(ClusterCompleteRequest clusterRequest)
        {
            if (clusterRequest == null)
            {
                throw new ArgumentNullException("clusterRequest");
            }

            // Called on the joiner by the authorizer's ExecuteSetupAuthorizer, with either Success
            // or Error.
            Logger.TraceVerbose("[ServiceController::ConfirmSetupComplete] Authorizer confirming setup");

            ClusterResponse response = new ClusterResponse();
            lock (LockObject)
            {
                // On the joiner, ConfigureJoiner sets AuthorizerConfiguring only after the
                // authorizer has acknowledged the confirmation. A callback arriving in any other
                // state, such as after WaitForAuthorizerComplete has timed out, gets an error, and
                // on the authorizer that error triggers removal of the member again.
                if (serviceState != ServiceState.AuthorizerConfiguring)
                {
                    Logger.TraceError("[ServiceController::ConfirmSetupComplete] Unauthorized request was received, service in unexpected state: {0}",
                        serviceState);
                    response.Status = ClusterJoinStatus.Error;
                    response.StatusMessage = Resources.UnauthorizedRequest_Error_StatusMessage;
                    return response;
                }

                // Changing serviceState here is what ends the polling loop in
                // WaitForAuthorizerComplete, which then writes the final shared status itself.
                if (clusterRequest.AuthorizerStatus == ClusterJoinStatus.Success)
                {
                    Logger.TraceVerbose("[ServiceController::ConfirmSetupComplete] Authorizer successfully added Joiner");
                    serviceState = ServiceState.Success;
                    response.Status = ClusterJoinStatus.Success;
                    // joinerInfo holds this machine's own identity, set by StartJoinCluster.
                    response.StatusMessage = string.Format(Resources.JoinerAdded_StatusMessage, joinerInfo.Hostname);
                }
                else
                {
                    Logger.TraceError("[ServiceController::ConfirmSetupComplete] Authorizer failed to add Joiner");
                    serviceState = ServiceState.Failure;
                    response.Status = ClusterJoinStatus.Error;
                    response.StatusMessage = Resources.JoinFailedReferToAuthorizerEventLog_Error_StatusMessage;
                }
            }

            return response;
        }

        #endregion

        #region Internal to this instance

        /// <summary>
        /// Perform the actual join (called by service methods to avoid blocking with states and messages)
        /// </summary>
        /// <param name="joinRequest">The parameters needed to start the join</param>
        /// <returns>The status of executing the join</returns>
        private static ClusterResponse StartExecuteJoinCluster(ClusterJoinRequest joinRequest)
        {
            // Set before the work is queued, while the caller still holds the lock, so the queued
            // work never starts from a stale state.
            serviceState = ServiceState.JoinInitiated;

            // Queue work item to trigger the actual join
            ThreadPool.QueueUserWorkItem(asr =>
            {
                // Runs on a thread pool thread once the caller has released the lock, because
                // every state update in the chain takes LockObject.
                Logger.TraceVerbose("[ServiceController::ExecuteJoinCluster] Starting");
                // A new controller is used for the background work, with its own helper, proxy
                // factory, passcode and attempt count, but the same static state.
                ServiceController serviceController = new ServiceController();
                    
                   
                serviceController.ExecuteJoinCluster(joinRequest);
            });

            ClusterResponse response = new ClusterResponse()
                                       {
                                           Status = ClusterJoinStatus.JoinerJoinInitiated,
                                           StatusMessage = Resources.JoinInitiated_StatusMessage
                                       };

            // Mirrors the initiation status into the shared status, so GetJoinStatus reports it
            // until the background work moves on.
            JoinStatus.Status = response.Status;
            JoinStatus.StatusMessage = response.StatusMessage;

            return response;
        }

        /// <summary>
        /// Helper to execute the join
        /// </summary>
        /// <param name="joinRequest">Join request parameters</param>
        private void ExecuteJoinCluster(ClusterJoinRequest joinRequest)
        {
            Logger.TraceInfo("[ServiceController::ExecuteJoinCluster] Request from {0} ({1}) to join cluster on {2}",
                              joinRequest.JoinerHostName, joinRequest.JoinerMachineName, joinRequest.AuthorizerHostName);

            // One proxy to the authorizer serves all three remote calls of this join.
            IClusterJoin joinProxyWrapper = this.ProxyFactory.CreateProxyInstance(joinRequest.AuthorizerHostName, proxySendTimeout, proxyOpenTimeout, proxyCloseTimeout);
            ClusterAuthorizationResponse authResponse = AuthorizeJoiner(joinProxyWrapper, joinRequest);
            // Each stage records its own failure state and status, so a stage that does not return
            // the expected status simply ends the chain here.
            if (authResponse.Status == ClusterJoinStatus.AuthorizerAuthorized)
            {
                ClusterDetailsResponse detailsResponse = GetClusterDetails(joinProxyWrapper, joinRequest, authResponse.SecurityCode);
                // The && short-circuits, so ConfigureJoiner runs only when the authorizer actually
                // provided details.
                if (detailsResponse.Status == ClusterJoinStatus.AuthorizerDetailsProvided &&
                    ConfigureJoiner(joinProxyWrapper, joinRequest, authResponse, detailsResponse))
                {
                    // Wait for authorizer to complete
                    WaitForAuthorizerComplete(joinRequest);
                }
            }
        }

        /// <summary>
        /// Polls the shared state every 500 ms while it remains AuthorizerConfiguring. The
        /// authorizer's callback to ConfirmSetupComplete changes it to Success or Failure, and a
        /// timeout changes it to Timeout. Whichever state ends the loop decides between reporting
        /// success and rolling back this machine's configuration.
        /// </summary>
        protected void WaitForAuthorizerComplete(ClusterJoinRequest joinRequest)
        {
            DateTime startWait = SystemTime.UtcNow;
            bool stateBusy;
            do
            {
                Logger.TraceVerbose("[ServiceController::WaitForAuthorizerComplete] Waiting ...");

                // The sleep comes before the first check, so even an immediate callback costs at
                // least 500 ms.
                Thread.Sleep(500);
                
                lock (LockObject)
                {
                    stateBusy = serviceState == ServiceState.AuthorizerConfiguring;

                    Logger.TraceVerbose("[ServiceController::WaitForAuthorizerComplete] Busy: {0}", stateBusy);

                    if (stateBusy)
                    {
                        var waitTimeSpan = SystemTime.UtcNow - startWait;
                        // The limit of 300000 ms is 5 minutes, roughly 600 polls. Elapsed time
                        // counts from startWait, so time spent sleeping and waiting for the lock
                        // is included.
                        if (waitTimeSpan.TotalMilliseconds > AuthorizerConfigurationWaitTimeMillis)
                        {
                            // The state becomes Timeout and the loop ends; because Timeout is not
                            // Success, the block below rolls the joiner back.
                            Logger.TraceError("[ServiceController::WaitForAuthorizerComplete] Time out waiting for Authorizer, waited: {0}", waitTimeSpan);

                            // Set the error state here
                            serviceState = ServiceState.Timeout;

                            // Terminate the Authorizer wait loop
                            stateBusy = false; 

                            Logger.LogAuthorizerTimeout();
                        }
                        else
                        {
                            Logger.TraceVerbose("[ServiceController::WaitForAuthorizerComplete] Within timeout period: {0}", waitTimeSpan);
                        }
                    }
                }
            } while (stateBusy);
            
            lock (LockObject)
            {
                // Any state other than Success, whether Failure, Timeout or anything else, takes
                // the rollback path.
                if (serviceState == ServiceState.Success)
                {
                    Logger.TraceVerbose("[ServiceController::WaitForAuthorizerComplete] Joiner configured for cluster");
                    JoinStatus.Status = ClusterJoinStatus.Success;
                    JoinStatus.StatusMessage = String.Format(Resources.JoinerAdded_StatusMessage, joinRequest.JoinerHostName);
                }
                else
                {
                    Logger.TraceError("[ServiceController::WaitForAuthorizerComplete] Authorizer configuration failed, rolling back: {0}", serviceState);

                    // RemoveJoinerSetup takes LockObject again on the same thread, which Monitor
                    // allows. The rollback deployment runs while the lock is held, so every other
                    // locked call, GetJoinStatus included, waits for it to finish.
                    RemoveJoinerSetup();

                    // Overwrites the cleaning-up status that RemoveJoinerSetup wrote, so the final
                    // status is always this error, whatever the rollback's own result was.
                    JoinStatus.Status = ClusterJoinStatus.Error;
                    JoinStatus.StatusMessage = Resources.JoinFailedReferToAuthorizerEventLog_Error_StatusMessage;
                }
            }
        }

        /// <summary>
        /// Perform the actual setup on the authorizer (called by service methods to avoid blocking with states and messages)
        /// </summary>
        /// <param name="joinRequest">The parameters needed to start the join</param>
        /// <returns>The status of executing the join</returns>
        private static ClusterConfirmResponse StartExecuteSetupAuthorizer(ClusterConfirmRequest joinRequest)
        {
            // Set before queueing, so a second ConfirmJoinerSetup fails its state check, and this
            // state also marks the authorizer as busy while the member is being added.
            serviceState = ServiceState.AuthorizerConfiguring;

            // Queue work item to trigger the actual join
            ThreadPool.QueueUserWorkItem(asr =>
            {
                // Runs on a thread pool thread with a new controller; the shared state is updated
                // only at the end of ExecuteSetupAuthorizer.
                Logger.TraceVerbose("[ServiceController::ExecuteSetupAuthorizer] Starting");
                var serviceController = new ServiceController();
                serviceController.securityCode = serviceController.passcode;
                    
                serviceController.ExecuteSetupAuthorizer(joinRequest);
            });

            ClusterConfirmResponse response = new ClusterConfirmResponse()
                                       {
                                           Status = ClusterJoinStatus.AuthorizerConfigurationBegun,
                                           StatusMessage = Resources.AuthorizerConfiguration_StatusMessage
                                       };
            // The shared status shows configuration begun until ExecuteSetupAuthorizer writes the
            // final outcome.
            JoinStatus.Status = response.Status;
            JoinStatus.StatusMessage = response.StatusMessage;

            return response;
        }

        /// <summary>
        /// Helper to execute the authorizer side setup (called after joiner has confirmed set up / called by service methods)
        /// </summary>
        /// <param name="clusterRequest">Join request parameters</param>
        private void ExecuteSetupAuthorizer(ClusterConfirmRequest clusterRequest)
        {
            Logger.TraceInfo("[ServiceController::ExecuteSetupAuthorizer] Confirmation from {0} of cluster setup, configuring Authorizer",
                              clusterRequest.JoinerHostName);

            // The status of this response decides which of the two notification branches below
            // runs, and later which final state is stored.
            ClusterResponse response = new ClusterResponse();

            try
            {
                // Add Joiner to the cluster
                if (this.IsServerUnique(clusterRequest.Joiner))
                {
                    // Uniqueness is checked again because cluster membership may have changed
                    // since DoAuthorization checked it.
                    Logger.TraceVerbose("[ServiceController::ExecuteSetupAuthorizer] Adding Joiner to the cluster");
                    // The new member is added with the certificate bytes the joiner sent in its
                    // confirmation.
                    var deployment = new AddClusterMemberDeployment(clusterRequest.Joiner, clusterRequest.JoinerCertificate);
                    deployment.Deploy();

                    // From here on, the member exists in the cluster configuration, so any later
                    // failure in the success branch must remove it again.
                    Logger.TraceInfo("[ServiceController::ExecuteSetupAuthorizer] Joiner {0} added to cluster, informing Joiner", clusterRequest.JoinerHostName);

                    response.Status = ClusterJoinStatus.Success;
                    response.StatusMessage = String.Format(Resources.JoinerAdded_StatusMessage, clusterRequest.JoinerHostName);
                }
                else
                {
                    // We should have detected this before, but maybe we've had two joiners start requests for the same hostname or two authorizers with
                    // the same hostname
                    string errorMessage = String.Format(Resources.JoinFailedJoinerDuplicated_Error_StatusMessage, clusterRequest.JoinerHostName);
                    Logger.TraceError("[ServiceController::ExecuteSetupAuthorizer] {0}", errorMessage);
                    response.Status = ClusterJoinStatus.Error;
                    // No member was added on this path, so only the joiner has to be told about
                    // the failure.
                    response.StatusMessage = errorMessage;
                }
            }
            catch (Exception ex)
            {
                Logger.TraceError("[ServiceController::ExecuteSetupAuthorizer] Exception adding Joiner {0} to cluster: {1}", clusterRequest.JoinerHostName, ex);
                Logger.LogConfirmException(ex);
                // An exception from the deployment or the uniqueness lookup is handled like a
                // refusal: no callback claims success, and the joiner is sent Error.
                response.Status = ClusterJoinStatus.Error;
                response.StatusMessage = Resources.JoinFailedReferToAuthorizerEventLog_Error_StatusMessage;
            }

            // The proxy back to the joiner is created for both outcomes, since the joiner is told
            // either way.
            IClusterJoin joinProxyWrapper = this.ProxyFactory.CreateProxyInstance(clusterRequest.JoinerHostName, proxySendTimeout, proxyOpenTimeout, proxyCloseTimeout);

            if (response.Status == ClusterJoinStatus.Success)
            {
                try
                {
                    Logger.TraceVerbose("[ServiceController::ExecuteSetupAuthorizer] Added Joiner {0} to cluster, informing Joiner", clusterRequest.JoinerHostName);
                    ClusterCompleteRequest completeRequest = new ClusterCompleteRequest(ClusterJoinStatus.Success);
                    // The joiner's reply replaces the local response. The joiner answers Success
                    // only if it was still in AuthorizerConfiguring, for example not after it has
                    // already timed out.
                    response = joinProxyWrapper.ConfirmSetupComplete(completeRequest);
                }
                catch (Exception rbEx)
                {
                    Logger.TraceError("[ServiceController::ExecuteSetupAuthorizer] Exception adding Joiner to cluster, attempting rollback: {0}", rbEx);
                    Logger.LogCompleteException(rbEx);
                    response.Status = ClusterJoinStatus.Error;
                    response.StatusMessage = Resources.JoinFailedReferToAuthorizerEventLog_Error_StatusMessage;
                }

                // If the service fails to communicate with the Joiner - or the joiner fails to configure after the authorizer has been notified, roll back the Authorizer...
                if (response.Status != ClusterJoinStatus.Success)
                {
                    // Removes the member added above when the joiner cannot be reached or refuses
                    // the completion, keeping the two machines consistent.
                    RemoveAuthorizerClusterMember(clusterRequest);
                }
            }
            else
            {
                // but if fail at this point only have to alert the Joiner
                try
                {
                    // On the joiner, an Error completion sets Failure, so its wait loop ends early
                    // and it rolls back its own configuration.
                    var completeRequest = new ClusterCompleteRequest(ClusterJoinStatus.Error);
                    joinProxyWrapper.ConfirmSetupComplete(completeRequest);
                }
                catch (Exception ex)
                {
                    // A failed notification is only logged; the joiner then stays in
                    // AuthorizerConfiguring until its 5-minute wait expires and it rolls back.
                    Logger.LogCompleteException(ex);
                }
            }

            // The final state is written only after both the local work and the callback are done.
            // Any non-Success result becomes Failure, with a message naming the joiner's host.
            lock (LockObject)
            {
                if (response.Status == ClusterJoinStatus.Success)
                {
                    serviceState = ServiceState.Success;
                    JoinStatus.Status = response.Status;
                    JoinStatus.StatusMessage = response.StatusMessage;
                }
                else
                {
                    serviceState = ServiceState.Failure;
                    JoinStatus.Status = ClusterJoinStatus.Error;
                    JoinStatus.StatusMessage = String.Format(Resources.AddFailed_Error_StatusMessage, clusterRequest.JoinerHostName);
                }
            }
        }

        /// <summary>
        /// Rolls back the change to the Authorizer because of an error
        /// </summary>
        /// <param name="clusterRequest">The cluster request to join with the joiner</param>
        private void RemoveAuthorizerClusterMember(ClusterConfirmRequest clusterRequest)
        {
            Logger.TraceVerbose("[ServiceController::RemoveAuthorizerClusterMember] Rolling back addition of Joiner {0} to the cluster",
                                clusterRequest.JoinerHostName);
            try
            {
                // Exceptions are logged and swallowed, so the caller still goes on to record
                // Failure even if the member could not be removed.
                this.ServiceHelper.ClusterConfigurationBL.RemoveClusterMember(clusterRequest.Joiner);
            }
            catch (Exception ex)
            {
                Logger.TraceError("[ServiceController::RemoveAuthorizerClusterMember] Exception rolling back Joiner addition to cluster: {0}", ex);
                Logger.LogAuthorizerRollbackException(ex);
            }
        }

        /// <summary>
        /// Creates a local certificate and runs the join deployment, then tells the authorizer, or
        /// cleans up and tells the authorizer the join was aborted. It returns true only when the
        /// authorizer replied AuthorizerConfigurationBegun, in which case the shared state is left
        /// at AuthorizerConfiguring for WaitForAuthorizerComplete.
        /// </summary>
        private bool ConfigureJoiner(IClusterJoin joinProxyWrapper, ClusterJoinRequest joinRequest, ClusterAuthorizationResponse authResponse, ClusterDetailsResponse detailsResponse)
        {
            Logger.TraceVerbose("[ServiceController::ConfigureJoiner] Configuring for cluster operation");

            ICertificate certificate = null;
            // Configure Joiner for cluster operation...
            byte[] rawCertificateBytes = null;
            // A null selfResponse after the try block means neither certificate creation nor the
            // deployment threw.
            ClusterResponse selfResponse = null;

            lock (LockObject)
            {
                // The shared state and status show configuration in progress while the deployment
                // runs, which happens outside the lock.
                serviceState = ServiceState.ConfiguringJoiner;
                JoinStatus.Status = ClusterJoinStatus.JoinerConfiguring;
                JoinStatus.StatusMessage = Resources.JoinerConfiguration_StatusMessage;
            }

            try
            {
                // New certificate for our synchronization service
                certificate = this.ServiceHelper.CertificateBL.CreateCertificate("SynchronizationService");
                // These raw bytes are what ConfirmClusterConfigured sends to the authorizer, which
                // adds the member with them.
                rawCertificateBytes = certificate.RawData;

                // The deployment uses the cluster address, web site id and authorizer certificate
                // returned by GetClusterDetails.
                var deployment = new JoinClusterDeployment(detailsResponse, joinRequest.Joiner, certificate);
                deployment.Deploy();
            }
            catch (Exception ex)
            {
                Logger.TraceError("[ServiceController::ConfigureJoiner] Exception configuring Joiner for cluster: {0}", ex);
                Logger.LogJoinerSetupException(ex);
                // If CreateCertificate itself threw, certificate is still null here.
                // FailedClusterConfiguration then skips removing the certificate and skips the
                // deployment rollback, but still notifies the authorizer.
                selfResponse = FailedClusterConfiguration(joinProxyWrapper, joinRequest, authResponse.SecurityCode, certificate);
            }

            if (selfResponse == null)
            {
                // Only reached when the try block completed without an exception.
                selfResponse = ConfirmClusterConfigured(joinProxyWrapper, joinRequest, rawCertificateBytes, authResponse.SecurityCode);
            }

            lock (LockObject)
            {
                // Only an acknowledged confirmation leaves the state at AuthorizerConfiguring,
                // which is the one state ConfirmSetupComplete accepts. Every other result becomes
                // Failure.
                serviceState = selfResponse.Status == ClusterJoinStatus.AuthorizerConfigurationBegun
                               ? ServiceState.AuthorizerConfiguring
                               : ServiceState.Failure;

                JoinStatus.Status = selfResponse.Status;
                JoinStatus.StatusMessage = selfResponse.StatusMessage;
            }

            return selfResponse.Status == ClusterJoinStatus.AuthorizerConfigurationBegun;
        }

        /// <summary>
        /// Sends the passcode from the local start request to the authorizer's DoAuthorization and
        /// maps the reply onto the local state.
        /// </summary>
        private ClusterAuthorizationResponse AuthorizeJoiner(IClusterJoin joinProxyWrapper, ClusterJoinRequest joinRequest)
        {
            Logger.TraceVerbose("[ServiceController::AuthorizeJoiner] {0} -> {1}", joinRequest.JoinerHostName, joinRequest.AuthorizerHostName);

            ClusterAuthorizationResponse joinAuthResponse;
            lock (LockObject)
            {
                serviceState = ServiceState.Authorizing;
                JoinStatus.Status = ClusterJoinStatus.JoinerAuthorizing;
                JoinStatus.StatusMessage = Resources.JoinerAuthorizing_StatusMessage;
            }

            try
            {
                var authRequest = new ClusterAuthorizationRequest(joinRequest.Passcode, joinRequest.Joiner);
                // A transport or remote exception is caught below and turned into an Error
                // response, so the caller always gets a status to test.
                joinAuthResponse = joinProxyWrapper.DoAuthorization(authRequest);
            }
            catch (Exception ex)
            {
                Logger.TraceError("[ServiceController::AuthorizeJoiner] Authorization failed with exception: {0}", ex);
                Logger.LogAuthorizationException(ex);
                joinAuthResponse = new ClusterAuthorizationResponse()
                                   {
                                       StatusMessage = Resources.ExceptionInAuthorization_Error_StatusMessage,
                                       Status = ClusterJoinStatus.Error
                                   };
            }

            lock (LockObject)
            {
                // AuthPasscodeMismatch maps to PasscodeMismatch, the only failure that
                // StartJoinCluster will accept for a retry with a new passcode. Every other
                // non-success status, including exceptions, ends in Failure.
                switch (joinAuthResponse.Status)
                {
                    case ClusterJoinStatus.AuthorizerAuthorized:
                        serviceState = ServiceState.Authorized;
                        break;
                    case ClusterJoinStatus.AuthPasscodeMismatch:
                        serviceState = ServiceState.PasscodeMismatch;
                        break;
                    default:
                        serviceState = ServiceState.Failure;
                        break;
                }
                JoinStatus.Status = joinAuthResponse.Status;
                JoinStatus.StatusMessage = joinAuthResponse.StatusMessage;
            }

            return joinAuthResponse;
        }


        /// <summary>
        /// Joiner-side counterpart of the public GetClusterDetails: it sends the security code
        /// received from authorization and reports whatever the authorizer returns.
        /// </summary>
        private ClusterDetailsResponse GetClusterDetails(IClusterJoin joinProxyWrapper, ClusterJoinRequest joinRequest, string joinerSecurityCode)
        {
            Logger.TraceVerbose("[ServiceController::GetClusterDetails] Fetch cluster details");

            lock (LockObject)
            {
                JoinStatus.Status = ClusterJoinStatus.JoinerRetrievingDetails;
                JoinStatus.StatusMessage = Resources.JoinerDetails_StatusMessage;
            }

            ClusterDetailsResponse clusterResponse;
            try
            {
                var clusterRequest = new ClusterDetailsRequest(joinerSecurityCode, joinRequest.Joiner);
                // The authorizer releases details only while it is Authorized and the security
                // code matches.
                clusterResponse = joinProxyWrapper.GetClusterDetails(clusterRequest);
            }
            catch (Exception ex)
            {
                Logger.TraceError("[ServiceController::GetClusterDetails] Fetching cluster details failed with exception: {0}", ex);
                Logger.LogDetailsException(ex);
                clusterResponse = new ClusterDetailsResponse()
                {
                    StatusMessage = Resources.ExceptionInGetClusterDetails_Error_StatusMessage,
                    Status = ClusterJoinStatus.Error
                };
            }

            lock (LockObject)
            {
                // On success, the state stays as AuthorizeJoiner left it (Authorized); any other
                // status becomes Failure, and ExecuteJoinCluster stops.
                if (clusterResponse.Status != ClusterJoinStatus.AuthorizerDetailsProvided)
                {
                    serviceState = ServiceState.Failure;
                }
                JoinStatus.Status = clusterResponse.Status;
                JoinStatus.StatusMessage = clusterResponse.StatusMessage;
            }

            return clusterResponse;
        }

        /// <summary>
        /// Tells the authorizer that local configuration succeeded and rolls this machine back if
        /// the authorizer does not reply AuthorizerConfigurationBegun or the call throws.
        /// </summary>
        private ClusterResponse ConfirmClusterConfigured(IClusterJoin joinProxyWrapper, ClusterJoinRequest joinRequest, byte[] rawCertificateBytes, string authSecurityCode)
        {
            Logger.TraceVerbose("[ServiceController::ConfirmClusterConfigured] Joiner configured for cluster, informing Authorizer");

            ClusterResponse response;
            lock (LockObject)
            {
                serviceState = ServiceState.ConfirmingJoinerConfiguration;
                JoinStatus.Status = ClusterJoinStatus.JoinerConfirming;
                JoinStatus.StatusMessage = Resources.JoinerConfirmation_StatusMessage;
            }

            try
            {
                // Carries the success status, the security code issued during authorization and
                // the new certificate's raw bytes. The authorizer's ConfirmJoinerSetup requires
                // the certificate for this status.
                var joinerConfirmation = new ClusterConfirmRequest(ClusterJoinStatus.JoinerSetupConfigurationSucceeded, 
                                                                    authSecurityCode, rawCertificateBytes, joinRequest.Joiner);
                var authoConfirmResponse = joinProxyWrapper.ConfirmJoinerSetup(joinerConfirmation);
                if (authoConfirmResponse.Status == ClusterJoinStatus.AuthorizerConfigurationBegun)
                {
                    Logger.TraceVerbose("[ServiceController::ConfirmClusterConfigured] Authorizer attempting to add Joiner");
                    response = new ClusterResponse(Resources.AuthorizerConfiguration_StatusMessage, ClusterJoinStatus.AuthorizerConfigurationBegun);
                }
                else
                {
                    Logger.TraceError("[ServiceController::ConfirmClusterConfigured] Authorizer join confirm failed: Status {0}, Message '{1}'",
                                      authoConfirmResponse.Status, authoConfirmResponse.StatusMessage);
                    // RemoveJoinerSetup always returns an Error response, so ConfigureJoiner
                    // records Failure and returns false.
                    response = RemoveJoinerSetup();
                }
            }
            catch (Exception ex)
            {
                Logger.TraceError("[ServiceController::ExecuteJoinCluster] Joiner setup confirmation to Authorizer failed with exception: {0}", ex);
                Logger.LogConfirmException(ex);
                response = RemoveJoinerSetup();
            }
            return response;
        }


        /// <summary>
        /// Handles a failed local configuration: it removes the new certificate and undoes the
        /// deployment when a certificate exists, then sends JoinAborted so the authorizer also
        /// moves to Failure. Every path returns an Error status.
        /// </summary>
        private ClusterResponse FailedClusterConfiguration(IClusterJoin joinProxyWrapper, ClusterJoinRequest joinRequest, string authSecurityCode, ICertificate joinerCertificate)
        {
            Logger.TraceVerbose("[ServiceController::FailedClusterConfiguration] Joiner failed to configure, cleaning up");

            ClusterResponse response;
            // A null certificate means certificate creation failed before any deployment ran, so
            // there is nothing local to remove or roll back.
            if (joinerCertificate != null)
            {
                try
                {
                    Logger.TraceVerbose("[ServiceController::FailedClusterConfiguration] Removing Joiner certificate");
                    // A failure to remove the certificate is only logged; the deployment rollback
                    // still runs afterwards.
                    this.ServiceHelper.CertificateBL.RemoveCertificate(joinerCertificate);
                }
                catch (Exception ex2)
                {
                    Logger.TraceError("[ServiceController::FailedClusterConfiguration] Exception removing Joiner certificate: {0}", ex2);
                    Logger.LogJoinerRemoveCertificateException(ex2);
                }
                response = RemoveJoinerSetup();
            }
            else
            {
                response = new ClusterResponse(Resources.JoinFailedReferToJoinerEventLog_Error_StatusMessage, ClusterJoinStatus.Error);
            }

            try
            {
                // JoinAborted with a null certificate passes the authorizer's validation and leads
                // it to record Failure, so it no longer waits for this joiner.
                var joinerConfirmation = new ClusterConfirmRequest(ClusterJoinStatus.JoinAborted, authSecurityCode, null, joinRequest.Joiner);
                joinProxyWrapper.ConfirmJoinerSetup(joinerConfirmation);
                // The local cleanup result is returned when the authorizer was told successfully.
                return response;
            }
            catch (Exception ex2)
            {
                Logger.TraceError("[ServiceController::FailedClusterConfiguration] Authorizer cleanup failed with exception: {0}", ex2);
                Logger.LogConfirmException(ex2);
                // If the authorizer could not be told, a different error replaces the cleanup
                // result, but the status is still Error.
                return new ClusterJoinResponse()
                        {
                            StatusMessage = Resources.ExceptionInJoinerFailureConfirmation_Error_StatusMessage,
                            Status = ClusterJoinStatus.Error
                        };
            }
        }

        /// <summary>
        /// Undoes this machine's join configuration with RemoveClusterDeployment. The returned
        /// status is always Error, and only the message differs depending on whether the rollback
        /// itself succeeded.
        /// </summary>
        private ClusterResponse RemoveJoinerSetup()
        {
            Logger.TraceVerbose("[ServiceController::RemoveJoinerSetup] Removing Joiner configuration");

            ClusterResponse response;
            lock (LockObject)
            {
                // Cleaning-up status is visible through GetJoinStatus while the removal deployment
                // runs, unless the caller already holds the lock.
                JoinStatus.Status = ClusterJoinStatus.JoinerConfigurationFailedCleaningUp;
                JoinStatus.StatusMessage = Resources.JoinFailedCleaningUp_StatusMessage;
            }

            try
            {
                var deployment = new RemoveClusterDeployment();
                deployment.Deploy();
                // Even a successful rollback reports Error, because the join itself has failed.
                response = new ClusterResponse(Resources.JoinFailedReferToJoinerEventLog_Error_StatusMessage, ClusterJoinStatus.Error);
            }
            catch (Exception ex)
            {
                Logger.TraceError("[ServiceController::RemoveJoinerSetup] Joiner removal failed with exception: {0}", ex);
                Logger.LogJoinerRemoveConfigurationException(ex);
                // A failed rollback gets its own message, separate from the plain join failure.
                response = new ClusterResponse(Resources.JoinFailedCleanup_Error_StatusMessage, ClusterJoinStatus.Error);
            }
            return response;
        }

        private bool IsServerUnique(ServerInfo serverInfo)
        {
            // A null server is treated as not unique, so both DoAuthorization and
            // ExecuteSetupAuthorizer refuse it.
            if (serverInfo == null)
            {
                return false;
            }

            Logger.TraceVerbose("[ServiceImpl::IsServerUnique] Called for: {0}", serverInfo.Hostname);

            // All returns true for an empty member list. Example: with members "host1" and
            // "host2", hostname "host3" gives true and "host1" gives false. Exceptions from the
            // lookup propagate to the caller's catch block.
            return this.ServiceHelper.ClusterConfigurationBL.GetClusterMembersName().All(clusterMember => !clusterMember.Equals(serverInfo.Hostname));
        }


        #endregion
    }
}
