namespace Obrotro.DeliveryServices.Authentication.Services.Configuration.TokenServices
{
    /// <summary>
    /// Names the token service (of the token manager) that the authentication service issues,
    /// refreshes and destroys tokens with.
    /// </summary>
    public interface ITokenServicesSettings
    {
        string TokenServiceId { get; }
    }
}
