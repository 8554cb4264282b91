namespace com.obrotro.wing.config
{
    /// <summary>
    /// A direct route, to the server's normal or alternate address.
    /// </summary>
    public class SimpleConnectionRoute : ConnectionRoute
    {
        public bool UseAlternateAddress { get; set; }
    }
}
