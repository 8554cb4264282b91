/*
 * Forwards each cluster join call to a WCF channel owned by ClientBase, so callers program against
 * the contract interface while the base class manages the connection. Each method returns the
 * service's response unchanged, and channel faults or communication errors reach the caller as
 * exceptions.
 */
using System.ServiceModel;
using Contract = Obrotro.DeliveryServices.ClusterService.Contract;

namespace Obrotro.DeliveryServices.ClusterService.ClientProxy
{
    /// <summary>
    /// Client proxy for the cluster join WCF contract
    /// </summary>
    public class ClusterJoinClientProxy : ClientBase<Contract.IClusterJoin>, Contract.IClusterJoin
    {
        #region Constructor

        /// <summary>
        /// Takes the endpoint for this contract from the application's configuration.
        /// </summary>
        public ClusterJoinClientProxy()
        {
        }

        /// <summary>
        /// Constructor taking a binding
        /// </summary>
        /// <param name="binding">The binding to use for the client communication</param>
        /// <param name="endpointAddress">The target endpoint</param>
        public ClusterJoinClientProxy(System.ServiceModel.Channels.Binding binding, EndpointAddress endpointAddress)
            : base(binding, endpointAddress)
        {
        }

        #endregion

        #region IClusterJoin Members

        public Contract.ClusterAuthorizationResponse DoAuthorization(Contract.ClusterAuthorizationRequest clusterRequest)
        {
            // The channel is opened automatically on first use if the proxy was not opened
            // explicitly.
            return Channel.DoAuthorization(clusterRequest);
        }

        public Contract.ClusterDetailsResponse GetClusterDetails(Contract.ClusterDetailsRequest clusterRequest)
        {
            return Channel.GetClusterDetails(clusterRequest);
        }

        public Contract.ClusterConfirmResponse ConfirmJoinerSetup(Contract.ClusterConfirmRequest clusterRequest)
        {
            return Channel.ConfirmJoinerSetup(clusterRequest);
        }

        /// <summary>
        /// Unlike the other operations, this one returns the base ClusterResponse type.
        /// </summary>
        public Contract.ClusterResponse ConfirmSetupComplete(Contract.ClusterCompleteRequest clusterRequest)
        {
            return Channel.ConfirmSetupComplete(clusterRequest);
        }

        #endregion
    }
}
