using com.obrotro.wing.types;
namespace Obrotro.DeliveryServices.ResourcesCommon.Models
{
    /// <summary>
    /// String forms of the client type enum values, plus a plain "Basic" name that has no enum
    /// counterpart here.
    /// </summary>
    public static class ClientTypes
    {
        /// <summary>
        /// ICA_30 client type
        /// </summary>
        public static readonly string Ica30                             = ClientType.ICA_30.ToString();
        /// <summary>
        /// RADE client type
        /// </summary>
        public static readonly string Rade                              = ClientType.RADE.ToString();
        /// <summary>
        /// RDP client type
        /// </summary>
        public static readonly string Rdp                               = ClientType.RDP.ToString();

        /// <summary>
        /// The basic.
        /// </summary>
        public static readonly string Basic                             = @"Basic";
    }
}
