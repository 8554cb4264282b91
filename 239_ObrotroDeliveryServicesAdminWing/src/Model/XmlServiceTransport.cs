namespace Obrotro.DeliveryServices.Admin.Wing.Model
{
    /// <summary>
    /// How a farm's XML service is reached. The upper-case and Relay names are the same transports.
    /// </summary>
    public enum XmlServiceTransport
    {
        Http,
        Https,
        SslRelay,
        HTTP = Http,
        HTTPS = Https,
        Relay = SslRelay
    }
}
