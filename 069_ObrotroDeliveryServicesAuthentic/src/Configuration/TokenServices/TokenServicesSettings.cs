namespace Obrotro.DeliveryServices.Authentication.Services.Configuration.TokenServices
{
    /// <summary>
    /// The token services settings as read from configuration.
    /// </summary>
    public class TokenServicesSettings : ITokenServicesSettings
    {
        public string TokenServiceId { get; set; }
    }
}
