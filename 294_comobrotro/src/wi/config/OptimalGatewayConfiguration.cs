namespace com.obrotro.wi.config
{
    /// <summary>
    /// The gateway that launches of a farm's resources go through, and whether it is also used for
    /// users who reach the store directly rather than through a gateway.
    /// </summary>
    public class OptimalGatewayConfiguration
    {
        public GatewayConfiguration OptimalGateway { get; set; }

        public bool EnabledOnDirectAccess { get; set; }
    }
}
