/*
 * Pairs an SSL protocol with a cipher suite for the PIN exchange. A null in either place means the
 * value is still to be detected: ToString prints a placeholder for it, and Equals and GetHashCode
 * accept it.
 */
namespace com.obrotro.wing.types
{
    /// <summary>
    /// Specifies the SSL protocol and cipher used in sending/receiving pin code.
    /// </summary>
	public sealed class SSLConnectionMode
	{
		public SSLProtocol Protocol { get; private set; }
		public CipherSuite Cipher { get; private set; }

		public SSLConnectionMode(SSLProtocol protocol, CipherSuite cipher)
		{
			Protocol = protocol;
			Cipher = cipher;
		}

		public override string ToString()
		{
			return "(" + (Protocol == null ? "protocol to be detected" : Protocol.ToString()) + "," + (Cipher == null ? "cipher to be detected" : Cipher.ToString()) + ")";
		}

		public override bool Equals(object o)
		{
			SSLConnectionMode other = o as SSLConnectionMode;
			if (other == null)
			{
				return false;
			}
			// A mode whose protocol and cipher are both null equals another mode whose protocol
			// and cipher are both null.
			return this.Protocol == other.Protocol && this.Cipher == other.Cipher;
		}

	    public override int GetHashCode()
	    {
	        // The hash starts from a fixed nonzero seed, and each part that is not null is XORed
	        // in, so a mode with both parts null hashes to the seed itself.
	        int result = 0x20040712;
            if (Protocol != null)
            {
                result ^= Protocol.GetHashCode();
            }
            if (Cipher != null)
            {
                result ^= Cipher.GetHashCode();
            }
            return result;
        }
	}
}
