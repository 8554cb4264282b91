namespace Obrotro.DeliveryServices.Security.Claims.Specializations.AccessGateway
{
    /// <summary>
    /// Holds gateway headers.
    /// </summary>
    public class GatewayEvidence
    {
        /// <summary>
        /// Constructs a <see cref="GatewayEvidence"/> object .
        /// </summary>
        public GatewayEvidence()
        {
            // Empty string, not null, is the default, so a fresh instance equals another fresh
            // one; a claim made from it stores empty strings instead of nulls.
            XforwardedForHeader = RemoteServer = GatewayHeader = GatewayVipHeader = string.Empty;
        }

        #region Properties
        /// <summary>
        /// Gets the forwarded for header
        /// </summary>
        public string XforwardedForHeader { get; set; }

        /// <summary>
        /// Gets the remote server
        /// </summary>
        public string RemoteServer { get; set; }

        /// <summary>
        /// Gets and sets the gateway header
        /// </summary>
        public string GatewayHeader { get; set; }

        /// <summary>
        /// Gets and sets the gateway vip header
        /// </summary>
        public string GatewayVipHeader { get; set; }
        #endregion

        /// <summary>
        /// Returns true if instance equals <paramref name="other"/>, false otherwise.
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public override bool Equals(object other)
        {
            // Any object that is not GatewayEvidence, null included, is unequal.
            var cv = other as GatewayEvidence;
            if (cv == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Static object.Equals compares the strings by value and treats two nulls as equal.
            return Equals(cv.GatewayHeader, GatewayHeader) &&
                   Equals(cv.GatewayVipHeader, GatewayVipHeader) &&
                   Equals(cv.RemoteServer, RemoteServer) &&
                   Equals(cv.XforwardedForHeader, XforwardedForHeader);
        }

        /// <summary>
        /// Returns hashcode for instance.
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // Multiplying can overflow; unchecked lets it wrap instead of throwing, so any value
            // is a valid hash.
            unchecked
            {
                // Null fields add 0, in line with Equals treating two nulls as equal.
                int result = (GatewayHeader != null ? GatewayHeader.GetHashCode() : 0);
                result = (result * 397) ^ (GatewayVipHeader != null ? GatewayVipHeader.GetHashCode() : 0);
                result = (result * 397) ^ (RemoteServer != null ? RemoteServer.GetHashCode() : 0);
                result = (result * 397) ^ (XforwardedForHeader != null ? XforwardedForHeader.GetHashCode() : 0);
                return result;
            }
        }
    }
}
