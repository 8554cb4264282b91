using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.ClusterService.Contract
{
    /// <summary>
    /// Joiner Status during the authorization and authentification as part of the
    /// Cluster request.
    /// </summary>
    [DataContract]
    public enum ClusterJoinStatus
    {
        /// <summary>
        /// The status of the passcode request
        /// </summary>
        [EnumMember]
        PasscodeReady,

        /// <summary>
        /// The status of the passcode request when the passcode is wrong
        /// </summary>
        [EnumMember]
        PasscodeMismatch,

        /// <summary>
        /// The status of the passcode request when the passcode expired
        /// </summary>
        [EnumMember]
        PasscodeExpired,

        /// <summary>
        /// To Indicate a failure.
        /// </summary>
        [EnumMember]
        Failure,

        /// <summary>
        /// To Indicate a deployment error.
        /// </summary>
        [EnumMember]
        DeploymentError,

        /// <summary>
        /// To Indicate the joiner is idle
        /// </summary>
        [EnumMember]
        Idle,

        /// <summary>
        /// To Indicate that the joiner has been new/unjoined.
        /// </summary>
        [EnumMember]
        Initiated,

        /// <summary>
        /// Authorization is in progress.
        /// </summary>
        [EnumMember]
        Authorizing,

        /// <summary>
        /// Authorization Is done.
        /// </summary>
        [EnumMember]
        Authorized,

        /// <summary>
        /// CDF server is waiting for Authorizer's cluster details.
        /// </summary>
        [EnumMember]
        RequestingClusterDetails,

        /// <summary>
        /// when Authorizer gave out all the details need for CDF server to Start Joiner setup.
        /// </summary>
        [EnumMember]
        JoinerDataReady,

        /// <summary>
        /// when CDF server is doing joiner server setup.
        /// </summary>
        [EnumMember]
        ConfiguringJoiner,

        /// <summary>
        /// when CDF server is doing clean up.
        /// </summary>
        [EnumMember]
        CleaningJoiner,


        /// <summary>
        /// when Authorizer check if joiner has finished deployment successfully.
        /// </summary>
        [EnumMember]
        ConfirmingJoinerSetup,

        /// <summary>
        /// when Authorizer is doing helpdesk configuration.
        /// </summary>
        [EnumMember]
        ConfiguringAuthorizer,

        /// <summary>
        /// when Authorizer will give success message back to CDF server.
        /// </summary>
        [EnumMember]
        Success,

        // The states that the cluster service and its clients report in this version.

        [EnumMember]
        AuthPasscodeMismatch,

        [EnumMember]
        AuthPasscodeProvided,

        [EnumMember]
        AuthorizerAuthorized,

        [EnumMember]
        AuthorizerConfigurationBegun,

        [EnumMember]
        AuthorizerDetailsProvided,

        [EnumMember]
        Error,

        [EnumMember]
        JoinAborted,

        [EnumMember]
        JoinerAuthorizing,

        [EnumMember]
        JoinerConfigurationFailedCleaningUp,

        [EnumMember]
        JoinerConfiguring,

        [EnumMember]
        JoinerConfirming,

        [EnumMember]
        JoinerJoinInitiated,

        [EnumMember]
        JoinerRetrievingDetails,

        [EnumMember]
        JoinerSetupConfigurationSucceeded,

        [EnumMember]
        Rejected,

        [EnumMember]
        ServiceIdle
    }
}
