namespace com.obrotro.wing.config
{
    /// <summary>
    /// How a client reaches the server it is sent to: at the address the farm gives, at the
    /// server's alternate or translated address, or through a secure gateway.
    /// </summary>
    public abstract class ConnectionRoute
    {
    }
}
