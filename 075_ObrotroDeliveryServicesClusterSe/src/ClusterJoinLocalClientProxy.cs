using System.ServiceModel;
using Contract = Obrotro.DeliveryServices.ClusterService.Contract;

namespace Obrotro.DeliveryServices.ClusterService.ClientProxy
{
    /// <summary>
    /// Client proxy for the local cluster join WCF contract
    /// </summary>
    public class ClusterJoinLocalClientProxy : ClientBase<Contract.IClusterJoinLocal>, Contract.IClusterJoinLocal
    {
        #region Constructor

        /// <summary>
        /// Takes the IClusterJoinLocal endpoint from the application configuration, so that
        /// configuration must declare exactly one client endpoint for this contract.
        /// </summary>
        public ClusterJoinLocalClientProxy()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="binding">The binding to use for the client communication</param>        
        /// <param name="endpointAddress">The target endpoint</param>
        public ClusterJoinLocalClientProxy(System.ServiceModel.Channels.Binding binding, EndpointAddress endpointAddress)
            : base(binding, endpointAddress)
        {
        }

        #endregion

        #region IClusterJoinLocal Members

        public Contract.ClusterResponse StartJoinCluster(Contract.ClusterJoinRequest joinRequest)
        {
            return Channel.StartJoinCluster(joinRequest);
        }

        /// <summary>
        /// Status and passcode take no request. Each call is a separate round trip, so repeated
        /// status checks cost one service call each.
        /// </summary>
        public Contract.ClusterJoinResponse GetJoinStatus()
        {
            return Channel.GetJoinStatus();
        }

        public Contract.ClusterPasscodeResponse GetPasscode()
        {
            return Channel.GetPasscode();
        }
 
        #endregion
    }
}
