namespace Obrotro.Web.DeliveryServicesProxy.Config.Server
{
    /// <summary>
    /// Authentication modes; Auto is the first member and so the enum's default value.
    /// </summary>
    public enum AuthenticationMode
    {
        Auto,
        Explicit,
        AGSSO,

        // The name the authentication controller reads for a mode left to the protocols offered.
        None = Auto
    }
}
