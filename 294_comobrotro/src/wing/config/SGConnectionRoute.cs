namespace com.obrotro.wing.config
{
    /// <summary>
    /// A route through a secure gateway, whose tickets come from the STA group; InternalRoute says
    /// how the gateway reaches the server (null: the address the farm gives).
    /// </summary>
    public class SGConnectionRoute : ConnectionRoute
    {
        public SGConnectionRoute(string server, int? port, STAGroup staGroup)
        {
            Server = server;
            Port = port;
            StaGroup = staGroup;
        }

        public string Server { get; private set; }

        public int? Port { get; private set; }

        public STAGroup StaGroup { get; private set; }

        public ConnectionRoute InternalRoute { get; set; }

        public bool UseSessionReliability { get; set; }

        public bool UseTwoTickets { get; set; }
    }
}
