namespace com.obrotro.wing.config
{
    /// <summary>
    /// The form in which the XML service is asked to give a server's address; the name is the
    /// protocol's addresstype value.
    /// </summary>
    public sealed class MPSAddressingType
    {
        public static readonly MPSAddressingType DNS = new MPSAddressingType("dns");
        public static readonly MPSAddressingType DNS_PORT = new MPSAddressingType("dns-port");
        public static readonly MPSAddressingType IPv4 = new MPSAddressingType("dot");
        public static readonly MPSAddressingType IPv4_PORT = new MPSAddressingType("dot-port");
        public static readonly MPSAddressingType URI = new MPSAddressingType("uri");

        private readonly string name;

        private MPSAddressingType(string name)
        {
            this.name = name;
        }

        public override string ToString()
        {
            return name;
        }
    }
}
