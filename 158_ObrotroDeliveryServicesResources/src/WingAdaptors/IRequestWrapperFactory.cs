namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors
{
    using WING.Adaptors;

    /// <summary>
    /// Component for creating a new Request Wrapper container using the contextual information retrieved from the store front server.
    /// </summary>
    public interface IRequestWrapperFactory
    {
        /// <summary>
        /// Creates an instance of the RequestWrapper object by attempting to process the incoming interface using the IClaimsPrincipal information.
        /// </summary>
        /// <param name="claimsPrincipal">Claims Principal object to obtain host attributes through the interface.</param>
        /// <returns>Containing package of the Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors.IRequestWrapper.</returns>
        IRequestWrapper Create(Security.Claims.Interfaces.IClaimsPrincipal claimsPrincipal);

        /// <summary>
        /// Creates an instance of the RequestWrapper object by attempting to process the incoming interface using the RADE SessionId.
        /// </summary>
        /// <param name="accessToken">The AccessToken class.</param>
        /// <returns>Containing package of the Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors.IRequestWrapper.</returns>
        IRequestWrapper Create(WingAccessToken accessToken);
    }
}
