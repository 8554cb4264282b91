namespace com.obrotro.wing.core.xmlclient.transactions.rade
{
    /// <summary>
    /// Tracks support for versioning information for the RADE protocol.
    /// </summary>
    public class RadeDtd
    {
        /// <summary>
        /// current high-water-mark major version of the RADE protocol, as per XML version support
        /// </summary>
        public static readonly int currentRadeVersionMajor = 1;
        /// <summary>
        /// current high-water-mark minor version of the RADE protocol, as per XML version support
        /// </summary>
        public static readonly int currentRadeVersionMinor = 0;
    }
}
