namespace Obrotro.DeliveryServices.PeerResolutionService
{
    /// <summary>
    /// The names under which the peer resolution components are registered with the container.
    /// </summary>
    public static class NamedServices
    {
        public const string PeerResolverSettingsName = "peerResolverSettings";

        public const string RegistrationStoreName = "registrationStore";

        public const string ReplicationClientProxyFactoryName = "replicationClientProxyFactory";

        public const string Pnrs = "pnrs";
    }
}
