using System.ServiceModel;

namespace Obrotro.DeliveryServices.ClusterService.Contract
{
    /// <summary>
    /// Exposes the form that allows a user to communicate via broker.
    /// </summary>
    [ServiceContract(Namespace = Constants.ServiceNamespace, SessionMode = SessionMode.Required)]
    public interface IClusterJoin
    {
        /// <summary>
        /// Authorizer should call this api when CDF server is ready to perform authorization.
        /// Authorizer need to validate request. Authoriser will generates clustersecurity code and verifyCDFjoiner will store
        /// the joiner server information for further usage.
        /// </summary>
        /// <param name="clusterRequest">Request for cluster</param>
        /// <returns>Response from service</returns>
        [OperationContract]
        ClusterAuthorizationResponse DoAuthorization(ClusterAuthorizationRequest clusterRequest);

        /// <summary>
        /// CDF server should call th is api in order to receive authorizer's cluster details after authorization passed.
        /// Authorizer need to do some validation for request.
        /// </summary>
        /// <param name="clusterRequest">Request for cluster</param>
        /// <returns>Response from service</returns>
        [OperationContract]
        ClusterDetailsResponse GetClusterDetails(ClusterDetailsRequest clusterRequest);

        /// <summary>
        /// After CDf server finish joiner server setup (install software and copying needed files), CDF srever should call this API to 
        /// notify authorizer, so that authorizer can start authorizer setup.
        /// Authorizer will need to vaidate client request. 
        /// </summary>
        /// <param name="clusterRequest">Request for cluster</param>
        /// <returns>Response from service</returns>
        [OperationContract]
        ClusterConfirmResponse ConfirmJoinerSetup(ClusterConfirmRequest clusterRequest);

        /// <summary>
        /// CDF Server should call this api to notify/confirm that joiner server set up is done. 
        /// Authorizer will need to validate the client request to ensure that CDF server is getting the response.
        /// </summary>
        /// <param name="clusterRequest">Request for cluster</param>
        /// <returns>Response from service</returns>
        [OperationContract]
        ClusterResponse ConfirmSetupComplete(ClusterCompleteRequest clusterRequest);
    }

    /// <summary>
    /// This interface used for joiner management CLi to interact with joiner service Instance.
    /// </summary>
    [ServiceContract(Namespace = Constants.ServiceNamespace, SessionMode = SessionMode.Required)]
    public interface IClusterJoinLocal
    {
        /// <summary>
        /// User enter authorizer's passcode to proceed for cluster join process.
        /// Joiner service should generate joiner revocation list, self sign certificate and client certificate,
        /// and then make sure that all cluster services are reachable and are running with high trust certificate.
        /// If it is reachable and running, proceed with authorization. If not, return error. If all good, return good.
        /// </summary>
        /// <param name="joinRequest">Request for cluster join</param>
        /// <returns>Response from service</returns>
        [OperationContract]
        ClusterResponse StartJoinCluster(ClusterJoinRequest joinRequest);

        /// <summary>
        /// MMC server poll joiner status. Joiner will return current status accroding to join process.
        /// </summary>
        /// <returns>Response from service</returns>
        [OperationContract]
        ClusterJoinResponse GetJoinStatus();

        /// <summary>
        /// Get Received passcode and corresponding authorizer to validate that passcode.
        /// </summary>
        /// <returns>Returns generated passcode for the joiner's session</returns>
        [OperationContract]
        ClusterPasscodeResponse GetPasscode();
    }
}
