namespace com.obrotro.wing.types
{
	/// <summary>
	/// A simple typesafe enum representing the cipher suites available in Secure Gateway.
	/// 
	/// The canonical String representation of an instance of CipherSuite is the result
	/// returned by the ToString method.
	/// 
	/// The <c>COM</c> cipher suite offers support for modern SSL-based sessions while avoiding ciphers
	/// and techniques that would be disallowed for government use (RC4 shared by default, for example).
	/// This suite has broader support in browser versions than the WPC suite.
	/// 
	/// The <c>GOV</c> cipher suite offers the strictest ciphering availability for SSL-channels.  This suite has 
	/// static key exchanges using 168-bit 3DES and SHA-1 digests.  
	/// </summary>
	public sealed class CipherSuite
	{
		/// <summary>
		/// This constant identifies the strictest ciphering availabilitysupport for SSL-channels.
		/// For static key exchanges, this suite offers 168-bit 3DES with a SHA-1 digests.
		/// </summary>
		public static readonly CipherSuite GOV = new CipherSuite("Government cipher suite");

		/// <summary>
		/// This constant identifies modern SSL-based sessions while avoiding ciphers and
		/// techniques that would be disallowed for government use.
		/// </summary>
		public static readonly CipherSuite COM = new CipherSuite("Commercial cipher suite");

		/// <summary>
		/// Encapsulates the text of the cipher suite.
		/// </summary>
		private readonly string cipher;

		/// <summary>
		/// Constructs a newly allocated object representing the given cipher suite name.
		/// </summary>
		/// <param name="cipher">Name of the cipher suite.</param>
		private CipherSuite(string cipher)
		{
			// The constructor is private, so GOV and COM are the only instances.
			this.cipher = cipher;
		}
		/// <summary>
		/// Returns a string representation of this CipherSuite.  
		/// </summary>
		/// <returns>
		/// Non-empty string representing the cipher suite.
		/// </returns>
		public override string  ToString()
		{
			// Returns the descriptive name, such as "Government cipher suite", not the ICA token.
			// Use ToICAString for ICA output.
			return cipher;
		}

		/// <summary>
		/// Returns a string representation of this <c>CipherSuite</c> using the string that is
		/// required by the Obrotro ICA SDK.  The channels that request encryption lists in ICA
		/// (which happen to be the Image and SpeedScree channels) accept one of the following 
		/// values: GOV, COM, ALL, ON, NS.  The values GOV and COM can be converted to return a string
		/// representation of the receiving cipher suite name.
		/// </summary>
		/// <returns>String representing this cipher suite in a way that is understandable by the Obrotro ICA 
		/// protocol.</returns>
		public string ToICAString()
		{
			// The suites are matched by their descriptive text. Any instance that matches neither
			// GOV nor COM maps to the ALL token.
			string result = ICAConstants.VALUE_SECURE_CHANNEL_CIPHER_ALL;
			if (cipher == CipherSuite.GOV.cipher)
			{
				result = ICAConstants.VALUE_SECURE_CHANNEL_CIPHER_GOV;
			}
			else if (cipher == CipherSuite.COM.cipher)
			{
				result = ICAConstants.VALUE_SECURE_CHANNEL_CIPHER_COM;
			}
			return result;
		}	
	}
}
